namespace QuadaFen.Models
{
    /// <summary>
    /// Id and name pair for an equipment model.
    /// </summary>
    public class EquipmentModel
    {
        public string Id { get; set; }
        public string EquipmentModelName { get; set; }
    }
}
