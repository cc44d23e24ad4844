namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// JPEG resizing done by the platform.
    /// </summary>
    public interface ICompressImage
    {
        /// <summary>
        /// Scales the image so its longer side is at most maxSize pixels, rotates it by angle degrees
        /// and returns it as a JPEG of the given quality (0 to 100).
        /// </summary>
        byte[] ResizeImage(byte[] data, int maxSize, int quality, int angle);
    }
}
