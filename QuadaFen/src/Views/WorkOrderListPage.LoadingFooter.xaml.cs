/*
 * Builds the work order list footer in code, with a spinner while auto-loading, an end-of-list
 * label once everything is loaded, and a no-data panel with an image and a message. Each part's
 * visibility is bound to properties of the footer's binding context, so one view tree covers every
 * state. Styles and the inverting converter are looked up by key through FindResource. It searches
 * parentValues first and falls back to the application resources.
 */
using QuadaFen.Resources;
using Xamarin.Forms;

namespace QuadaFen.Views
{
    public partial class WorkOrderListPage : ContentPage
    {
        private sealed partial class LoadingFooter
        {
            internal object LoadDataTemplate()
            {
                var root = new StackLayout();
                // A headless root lets compressed layout skip making a native view for it, since
                // it only groups the three sections.
                CompressedLayout.SetIsHeadless(root, true);

                var loadingIndicator = new ActivityIndicator();
                // IsRunning is set to true once, so the indicator's visibility alone decides
                // whether the spinner shows.
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsAutoLoading"));
                loadingIndicator.IsRunning = true;
                loadingIndicator.Margin = new Thickness(20, 20, 20, 20);
                root.Children.Add(loadingIndicator);

                var endLayout = new StackLayout();
                // The end section and the no-data section bind HasValue in opposite senses, so
                // exactly one of them is visible at a time.
                endLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasValue"));
                var endLabel = new Label();
                endLabel.Text = AppResources.NoMoreData;
                endLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFullyLoaded"));
                endLabel.Style = (Style)FindResource("LabelListEndText");
                endLayout.Children.Add(endLabel);
                root.Children.Add(endLayout);

                var noDataLayout = new StackLayout();
                noDataLayout.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("HasValue", converter: (IValueConverter)FindResource("oppositeBoolConverter")));
                noDataLayout.Margin = new Thickness(20, 20, 20, 20);

                var noDataImage = new Image();
                // The image and the label stay hidden while IsBusy is true, so the empty state
                // only shows when no load is running.
                noDataImage.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsBusy", converter: (IValueConverter)FindResource("oppositeBoolConverter")));
                noDataImage.Source = ImageSource.FromFile("global_nodata");
                noDataImage.HorizontalOptions = LayoutOptions.Center;
                noDataLayout.Children.Add(noDataImage);

                var noDataLabel = new Label();
                noDataLabel.SetBinding(VisualElement.IsVisibleProperty,
                    new Binding("IsBusy", converter: (IValueConverter)FindResource("oppositeBoolConverter")));
                noDataLabel.Text = AppResources.NoWorkOrder;
                noDataLabel.Style = (Style)FindResource("LabelListNoData");

                var offlineTrigger = new DataTrigger(typeof(Label));
                offlineTrigger.Binding = new Binding("IsOffline");
                // When the bound IsOffline value matches this, the setter swaps the label text to
                // the network error message. When it stops matching, the text goes back to
                // NoWorkOrder.
                offlineTrigger.Value = "True";
                offlineTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = AppResources.NetworkConnectionError
                });
                noDataLabel.Triggers.Add(offlineTrigger);

                noDataLayout.Children.Add(noDataLabel);
                root.Children.Add(noDataLayout);
                return root;
            }

            /// <summary>
            /// Returns the first match for the key and checks parentValues entries in order before
            /// the application resources. It returns null if nothing matches, which leaves the
            /// Style unset or the binding without a converter.
            /// </summary>
            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Entries that are neither a VisualElement nor a ResourceDictionary are
                        // skipped.
                        if (parent is VisualElement element && element.Resources != null
                            && element.Resources.TryGetValue(key, out var elementValue))
                        {
                            return elementValue;
                        }

                        if (parent is ResourceDictionary dictionary
                            && dictionary.TryGetValue(key, out var dictionaryValue))
                        {
                            return dictionaryValue;
                        }
                    }
                }

                if (Application.Current?.Resources != null
                    && Application.Current.Resources.TryGetValue(key, out var appValue))
                {
                    return appValue;
                }

                return null;
            }
        }
    }
}
