/*
 * Wraps a ServiceMember for a picker list, adding checked and visible flags that raise
 * PropertyChanged; the ServiceMember property itself changes silently.
 */
namespace QuadaFen.Models
{
    public class SelectableServiceMember : ObservableObject
    {
        public ServiceMember ServiceMember { get; set; }

        private bool _isChecked;
        public bool IsChecked
        {
            get => _isChecked;
            set => SetProperty(ref _isChecked, value);
        }

        private bool _isVisible;
        public bool IsVisible
        {
            get => _isVisible;
            set => SetProperty(ref _isVisible, value);
        }
    }
}
