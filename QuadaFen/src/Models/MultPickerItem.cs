/*
 * One selectable row of a multi-select picker: an id, display text, an optional attached object,
 * and checked and visible flags.
 */
namespace QuadaFen.Models
{
    public class MultPickerItem : ObservableObject
    {
        /// <summary>
        /// Only IsChecked and IsVisible raise PropertyChanged. Id, Text and ReferredObject change
        /// silently, so a bound view won't refresh when they are reassigned.
        /// </summary>
        private bool _isChecked;
        public bool IsChecked
        {
            get { return _isChecked; }
            set
            {
                 SetProperty(ref  _isChecked,value);
            }
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                SetProperty(ref _isVisible, value);
            }
        }

        private string id;
        public string Id
        {
            get { return id; }
            set { id = value; }
        }

        private string text;
        public string Text
        {
            get { return text; }
            set { text = value; }
        }

        private object referredObject;
        public object ReferredObject
        {
            get { return referredObject; }
            set { referredObject = value; }
        }


    }
}
