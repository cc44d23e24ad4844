/*
 * Seven independent booleans, one for each work order stage from dispatch through completion or
 * rejection. Nothing here enforces that only one of them is true at a time.
 */
namespace QuadaFen.Models
{
    public class StatusFlag
    {
        //指派status结束=到达按钮显示
        public bool DispatchingFlag { get; set; }
        
        //出发status结束=到达按钮显示
        public bool DepartureFlag { get; set; }
        
        //到达status结束=完成按钮显示
        public bool ArrivedFlag { get; set; }
        
        //维修中=(待总结)完成按钮显示
        public bool ToBeFinishedFlag { get; set; }
        
        //标记完成status结束=header食堂任务完成，点击下一步按钮跳转详情
        public bool FinishedFlag { get; set; }
        
        //end status 结束=completed
        public bool CompletedFlag { get; set; }
      
        //拒绝=rejected
        public bool RejectedFlag { get; set; }
    }
}
