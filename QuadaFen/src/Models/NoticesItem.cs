/*
 * A notice list entry with type, title, content, publish and expiry dates, and read and expired
 * flags.
 */
using System;

namespace QuadaFen.Models
{
    public class NoticesItem : Item
    {
        public string NotificationType { get; set; }

        public string NotificationTitle { get; set; }

        public string Content { get; set; }

        public DateTime? PublishDate { get; set; }

        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// IsRead and IsNotRead are set independently; nothing here derives one from the other.
        /// </summary>
        public bool IsRead { get; set; }
        public bool IsNotRead { get; set; }
        public bool IsExpired { get; set; }
    }
}
