/*
 * Underlined span that reacts to taps by reading its bindable Url. Two reserved keys push an
 * in-app page, built from resource strings, onto the Shell navigation stack, and any other value
 * is opened with the platform launcher.
 */
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using QuadaFen.Views;

namespace QuadaFen.Controls {
    public class HyperlinkSpan : Span {
        public static readonly BindableProperty UrlProperty = BindableProperty.Create(
            propertyName: nameof(Url),
            returnType: typeof(string),
            declaringType: typeof(HyperlinkSpan),
            defaultValue: default(string));

        public string Url {
            get { return (string)GetValue(UrlProperty); }
            set { SetValue(UrlProperty, value); }
        }

        public HyperlinkSpan() {
            TextDecorations = TextDecorations.Underline;
            // The command reads Url at tap time, so a Url changed after construction is still
            // used.
            var tap = new TapGestureRecognizer {
                Command = new Command(async () => await HyperLinkHandlerAsync(Url))
            };
            GestureRecognizers.Add(tap);
        }

        private async Task HyperLinkHandlerAsync(string url) {
            switch (url) {
                case "PrivacyNotice":
                    await Shell.Current.Navigation.PushAsync(new LegalNoticePage(Resources.AppResources.PrivacyNoticeContent, Resources.AppResources.PrivacyNotice));
                    break;
                case "TermsOfUse":
                    await Shell.Current.Navigation.PushAsync(new TermsOfUsePage(Resources.AppResources.TermsOfUseContent, Resources.AppResources.TermsOfUse));
                    break;
                default:
                    // Uses the Url property, which is the same value the tap command passed in as
                    // url.
                    await Launcher.OpenAsync(Url);
                    break;
            }
        }
    }
}
