/*
 * One row of the equipment list: identity, binding state, customer, hours and last known location,
 * plus a UI unfold flag and two role flags.
 */
using System;

namespace QuadaFen.Models
{
    public class EquipmentList
    {
        /// <summary>
        /// Starts collapsed; it is a plain property, so toggling it raises no change notification.
        /// </summary>
        public bool IsUnfold { get; set; } = false;

        /// <summary>
        /// 新绑定
        /// </summary>
        public bool IsNewbound { get; set; }

        public string SerialNumber { get; set; }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string EquipmentModel { get; set; }

        public string NameNote { get; set; }
        public string EquipmentType { get; set; }

        public bool BoundStatus { get; set; }

        public string Customer { get; set; }

        public string TotalHours { get; set; }
        public string Location { get; set; }
        /// <summary>
        /// Nullable, so a machine with no reported location time keeps null.
        /// </summary>
        public DateTime? LocationTime { get; set; }
        public string Status { get; set; }

        public bool HasEBookViewRole { get; set; }
        public bool HasServiceManualViewRole { get; set; }
    }
}
