/*
 * Carries the filter and paging criteria of an equipment search as a data contract. Paging, search
 * text, model, type, dealer or EC codes, status, connection, a total-hours range, location and
 * bound status each have a camel-case wire name. Some wire names differ from the property name:
 * TotalHoursMin and TotalHoursMax are sent as totalHoursStart and totalHoursEnd, and Location is
 * sent as LocationCountryorRegion.
 */
using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// The members set EmitDefaultValue differently. limit, the two hour bounds, location and
    /// boundStatus are always written, even as 0 or null. Every other member is dropped when it
    /// holds its type's default.
    /// </summary>
    [DataContract]
    public class EquipmentSearchDto
    {
        //最大取值条数

        // 0 TO  ∞
        [DataMember(Name = "limit", EmitDefaultValue = true)]
        public int Limit { get; set; }


        /// <summary>
        /// An Offset of 0 is not written at all, while an Offset of 40 is written as offset: 40;
        /// Limit, by contrast, is written even when it is 0.
        /// </summary>
        [DataMember(Name = "offset", EmitDefaultValue = false)]
        public int Offset { get; set; }


        //搜索的条件
        [DataMember(Name = "searchText", EmitDefaultValue = false)]
        public string SearchText { get; set; }


        //搜索的机械型号
        [DataMember(Name = "machineModel", EmitDefaultValue = false)]
        public string MachineModel { get; set; }


        //搜索的机械类型
        [DataMember(Name = "machineType", EmitDefaultValue = false)]
        public string MachineType { get; set; }


        //所选的客服商或者EC的Code,以“，”分隔
        [DataMember(Name = "dealerOrECCodeList", EmitDefaultValue = false)]
        public string DealerOrECCodeList { get; set; }


        //状态
        [DataMember(Name = "status", EmitDefaultValue = false)]
        public string Status { get; set; }


        //是否连通
        [DataMember(Name = "connect", EmitDefaultValue = false)]
        public string Connect { get; set; }



        //总时长最小值
        [DataMember(Name = "totalHoursStart", EmitDefaultValue = true)]
        public int? TotalHoursMin { get; set; }


        //总时长最大值
        [DataMember(Name = "totalHoursEnd", EmitDefaultValue = true)]
        public int? TotalHoursMax { get; set; }


        //所在地（ProvinceOrRegion;City;CountryOrRegion）
        [DataMember(Name = "LocationCountryorRegion",EmitDefaultValue = true)]
        public string Location { get; set; }


        //是否已激活
        [DataMember(Name="boundStatus", EmitDefaultValue =true)]
        public string BoundStatus { get; set; }
    }
}
