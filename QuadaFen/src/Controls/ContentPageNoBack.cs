/*
 * Content page carrying a bindable back-gesture flag, true by default, and a callback that runs
 * when the flag is set through its property.
 */
using System;
using Xamarin.Forms;

namespace QuadaFen.Controls
{
    public class ContentPageNoBack : ContentPage
    {
        public static readonly BindableProperty IsBackGestureAllowedProperty =
                BindableProperty.Create("IsBackGestureAllowed",
                   typeof(bool),
                   typeof(STabbedPage),
                   true,
                   defaultBindingMode: BindingMode.OneWay);

        public Action BackGestureAllowedHandler;

        public bool IsBackGestureAllowed
        {
            get
            {
                return (bool)GetValue(IsBackGestureAllowedProperty);
            }
            set
            {
                SetValue(IsBackGestureAllowedProperty, value);
                // Called after SetValue, so the handler sees the new value; bindings write via
                // SetValue and skip this setter.
                BackGestureAllowedHandler?.Invoke();
            }
        }
    }
}
