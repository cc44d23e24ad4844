using System;

namespace QuadaFen.Models
{
    /// <summary>
    /// 保修单信息
    /// </summary>
    public class WarrantyInfo
    {
        /// <summary>
        /// 审批状态
        /// </summary>
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// 审批日期
        /// </summary>
        public DateTime ApprovalDate { get; set; }

        /// <summary>
        /// 审批意见
        /// </summary>
        public string ApprovalComments { get; set; }

        /// <summary>
        /// 销售单位ID
        /// </summary>
        public string SalesUnitID { get; set; }

        /// <summary>
        /// 销售单位
        /// </summary>
        public string SalesUnit { get; set; }

        /// <summary>
        /// 转换日期
        /// </summary>
        public DateTime ChangeDate { get; set; }

        /// <summary>
        /// 维护单位ID
        /// </summary>
        public string MaintenanceUnitID { get; set; }

        /// <summary>
        /// 维护单位
        /// </summary>
        public string MaintenanceUnit { get; set; }

        /// <summary>
        /// 经销商邮箱
        /// </summary>
        public string MaintenanceUnitEmail { get; set; }
        /// <summary>
        /// 经销商扩展4
        /// </summary>
        public string MaintenanceDept { get; set; }

        /// <summary>
        /// 发货时小时数
        /// </summary>
        public string WorkingHoursMachineDelivered { get; set; }

        /// <summary>
        /// 登记日期
        /// </summary>
        public DateTime RegistrationDate { get; set; }

        /// <summary>
        /// 购机日期
        /// </summary>
        public DateTime PurchasingDate { get; set; }

        /// <summary>
        /// 保修开始日期
        /// </summary>
        public DateTime WarrantyStartDate { get; set; }

        /// <summary>
        /// 保修结束日期
        /// </summary>
        public DateTime WarrantyEndDate { get; set; }

        /// <summary>
        /// 免费服务开始日期
        /// </summary>
        public DateTime FreeServiceStartDate { get; set; }

        /// <summary>
        /// 免费服务结束日期
        /// </summary>
        public DateTime FreeServiceEndtDate { get; set; }

        /// <summary>
        /// 用户类型
        /// </summary>
        public string UserType { get; set; }

        /// <summary>
        /// 作业对象
        /// </summary>
        public string JobTarget { get; set; }

        /// <summary>
        /// 计划补贴
        /// </summary>
        public string CSA_CVA { get; set; }

        /// <summary>
        /// EPP购机服务类型
        /// </summary>
        public string EPPServiceTypes { get; set; }

        /// <summary>
        /// 购机险
        /// </summary>
        public string BuyoutTypes { get; set; }

        /// <summary>
        /// 主机安装远程信息处理设备
        /// </summary>
        public bool RemoteInformationProcessing { get; set; }

        /// <summary>
        /// 经销商备注
        /// </summary>
        public string DealerComments { get; set; }

        /// <summary>
        /// 区域客户关系经理备注
        /// </summary>
        public string CqlComments { get; set; }

        /// <summary>
        /// 保修登记号
        /// </summary>
        public string WarrantyRegistrationNo { get; set; }
    }

    /// <summary>
    /// 保修单列表展示类
    /// </summary>
    public class WarrantySummary
    {
        /// <summary>
        /// 保修登记卡号
        /// </summary>
        public string WarrantyRegistrationNo { get; set; }

        /// <summary>
        /// 机型
        /// </summary>
        public string MachineModel { get; set; }

        /// <summary>
        /// 机器编号
        /// </summary>
        public string MachineNo { get; set; }

        /// <summary>
        /// 保修卡状态
        /// </summary>
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// 终端客户名称
        /// </summary>
        public string EndCustomerName { get; set; }

        /// <summary>
        /// 保修开始日期
        /// </summary>
        public DateTime WarrantyStartDate { get; set; }
    }
}
