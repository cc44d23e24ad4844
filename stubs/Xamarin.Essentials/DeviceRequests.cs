// Stands in for the Xamarin.Essentials APIs that hand a request to another part of the phone (Launcher, Email,
// PhoneDialer, Share, AppInfo.ShowSettingsUI, Vibration, HapticFeedback): each request is recorded in
// Platform.DeviceRequests and raised through Platform.DeviceRequested.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri) => OpenAsync(new Uri(uri));

        public static Task OpenAsync(Uri uri)
        {
            Platform.RecordRequest("launcher: " + uri.OriginalString);
            return Task.CompletedTask;
        }
    }

    public static class Email
    {
        public static Task ComposeAsync(EmailMessage message)
        {
            Platform.RecordRequest("email: to=" + string.Join(",", message.To)
                + "; subject=" + message.Subject
                + "; body=" + message.Body
                + "; attachments=" + string.Join(",", message.Attachments.Select(a => a.FullPath)));
            return Task.CompletedTask;
        }
    }

    public class EmailMessage
    {
        public string Subject { get; set; }

        public string Body { get; set; }

        public List<string> To { get; set; } = new List<string>();

        public List<EmailAttachment> Attachments { get; set; } = new List<EmailAttachment>();
    }

    public class EmailAttachment : FileBase
    {
        public EmailAttachment(string fullPath)
            : base(fullPath)
        {
        }
    }

    public static class PhoneDialer
    {
        public static void Open(string number)
        {
            Platform.RecordRequest("phone: " + number);
        }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            // PresentationSourceBounds is never read. Essentials uses it on iPad to anchor the
            // share sheet, while here the request is only recorded.
            Platform.RecordRequest("share: " + request.Title + "; " + request.File.FullPath);
            return Task.CompletedTask;
        }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }

        public ShareFile File { get; set; }

        public System.Drawing.Rectangle PresentationSourceBounds { get; set; } = System.Drawing.Rectangle.Empty;
    }

    public class ShareFile : FileBase
    {
        public ShareFile(string fullPath)
            : base(fullPath)
        {
        }
    }

    public static class AppInfo
    {
        public static void ShowSettingsUI()
        {
            Platform.RecordRequest("settings: app");
        }
    }

    public static class Vibration
    {
        public static void Vibrate()
        {
            Platform.RecordRequest("vibrate");
        }
    }

    public enum HapticFeedbackType
    {
        Click,
        LongPress,
    }

    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
            Platform.RecordRequest("haptic: " + type);
        }
    }
}
