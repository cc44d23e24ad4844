/*
 * A part code and name with a quantity; only Quantity raises PropertyChanged when it changes.
 */
namespace QuadaFen.Models
{
    public class PartInfo:ObservableObject
    {
        public string PartCode { get; set; }
        public string PartName { get; set; }

        private int quantity;
        public int Quantity
        {
            get => quantity;
            set => SetProperty(ref quantity, value);
        }
    }
}
