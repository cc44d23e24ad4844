/*
 * Models a selectable option with text, a value, selected and disabled flags and an optional
 * group. SelectListItemResponse carries a list of these options.
 */
using System.Collections.Generic;

namespace QuadaFen.Api.Dto
{
    public class SelectListItem
    {
        public bool Disabled { get; set; }
        public SelectListGroup Group { get; set; }
        public bool Selected { get; set; }
        public string Text { get; set; }
        public string Value { get; set; }
    }

    public class SelectListGroup
    {
        public bool Disabled { get; set; }

        public string Name { get; set; }
    }

    class SelectListItemResponse : AbstractResponse<List<SelectListItem>>
    {
    }
}
