/*
 * Records one status change of an order segment: who made it, the status as a number and a name,
 * where, when, and an attached picture.
 */
using System;

namespace QuadaFen.Models
{
    public class SegmentChangeHistory
    {
        public long Id { get; set; }
        public string OrderSegNo { get; set; }
        public string WorkOrderNo { get; set; }
        public string ServiceMember { get; set; }
        public int WorkStatus { get; set; }
        public string WorkStatusName { get; set; }
        public string WorkLocation { get; set; }
        public DateTime? CreateDate { get; set; }
        public string Picture { get; set; }
    }
}
