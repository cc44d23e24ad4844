using System.Runtime.Serialization;

namespace QuadaFen.Api.Dto
{
    /// <summary>
    /// No DataContract attribute on this class, so the DataMember names here take no effect under
    /// data contract rules; Newtonsoft.Json uses them only on a class marked as a data contract.
    /// </summary>
    public class DealerDto
    {
        /// <summary>
        /// 经销商代码
        /// </summary>
        public string DealerCode { get; set; }

        /// <summary>
        /// 账户组
        /// </summary>
        public string AccountGroup { get; set; }

        /// <summary>
        /// 经销商名称
        /// </summary>
        [DataMember(Name = "dealerName", EmitDefaultValue = false)]
        public string DealerName { get; set; }

        /// <summary>
        /// 经销商中文名称
        /// </summary>
        [DataMember(Name = "dealerName_CN", EmitDefaultValue = false)]
        public string DealerName_CN { get; set; }


        /// <summary>
        /// 经销商英文名称
        /// </summary>
        [DataMember(Name = "dealerName_EN", EmitDefaultValue = false)]
        public string DealerName_EN { get; set; }


        /// <summary>
        /// 销售组织
        /// </summary>
        public string SalesOrganization { get; set; }

        /// <summary>
        /// 价格组
        /// </summary>
        public string PriceDistrict { get; set; }

        /// <summary>
        /// 分销渠道
        /// </summary>
        public string DistrictionChannel { get; set; }

        /// <summary>
        /// 销售事业部
        /// </summary>
        public string Division { get; set; }

        /// <summary>
        /// 机械
        /// </summary>
        public string Machine { get; set; }

        /// <summary>
        /// 备件
        /// </summary>
        public string Parts { get; set; }

        /// <summary>
        /// 服务
        /// </summary>
        public string Service { get; set; }

        /// <summary>
        /// 省区
        /// </summary>
        public string ProvinceManager { get; set; }

        /// <summary>
        /// 大区
        /// </summary>
        public string RegionManager { get; set; }

        /// <summary>
        /// 经销商类型
        /// </summary>
        public string DealerType { get; set; }

    }
}
