/*
 * Live status snapshot of one machine: warranty date, location and its time, today's hours and
 * fuel, totals, type, status code and text, battery voltage, engine speed, coolant temperature,
 * oil pressure, report time, fuel percent and a communication ID. Nearly every reading is a
 * string, so units and number formats arrive already rendered by the sender and nothing here
 * parses them. Two properties have keys that differ from their names: eq_LocationTime reads
 * "eq_LocationTimeDes" and eq_ReportTime reads "eq_ReportTimeDes", so the Name, not the property,
 * decides the key.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// EmitDefaultValue compares each value with the default of its own type. For eq_FuelPercent, a
    /// long?, that default is null, so a value of 0 is still written. For eq_ID, an int, the
    /// default is 0, so an ID of 0 is omitted.
    /// </summary>
    [DataContract]
    public class EquipmentRealTime
    {
        /// <summary>
        /// 机器保修时间
        /// </summary>
        [DataMember(Name = "eq_WarrantyDate", EmitDefaultValue = false)]
        public string eq_WarrantyDate { get; set; }

        /// <summary>
        /// 机器所在位置
        /// </summary>
        [DataMember(Name = "eq_Location", EmitDefaultValue = false)]
        public string eq_Location { get; set; }

        /// <summary>
        /// 坐标时间(描述)
        /// </summary>
        [DataMember(Name = "eq_LocationTimeDes", EmitDefaultValue = false)]
        public string eq_LocationTime { get; set; }

        /// <summary>
        /// 机器当天工作小时 
        /// </summary>
        [DataMember(Name = "eq_TodayTotalWorkingHour", EmitDefaultValue = false)]
        public string eq_TodayTotalWorkingHour { get; set; }

        /// <summary>
        /// 机器当天总油耗
        /// </summary>
        [DataMember(Name = "eq_TodayTotalFuelConsumption", EmitDefaultValue = false)]
        public string eq_TodayTotalFuelConsumption { get; set; }

        /// <summary>
        /// 小时油耗
        /// </summary>
        [DataMember(Name = "eq_TodayFuelperHour", EmitDefaultValue = false)]
        public string eq_TodayFuelperHour { get; set; }

        /// <summary>
        /// 总工作小时 (需要单位)
        /// </summary>
        [DataMember(Name = "eq_TotalHour", EmitDefaultValue = false)]
        public string eq_TotalHour { get; set; }

        /// <summary>
        /// 总油耗 (需要单位)
        /// </summary>
        [DataMember(Name = "eq_TotalFuel", EmitDefaultValue = false)]
        public string eq_TotalFuel { get; set; }

        /// <summary>
        /// 型号Type
        /// </summary>
        [DataMember(Name = "eq_PLType", EmitDefaultValue = false)]
        public string eq_PLType { get; set; }

        /// <summary>
        /// 机器状态
        /// </summary>
        [DataMember(Name = "eq_Status", EmitDefaultValue = false)]
        public string eq_Status { get; set; }

        /// <summary>
        /// 机器状态Des
        /// </summary>
        [DataMember(Name = "eq_StatusDes", EmitDefaultValue = false)]
        public string eq_StatusDes { get; set; }

        /// <summary>
        /// 电瓶电压
        /// </summary>
        [DataMember(Name = "eq_BatteryVoltage", EmitDefaultValue = false)]
        public string eq_BatteryVoltage { get; set; }

        /// <summary>
        /// 发动机转速
        /// </summary>
        [DataMember(Name = "eq_EngineSpeed", EmitDefaultValue = false)]
        public string eq_EngineSpeed { get; set; }

        /// <summary>
        /// 冷却液温度
        /// </summary>
        [DataMember(Name = "eq_EngineCoolantTemperature", EmitDefaultValue = false)]
        public string eq_EngineCoolantTemperature { get; set; }

        /// <summary>
        /// 发动机油压
        /// </summary>
        [DataMember(Name = "eq_EngineOilPressure", EmitDefaultValue = false)]
        public string eq_EngineOilPressure { get; set; }

        /// <summary>
        /// 上报时间
        /// </summary>
        [DataMember(Name = "eq_ReportTimeDes", EmitDefaultValue = false)]
        public string eq_ReportTime { get; set; }

        /// <summary>
        /// 当前燃油百分比
        /// </summary>
        [DataMember(Name = "eq_FuelPercent", EmitDefaultValue = false)]
        public long? eq_FuelPercent { get; set; }

        /// <summary>
        /// 车辆通讯 ID
        /// </summary>
        [DataMember(Name = "eq_ID", EmitDefaultValue = false)]
        public int eq_ID { get; set; }
    }
}
