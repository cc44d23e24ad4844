/*
 * Carries the full detail of one machine: dealer and customer assignment, address and contact,
 * location, the latest telemetry readings and its configuration entries. Most values are held as
 * strings, including dates, times and numeric readings. Only SecondHand, Eq_ID, FuelPercent and
 * EquipmentConfigurations are of other types.
 */
using System.Collections.Generic;

namespace QuadaFen.Models
{
    public class EquipmentDetail
    {
        //业务映射
        public string Dealer { get; set; }
        public string DealerCode { get; set; }
        public string SerialNumber { get; set; }

        /// <summary>
        /// 设备型号
        /// </summary>
        public string MachineModel { get; set; }

        public string NameNote { get; set; }
        public string MachineType { get; set; }

        /// <summary>
        /// A string here, unlike the bool BoundStatus of EquipmentList and BindRequestDetail.
        /// </summary>
        public string BoundStatus { get; set; }

        public string Customer { get; set; }
        public string SubAccount { get; set; }

        public string Country { get; set; }
        public string PostalCode { get; set; }
        public string Address { get; set; }
        public string Contact { get; set; }

        public string Industry { get; set; }
        public bool SecondHand { get; set; }

        public string PreviousDealer { get; set; }
        public string LastEditedBy { get; set; }
        public string LastEditedTime { get; set; }

        /// <summary>
        /// Codes kept beside the Country and Industry display values above, so each of these has
        /// both a name field and a code field.
        /// </summary>
        public string CountryCode { get; set; }
        public string IndustryCode { get; set; }
        public string CustomerBelonged { get; set; }
        public string OrderType { get; set; }

        /// <summary>
        /// These values are kept as text, so no date or number parsing happens in this class.
        /// </summary>
        public string WarrantyDate { get; set; }
        public string ReportTime { get; set; }
        public string BatteryVoltage { get; set; }
        public string EngineSpeed { get; set; }
        public string EngineCoolantTemperature { get; set; }
        public string EngineOilPressure { get; set; }
        public string TotalHour { get; set; }
        public string TotalFuel { get; set; }
        public string PLType { get; set; }
        public string TodayTotalWorkingHour { get; set; }
        public string TodayTotalFuelConsumption { get; set; }
        public string TodayFuelperHour { get; set; }
        public string Location { get; set; }
        public string LocationTime { get; set; }
        public int Eq_ID { get; set; }
        /// <summary>
        /// A long, while the other telemetry readings above are strings.
        /// </summary>
        public long FuelPercent { get; set; }

        public string Status { get; set; }
        public string StatusDes { get; set; }

        //业务属性
        public List<EquipmentConfiguration> EquipmentConfigurations { get; set; }
    }
}
