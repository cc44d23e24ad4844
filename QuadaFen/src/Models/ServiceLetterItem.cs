/*
 * A service letter list entry with publication number, description, release and expiry dates, and
 * status.
 */
using System;

namespace QuadaFen.Models
{
    public class ServiceLetterItem : Item
    {
        public string PublicationNo { get; set; }

        public string Description { get; set; }

        public DateTime? ReleaseDate { get; set; }

        public DateTime? ExpireDate { get; set; }

        /// <summary>
        /// IsActived and IsNotActived are separate settable flags; neither is derived from the
        /// other.
        /// </summary>
        public bool IsActived { get; set; }
        public bool IsNotActived { get; set; }
        public string Status { get; set; }
    }
}
