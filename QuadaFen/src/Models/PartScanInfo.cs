/*
 * Holds the list of parts scanned for one segment number.
 */
using System.Collections.Generic;

namespace QuadaFen.Models
{
    public class PartScanInfo : ObservableObject
    {
        public string SegNo { get; set; }

        private IList<PartInfo> partInfoList;
        /// <summary>
        /// Notifies only when a different list is assigned; adding to or editing the current list
        /// raises nothing from this property.
        /// </summary>
        public IList<PartInfo> PartInfoList
        {
            get => partInfoList;
            set => SetProperty(ref partInfoList, value);
        }
    }
}
