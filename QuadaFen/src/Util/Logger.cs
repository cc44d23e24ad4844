/*
 * Wraps one NLog logger behind a lazily created singleton and adds helpers to package, share,
 * upload or e-mail the app's log files and to change the active log level. Log files are read from
 * a "logs" folder under a per-platform base directory, which CreateZipFile and ClearLogFolder
 * compute the same way; any platform other than iOS or Android throws. The archive path that
 * CreateZipFile returns is what ShareLog, UploadStorage and SendEmail take as input.
 * ChangeLogLevel suspends or resumes the NLog factory and rewrites every logging rule, and it
 * deletes the log files when logging is turned off.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using NLog;
using NLog.Layouts;
using NLog.Targets;
using NLog.Targets.Wrappers;
using NLog.Config;
using QuadaFen.Consts;
using QuadaFen.Views;

namespace QuadaFen.Util
{
    public class Logger
    {
        /// <summary>
        /// Created on the first read of o or Factory; both getters hand out members of this same
        /// instance.
        /// </summary>
        private static Logger instance;
        private readonly NLog.ILogger _logger;

        private Logger()
        {
            _logger = LogManager.GetCurrentClassLogger();
        }

        public static NLog.ILogger o
        {
            get
            {
                if (instance == null)
                    instance = new Logger();
                return instance._logger;
            }
        }

        public static LogFactory Factory {
            get {
                if (instance == null)
                    instance = new Logger();
                return instance._logger.Factory;
            }
        }

        /// <summary>
        /// Returns the full path of a new zip of the logs folder. It returns an empty string when
        /// logging is disabled (after showing a toast), when the folder is missing or empty, or
        /// when zipping fails. Earlier zip files in the base directory are deleted first so only
        /// the newest archive remains; a failure there is printed and otherwise ignored.
        /// </summary>
        public static async Task<string> CreateZipFile()
        {
            string zipFilename = string.Empty;

            if (LogManager.IsLoggingEnabled())
            {
                string baseDir, zipRootDir;

                // iOS keeps the logs in Library, reached as a sibling of the LocalApplicationData
                // folder; Android uses that folder directly.
                if (Device.RuntimePlatform == Device.iOS)
                {
                    baseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "..", "Library");
                }
                else if (Device.RuntimePlatform == Device.Android)
                {
                    baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                else
                {
                    throw new Exception("Could not show log: Platform undefined.");
                }
                try
                {
                    foreach (string f in Directory.GetFiles(baseDir, "*.zip"))
                    {
                        File.Delete(f);
                    }
                } catch (Exception ex)
                {
                    Console.WriteLine("Error deleting old zip files: " + ex.Message);
                }

                zipRootDir = Path.Combine(baseDir, "logs");
                if (Directory.Exists(zipRootDir))
                {
                    // The name is the local time in yyyyMMdd-HHmmss form, so two calls within the
                    // same second give the same path; QuickZip then deletes the old file and
                    // rewrites it.
                    zipFilename = baseDir + "/" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".zip";
                    if (Directory.GetFiles(zipRootDir, "*.*").Length > 0)
                    {
                        if (!QuickZip(zipRootDir, zipFilename))
                            zipFilename = string.Empty;
                    }
                    else
                    {
                        zipFilename = string.Empty;
                    }
                }
                else
                {
                    zipFilename = string.Empty;
                }
            }
            else
            {
                await PopupToast.Display("Log is not enabled.");
            }
            return zipFilename;
        }

        /// <summary>
        /// Returns true only if the archive exists after CreateFromDirectory; any exception is
        /// printed and reported as false. Because includeBaseDirectory is set, entries sit under
        /// the source folder's own name, e.g. logs/app.log rather than app.log.
        /// </summary>
        public static bool QuickZip(string directoryToZip, string destinationZipFullPath)
        {
            try
            {
                // remove existing file to avoid overwrite issue.
                if(File.Exists(destinationZipFullPath))
                {
                    File.Delete(destinationZipFullPath);
                }

                if (!Directory.Exists(directoryToZip))
                    return false;

                ZipFile.CreateFromDirectory(sourceDirectoryName: directoryToZip, destinationArchiveFileName: destinationZipFullPath,
                    compressionLevel: CompressionLevel.Optimal, includeBaseDirectory: true);
                return File.Exists(destinationZipFullPath);
            }
            catch (Exception e)
            {
                Console.WriteLine("Exception: " + e.Message);
                return false;
            }
        }

        public static async Task ShareLog(string inFilePath)
        {
            await Share.RequestAsync(new ShareFileRequest
            {
                Title = "Log",
                File = new ShareFile(inFilePath),
            });
        }

        /// <summary>
        /// PUTs the file as a block blob with a zip content type to the storage URL, appending
        /// Config.LogUploadSas as the query string. The blob name is the text after the last '/' in
        /// the path. A non-success status throws from EnsureSuccessStatusCode and is not caught
        /// here, so callers receive that exception; on success the response body is read and
        /// discarded.
        /// </summary>
        public static async Task<string> UploadStorage(string inFilePath)
        {
            string filename = inFilePath.Split('/').Last();

            string url = @"https://storage.example/catapp/log/" + filename + "?" + Config.LogUploadSas;
            using (HttpClient client = new HttpClient())
            using (StreamContent content = new StreamContent(File.OpenRead(inFilePath)))
            {
                using (var req = new HttpRequestMessage(HttpMethod.Put, url))
                {
                    // Removing first keeps Add from failing if a Content-Type is already present,
                    // since that header holds a single value.
                    content.Headers.Remove("Content-Type");
                    content.Headers.Add("Content-Type", "application/zip");

                    req.Headers.Add("x-ms-blob-type", "BlockBlob");
                    req.Headers.Add("x-ms-blob-content-type", "application/zip");
                    req.Headers.Add("x-ms-meta-m1", "v1");
                    req.Headers.Add("x-ms-meta-m2", "v2");
                    req.Content = content;

                    using (var resp = await client.SendAsync(req))
                    {
                        resp.EnsureSuccessStatusCode();
                        await resp.Content.ReadAsStringAsync();
                        return "Uploaded file " + filename;
                    }
                }
            }
        }

        /// <summary>
        /// Opens the device mail composer with the file attached and its full path as the body,
        /// then returns a status message. Only the not-supported case is turned into a message; any
        /// other exception propagates to the caller.
        /// </summary>
        public static async Task<string> SendEmail(string filepath)
        {
            string filename = filepath.Split('/').Last();
            try
            {
                await Email.ComposeAsync(new EmailMessage
                {
                    Subject = "QuadaFen " + filename,
                    Body = filepath,
                    Attachments = { new EmailAttachment(filepath) }
                });

                return "Sent e-mail with " + filename;
            } catch (FeatureNotSupportedException)
            {
                return "Email feature is not supported on this device.";
            }
        }

        public static bool IsLogEnabled
        {
            get { return Factory.IsLoggingEnabled(); }
        }

        /// <summary>
        /// Off suspends logging and deletes the log files. Any other level resumes logging if it is
        /// suspended. Then, for each rule, it disables everything from the lowest level up to and
        /// including level, and re-enables level up to the highest, so level and above stay active.
        /// Example: Warn leaves Trace, Debug and Info off and Warn, Error and Fatal on.
        /// </summary>
        public static void ChangeLogLevel(LogLevel level)
        {
            LogFactory factory = Factory;
            if (level == LogLevel.Off)
            {
                if (factory.IsLoggingEnabled())
                    factory.SuspendLogging();
                ClearLogFolder();
            }
            else
            {
                if (!factory.IsLoggingEnabled())
                {
                    factory.ResumeLogging();
                }

                int max = LogLevel.AllLoggingLevels.Max(p => p.Ordinal);
                int min = LogLevel.AllLoggingLevels.Min(p => p.Ordinal);

                foreach (LoggingRule rule in factory.Configuration.LoggingRules)
                {
                    rule.DisableLoggingForLevels(LogLevel.FromOrdinal(min), level);
                    rule.EnableLoggingForLevels(level, LogLevel.FromOrdinal(max));
                }
            }

            // Applies the changed rules to loggers that already exist, not only to ones created
            // later.
            factory.ReconfigExistingLoggers();
        }

        /// <summary>
        /// Deletes every file in the logs folder. Failures on a single file are ignored so the
        /// remaining files are still tried. Throws on platforms other than iOS and Android.
        /// </summary>
        private static void ClearLogFolder()
        {
            string baseDir, logDir;
            if (Device.RuntimePlatform == Device.iOS)
            {
                baseDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "..", "Library");
            }
            else if (Device.RuntimePlatform == Device.Android)
            {
                baseDir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            }
            else
            {
                throw new Exception("Could not show log: Platform undefined.");
            }
            logDir = Path.Combine(baseDir, "logs");
            if (Directory.Exists(logDir))
            {
                foreach (string filepath in Directory.EnumerateFiles(logDir))
                {
                    try
                    {
                        File.Delete(Path.Combine(logDir, filepath));
                    } catch (Exception)
                    {
                    }
                }
            }
        }
    }
}
