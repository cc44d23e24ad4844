/*
 * WebView that only adds a one-way bindable string property, CustomHeaderValue, null by default;
 * nothing in this class reads it or sends it with requests.
 */
using Xamarin.Forms;

namespace QuadaFen.Controls {
    public class CustomHeaderWebView : WebView {
        public static readonly BindableProperty CustomHeaderValueProperty =
            BindableProperty.Create("CustomHeaderValue",
                typeof(string),
                typeof(CustomHeaderWebView),
                null,
                defaultBindingMode: BindingMode.OneWay);

        public string CustomHeaderValue {
            get => (string)GetValue(CustomHeaderValueProperty);
            set => SetValue(CustomHeaderValueProperty, value);
        }
    }
}
