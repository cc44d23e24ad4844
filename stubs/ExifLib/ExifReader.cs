// Stands in for ExifLib (ExifReader, ExifTags, ExifLibException): reads the EXIF tags of a JPEG file by handing
// on to MetadataExtractor. Like ExifLib, it throws ExifLibException for a file that is no JPEG or has no EXIF data.
using System;
using System.Collections.Generic;
using System.Linq;
using MetadataExtractor;
using MetadataExtractor.Formats.Exif;
using MetadataExtractor.Formats.Jpeg;

namespace ExifLib
{
    public enum ExifTags : ushort
    {
        Orientation = 0x0112,
    }

    public class ExifLibException : Exception
    {
        public ExifLibException(string message)
            : base(message)
        {
        }

        public ExifLibException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    public sealed class ExifReader : IDisposable
    {
        IReadOnlyList<ExifDirectoryBase> directories;

        public ExifReader(string fileName)
        {
            IReadOnlyList<Directory> all;
            try
            {
                all = JpegMetadataReader.ReadMetadata(fileName);
            }
            catch (JpegProcessingException ex)
            {
                throw new ExifLibException("File is not a valid JPEG", ex);
            }
            directories = all.OfType<ExifDirectoryBase>().ToList();
            if (directories.Count == 0)
            {
                throw new ExifLibException("Unable to locate EXIF content");
            }
        }

        /// <summary>
        /// Gives the tag's value as stored (a SHORT as ushort); false, with the default value, when the file has no such tag.
        /// </summary>
        public bool GetTagValue<T>(ExifTags tag, out T result)
        {
            var directory = directories.FirstOrDefault(d => d.ContainsTag((int)tag));
            if (directory == null)
            {
                result = default(T);
                return false;
            }
            var value = directory.GetObject((int)tag);
            result = value is T typed ? typed : (T)Convert.ChangeType(value, typeof(T));
            return true;
        }

        public void Dispose()
        {
            directories = null;
        }
    }
}
