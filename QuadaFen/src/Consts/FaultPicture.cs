using System.IO;
using Xamarin.Essentials;

namespace QuadaFen.Consts
{
    /// <summary>
    /// Where the fault pictures of work order segments are kept on the device.
    /// </summary>
    public static class FaultPicture
    {
        /// <summary>
        /// Folder under the app data folder, ending with a separator so a file name can be appended
        /// directly, for example Basepath + segNo + "MachinePlate.jpg". The folder is created on
        /// first use.
        /// </summary>
        public static string Basepath
        {
            get
            {
                string path = Path.Combine(FileSystem.AppDataDirectory, "FaultPictures") + Path.DirectorySeparatorChar;
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
