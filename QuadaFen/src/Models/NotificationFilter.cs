/*
 * Holds notification search settings: free text, a filter category, and three sub-filters for
 * type, publish date and expiry date.
 */
using System;

namespace QuadaFen.Models
{
    public class NotificationFilter
    {
        public string SearchCriteria { get; set; }
        public string FilterCategory { get; set; }
        public NotificationType NotificationType { get; set; }
        public PublishDate PublishDate { get; set; }
        public ExpireDate ExpireDate { get; set; }
    }
    public class NotificationType
    {
        public string Category { get; set; }
    }
    /// <summary>
    /// Each date sub-filter pairs a Category with a nullable From and To date, so either bound can
    /// be left unset.
    /// </summary>
    public class PublishDate
    {
        public string Category { get; set; }
        public DateTime? PublishDateFrom { get; set; }
        public DateTime? PublishDateTo { get; set; }
    }
    public class ExpireDate
    {
        public string Category { get; set; }
        public DateTime? ExpireDateFrom { get; set; }
        public DateTime? ExpireDateTo { get; set; }
    }

}
