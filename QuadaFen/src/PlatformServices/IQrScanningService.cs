using System.Threading.Tasks;

namespace QuadaFen.PlatformServices
{
    /// <summary>
    /// The platform's camera code scanner.
    /// </summary>
    public interface IQrScanningService
    {
        /// <summary>
        /// The text of the scanned code, or null when the scan is cancelled.
        /// </summary>
        Task<string> ScanAsync();
    }
}
