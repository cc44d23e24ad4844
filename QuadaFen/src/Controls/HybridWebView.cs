/*
 * WebView that relays requests and notifications through events and one registered callback.
 * SaveCookie and LoadCookie only raise their events, and _LoadingPage raises LoadingPage with a
 * url and a progress value, so whoever handles those events does the work. RegisterAction stores a
 * single string callback, which InvokeAction calls and Cleanup clears.
 */
using System;
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class HybridWebView: WebView
    {

        public event EventHandler<WebViewLoadingEventArgs> LoadingPage;
        public class WebViewLoadingEventArgs : EventArgs
        {
            public int Progress;
            public string Url;
        }

        public event EventHandler _SaveCookieRequested;
        public event EventHandler _LoadCookieRequested;

        public void SaveCookie()
        {
            _SaveCookieRequested?.Invoke(this, EventArgs.Empty);
        }

        public void LoadCookie()
        {
            _LoadCookieRequested?.Invoke(this, EventArgs.Empty);
        }

        public void _LoadingPage(string url, int progress)
        {
            LoadingPage?.Invoke(this, new WebViewLoadingEventArgs { Url=url, Progress = progress });
        }

        /// <summary>
        /// Holds at most one callback; a second RegisterAction replaces the first.
        /// </summary>
        Action<string> action;

        public static readonly BindableProperty UriProperty = BindableProperty.Create(
            propertyName: "Uri",
            returnType: typeof(string),
            declaringType: typeof(HybridWebView),
            defaultValue: default(string));


        public string Uri
        {
            get { return (string)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        public void RegisterAction(Action<string> callback)
        {
            this.action = callback;
        }

        public void Cleanup()
        {
            this.action = null;
        }

        public void InvokeAction(string data)
        {
            // Without a registered callback, or with null data, the call silently does nothing.
            if (action == null || data == null)
            {
                return;
            }
            this.action.Invoke(data);
        }
    }
}
