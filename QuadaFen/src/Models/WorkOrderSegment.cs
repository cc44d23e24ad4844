using System.Collections.Generic;

namespace QuadaFen.Models
{
    /// <summary>
    /// 服务工单段
    /// </summary>
    public class WorkOrderSegment : ObservableObject
    {
        /// <summary>
        /// Starts as an empty list, not null, so bindings and loops can read it before any data
        /// arrives.
        /// </summary>
        private List<ServiceType> serviceTypeList = new List<ServiceType>();
        /// <summary>
        /// Starts empty for the same reason; the setter can still replace it with null.
        /// </summary>
        private List<ServiceMember> serviceMembers = new List<ServiceMember>();

        /// <summary>
        /// 服务工单段编号
        /// </summary>
        public string OrderSegNo { get; set; }
        
        /// <summary>
        /// 服务工单编号
        /// </summary>
        public string WorkOrderNo { get; set; }
        
        /// <summary>
        /// 服务工单段编号
        /// </summary>
        public string SegNo { get; set; }

        /// <summary>
        /// 当前选中的服务类型
        /// </summary>
        public ServiceType SelectedServiceType { get; set; }

        /// <summary>
        /// 服务类型
        /// </summary>
        public string ServiceType { get; set; }
        
        /// <summary>
        /// 服务类型ID
        /// </summary>
        public int ServiceTypeId { get; set; }

        /// <summary>
        /// 服务类型选项
        /// </summary>
        public List<ServiceType> ServiceTypeList
        {
            // Returns the stored list itself, so callers that add or remove items change the
            // segment's list directly.
            get { return serviceTypeList; }
            // SetProperty only raises change notice when the whole list is replaced; adding items
            // to the list raises none.
            set { SetProperty(ref serviceTypeList, value); }
        }

        /// <summary>
        /// 服务人员
        /// </summary>
        public List<ServiceMember> ServiceMembers
        {
            // Returns the stored list itself; changes made to its items raise no change notice.
            get { return serviceMembers; }
            // Only replacing the list updates bound views, so build a new list when the members
            // change.
            set { SetProperty(ref serviceMembers, value); }
        }

        /// <summary>
        /// 作业描述
        /// </summary>
        public string WorkDescription { get; set; }

        /// <summary>
        /// 工单段状态
        /// </summary>
        public int WorkStatusId { get; set; }
        
        /// <summary>
        /// 工单段状态名称
        /// </summary>
        public string WorkStatus { get; set; }

        /// <summary>
        /// 图片
        /// </summary>
        public string Picture { get; set; }
        
        /// <summary>
        /// 工单段状态历史
        /// </summary>
        public IList<SegmentChangeHistory> SegmentChangeHistory { get; set; }
    }
}
