/*
 * Describes one photo: name, type, original and resized paths, Base64 content, and whether a
 * picture exists.
 */
using System;

namespace QuadaFen.Models
{
    public class PictureInfo : ObservableObject
    {
        public string Name { get; set; }
        public string Type { get; set; }
        public string Path { get; set; }
        public string ResizedPath { get; set; }
        public string Base64Code { get; set; }
        /// <summary>
        /// FaultPictures opens its viewer only for slots that have this flag set.
        /// </summary>
        public bool HasPicture { get; set; }
    }
}
