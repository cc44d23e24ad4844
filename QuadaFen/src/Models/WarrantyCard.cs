using System;

namespace QuadaFen.Models
{
    /// <summary>
    /// 保修卡
    /// </summary>
    public class WarrantyCard
    {
        /// <summary>
        /// 主键ID
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 审批状态
        /// </summary>
        public string ApprovalStatus { get; set; }

        /// <summary>
        /// 审批状态名称
        /// </summary>
        public string ApprovalStatusName { get; set; }

        /// <summary>
        /// 审批日期
        /// </summary>
        public DateTime? ApprovalDate { get; set; }

        /// <summary>
        /// 审批意见
        /// </summary>
        public string ApprovalComments { get; set; }

        /// <summary>
        /// 销售单位
        /// </summary>
        public string SalesUnitCode { get; set; }

        /// <summary>
        /// 维护单位
        /// </summary>
        public string MaintenanceCode { get; set; }

        /// <summary>
        /// 转换时间
        /// </summary>
        public DateTime? ChangeDate { get; set; }

        /// <summary>
        /// 维护单位ID
        /// </summary>
        public string MaintenanceUnitID { get; set; }
        
        /// <summary>
        /// 维护单位
        /// </summary>
        public string MaintenanceUnit { get; set; }
        
        /// <summary>
        /// 经销商邮件
        /// </summary>
        public string MaintenanceUnitEmail { get; set; }
        
        /// <summary>
        /// Nullable long: null means no department is set, which differs from an ID of zero.
        /// </summary>
        public long? MaintenanceDept { get; set; }
        
        /// <summary>
        /// Display name paired with MaintenanceDept; nothing here keeps the two in step when the ID
        /// changes.
        /// </summary>
        public string MaintenanceDeptName { get; set; }

        /// <summary>
        /// 发货时的小时数
        /// </summary>
        public string WorkingHoursMachineDelivered { get; set; }

        /// <summary>
        /// 登记日期
        /// </summary>
        public DateTime? RegistrationDate { get; set; }

        /// <summary>
        /// 购机日期
        /// </summary>
        public DateTime? PurchasingDate { get; set; }
        /// <summary>
        /// 提机日
        /// </summary>
        public DateTime? PickUpDate { get; set; }

        /// <summary>
        /// 保修开始日期
        /// </summary>
        public DateTime? WarrantyStartDate { get; set; }

        /// <summary>
        /// 保修结束日期
        /// </summary>
        public DateTime? WarrantyEndDate { get; set; }

        /// <summary>
        /// 免费保修开始日期
        /// </summary>
        public DateTime? FreeServiceStartDate { get; set; }

        /// <summary>
        /// 免费保修结束日期
        /// </summary>
        public DateTime? FreeServiceEndDate { get; set; }

        /// <summary>
        /// 用户性质
        /// </summary>
        public string UserType { get; set; }
        
        /// <summary>
        /// 作业对象
        /// </summary>
        public string JobTarget { get; set; }
        
        /// <summary>
        /// 行业环境
        /// </summary>
        public string IndustEnv { get; set; }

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
        /// 远程信息处理设备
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

        /// <summary>
        /// 终端客户代码
        /// </summary>
        public string EndCustomerCode { get; set; }

        /// <summary>
        /// 终端客户名称
        /// </summary>
        public string EndCustomerName { get; set; }
        
        /// <summary>
        /// 国家
        /// </summary>
        public string Country { get; set; }
        
        /// <summary>
        /// 省 州
        /// </summary>
        public string Province { get; set; }
        
        /// <summary>
        /// 具体地址
        /// </summary>
        public string CustomerAddress { get; set; }

        /// <summary>
        /// 距离
        /// </summary>
        public string DistanceLevel { get; set; }

        /// <summary>
        /// 邮编
        /// </summary>
        public string Postcode { get; set; }

        /// <summary>
        /// 所有者
        /// </summary>
        public string Owner { get; set; }

        /// <summary>
        /// 办公电话
        /// </summary>
        public string OwnerTel { get; set; }
        
        /// <summary>
        /// 手机
        /// </summary>
        public string OwnerPhone { get; set; }
        
        /// <summary>
        /// 替代联系人
        /// </summary>
        public string AlternativeContact { get; set; }
        
        /// <summary>
        /// 替代联系人电话
        /// </summary>
        public string AlternativeContactTel { get; set; }
        
        /// <summary>
        /// 替代联系人邮箱
        /// </summary>
        public string CustomerEmail { get; set; }
        
        /// <summary>
        /// 机种型号
        /// </summary>
        public string MachineModel { get; set; }
        
        /// <summary>
        /// 机器编号
        /// </summary>
        public string MachineNo { get; set; }
        
        /// <summary>
        /// 发票日期
        /// </summary>
        public DateTime? InvoiceDate { get; set; }
        
        /// <summary>
        /// 底盘号
        /// </summary>
        public string FrontFrameNo { get; set; }
        
        /// <summary>
        /// 发动机编码
        /// </summary>
        public string EngineNo { get; set; }
        
        /// <summary>
        /// 发动机供应商
        /// </summary>
        public string EngineSupplier { get; set; }
        
        /// <summary>
        /// A plain bool, so a card that omits this value reads as false, never as unknown.
        /// </summary>
        public bool CarReturned { get; set; }
        
        /// <summary>
        /// Nullable; it has a value only if something else fills it, since nothing here ties it to
        /// CarReturned.
        /// </summary>
        public DateTime? ReturnDate { get; set; }

        /// <summary>
        /// 客户城市
        /// </summary>
        public string CityId { get; set; }

        /// <summary>
        /// 客户区县
        /// </summary>
        public string CountyId { get; set; }

        /// <summary>
        /// 审批备注
        /// </summary>
        public string ApplicationRemark { get; set; }
        
        /// <summary>
        /// Text for showing the sales unit beside SalesUnitCode; the code stays the key and this is
        /// only shown.
        /// </summary>
        public string SalesUnitDisplayName { get; set; }
        
        /// <summary>
        /// Text for showing the maintenance unit; MaintenanceUnitID stays the key used to find the
        /// record.
        /// </summary>
        public string MaintenanceUnitDisplayName { get; set; }
    }
}
