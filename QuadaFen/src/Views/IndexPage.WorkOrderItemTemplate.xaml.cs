/*
 * Builds in code the data template for each row of the index page's work-order list. Each row is a
 * tappable frame holding a four-row grid: a title line with a level icon, the order number and
 * offline and status badges, then machine model, machine number and a time line, with a right
 * arrow beside the last three. A tap sends the row's item to the ItemTapped command on the nearest
 * IndexViewModel ancestor context. Several labels change their text through data triggers on
 * IsMyWorkOrderList from the nearest WorkOrderListViewModel ancestor, so one template serves both
 * list kinds. Styles and converters come from FindResource, which checks page resources before
 * application resources.
 */
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IndexPage : ContentPage
    {
        /// <summary>
        /// The factory lambda runs each time the list creates a row view, so every row gets its own
        /// elements, triggers and bindings. Only the styles and converters looked up through
        /// FindResource are shared between rows.
        /// </summary>
        private DataTemplate CreateWorkOrderItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var outer = new StackLayout { Style = (Style)FindResource("StackLayoutListItemOuter") };

                var frame = new Frame { Style = (Style)FindResource("FrameListItemOuter") };
                var tap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The row's binding context is the work-order item, not the page's view model. The
                // relative source therefore walks up the visual tree to the first ancestor whose
                // BindingContext is an IndexViewModel and binds to its ItemTapped there.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("ItemTapped", source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(IndexViewModel))));
                // The "." path binds the whole item, so the command gets the tapped work order
                // itself as its parameter.
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                frame.GestureRecognizers.Add(tap);

                var mainGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // Title row
                var titleGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                // The title takes row 0. The arrow added later spans rows 1 to 3, beside the
                // detail rows but not beside the title.
                Grid.SetRow(titleGrid, 0);

                var titleBox = new BoxView { Style = (Style)FindResource("BoxViewListItemTitle") };
                Grid.SetColumn(titleBox, 0);
                // The box spans all three title columns and is added before the others, so it is
                // drawn as a backdrop behind the icon, number and badges.
                Grid.SetColumnSpan(titleBox, 3);
                titleGrid.Children.Add(titleBox);

                // The icon starts hidden with no source. Only the two triggers below give it an
                // image and make it visible, so any other WorkOrderLevel value, including null,
                // leaves the space empty.
                var levelImage = new Image { Margin = new Thickness(5, 0, 0, 0), IsVisible = false };
                Grid.SetColumn(levelImage, 0);
                // Each level trigger sets both the image file and visibility. Both setters are
                // needed because the base state has neither.
                var normalTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding("WorkOrderLevel"), Value = "一般" };
                normalTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("workorder_normal") });
                normalTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                levelImage.Triggers.Add(normalTrigger);
                var riskTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding("WorkOrderLevel"), Value = "紧急" };
                riskTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("workorder_risk") });
                riskTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                levelImage.Triggers.Add(riskTrigger);
                titleGrid.Children.Add(levelImage);

                var numberLabel = new Label
                {
                    Margin = new Thickness(0),
                    Style = (Style)FindResource("LabelListItemTitle"),
                    LineBreakMode = LineBreakMode.MiddleTruncation
                };
                Grid.SetColumn(numberLabel, 1);
                // By default the label shows WorkOrderNo. The trigger below replaces this binding
                // while it is active and restores it when it stops matching.
                numberLabel.SetBinding(Label.TextProperty, "WorkOrderNo");
                var segNoTrigger = new DataTrigger(typeof(Label)) { Binding = CreateIsMyWorkOrderListBinding(), Value = "true" };
                // The setter's value is a Binding, so the label is bound to the item's
                // MyWorkOrderSegNo rather than given a fixed string.
                segNoTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("MyWorkOrderSegNo") });
                numberLabel.Triggers.Add(segNoTrigger);
                titleGrid.Children.Add(numberLabel);

                // The badge grid sits at the end of the title's third column. Its two auto columns
                // put the offline badge to the left of the status badge.
                var statusGrid = new Grid
                {
                    ColumnSpacing = 0,
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto }
                    },
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetColumn(statusGrid, 2);

                var offlineFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    Style = (Style)FindResource("FrameListItemTitleStatus")
                };
                Grid.SetColumn(offlineFrame, 0);
                // The offline badge shows only while the item's OfflineApproved is true. Its
                // colours are dynamic resources, so they follow resource changes without
                // rebuilding the row.
                offlineFrame.SetBinding(VisualElement.IsVisibleProperty, "OfflineApproved");
                offlineFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "StatusOfflineBackgroundColor");
                var offlineLabel = new Label
                {
                    Text = AppResources.Offline,
                    Style = (Style)FindResource("LabelListItemTitleStatus")
                };
                offlineLabel.SetDynamicResource(Label.TextColorProperty, "OfflineTextColor");
                offlineFrame.Content = offlineLabel;
                statusGrid.Children.Add(offlineFrame);

                var statusFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    Style = (Style)FindResource("FrameListItemTitleStatus")
                };
                Grid.SetColumn(statusFrame, 1);
                // All three status visuals derive from WorkOrderStatus: background colour, display
                // name and text colour, each through its own converter. The colour converters also
                // receive "WorkOrder" as their parameter.
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("WorkOrderStatus", converter: (IValueConverter)FindResource("statusBackgroundColorConverter"), converterParameter: "WorkOrder"));
                var statusLabel = new Label { Style = (Style)FindResource("LabelListItemTitleStatus") };
                statusLabel.SetBinding(Label.TextProperty,
                    new Binding("WorkOrderStatus", converter: (IValueConverter)FindResource("workOrderStatusNameConverter")));
                statusLabel.SetBinding(Label.TextColorProperty,
                    new Binding("WorkOrderStatus", converter: (IValueConverter)FindResource("statusTextColorConverter"), converterParameter: "WorkOrder"));
                statusFrame.Content = statusLabel;
                statusGrid.Children.Add(statusFrame);

                titleGrid.Children.Add(statusGrid);
                mainGrid.Children.Add(titleGrid);

                // CenterAndExpand with End places the arrow at the vertical centre of its row
                // span, against the right edge and inset by 10 units.
                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("global_rightarrow"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                Grid.SetRow(arrowImage, 1);
                Grid.SetRowSpan(arrowImage, 3);
                mainGrid.Children.Add(arrowImage);

                // Machine model row
                var modelGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Style = (Style)FindResource("GridRowListItem")
                };
                // Rows 1 to 3 pair a fixed caption label with a value label bound to one item
                // property. Each row uses the shared GridRowListItem style.
                Grid.SetRow(modelGrid, 1);
                var modelCaption = new Label { Text = AppResources.MachineModelColon, Style = (Style)FindResource("LabelListItemText") };
                Grid.SetColumn(modelCaption, 0);
                modelGrid.Children.Add(modelCaption);
                var modelValue = new Label { Style = (Style)FindResource("LabelListItemText") };
                Grid.SetColumn(modelValue, 1);
                modelValue.SetBinding(Label.TextProperty, "MachineModel");
                modelGrid.Children.Add(modelValue);
                mainGrid.Children.Add(modelGrid);

                // Machine number row
                var machineNoGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Style = (Style)FindResource("GridRowListItem")
                };
                Grid.SetRow(machineNoGrid, 2);
                var machineNoCaption = new Label { Text = AppResources.MachineNoColon, Style = (Style)FindResource("LabelListItemText") };
                Grid.SetColumn(machineNoCaption, 0);
                machineNoGrid.Children.Add(machineNoCaption);
                var machineNoValue = new Label { Style = (Style)FindResource("LabelListItemText") };
                Grid.SetColumn(machineNoValue, 1);
                machineNoValue.SetBinding(Label.TextProperty, "MachineNo");
                machineNoGrid.Children.Add(machineNoValue);
                mainGrid.Children.Add(machineNoGrid);

                // Time row
                var timeGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Style = (Style)FindResource("GridRowListItem")
                };
                Grid.SetRow(timeGrid, 3);

                // The caption defaults to the report-time text. When the host list reports
                // IsMyWorkOrderList, the trigger swaps it for the assigned-time caption.
                var timeCaption = new Label { Text = AppResources.ReportTimeColon, Style = (Style)FindResource("LabelListItemText") };
                Grid.SetColumn(timeCaption, 0);
                // Each trigger calls CreateIsMyWorkOrderListBinding for a new Binding instead of
                // reusing one object across triggers.
                var assignedCaptionTrigger = new DataTrigger(typeof(Label)) { Binding = CreateIsMyWorkOrderListBinding(), Value = "true" };
                assignedCaptionTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.OrderAssignedTimeColon });
                timeCaption.Triggers.Add(assignedCaptionTrigger);
                timeGrid.Children.Add(timeCaption);

                var timeValue = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Style = (Style)FindResource("LabelListItemText")
                };
                Grid.SetColumn(timeValue, 1);
                Grid.SetColumnSpan(timeValue, 2);
                // The default value is ReportTime formatted by the dateTimeConverter resource.
                timeValue.SetBinding(Label.TextProperty,
                    new Binding("ReportTime", converter: (IValueConverter)FindResource("dateTimeConverter")));
                // This trigger tests the same condition as the caption trigger. When the caption
                // switches to assigned time, the value switches to OrderDispatchTime through the
                // same converter, so caption and value stay in step.
                var dispatchTimeTrigger = new DataTrigger(typeof(Label)) { Binding = CreateIsMyWorkOrderListBinding(), Value = "true" };
                dispatchTimeTrigger.Setters.Add(new Setter
                {
                    Property = Label.TextProperty,
                    Value = new Binding("OrderDispatchTime", converter: (IValueConverter)FindResource("dateTimeConverter"))
                });
                timeValue.Triggers.Add(dispatchTimeTrigger);
                timeGrid.Children.Add(timeValue);

                mainGrid.Children.Add(timeGrid);

                // The tree is assembled from inside out: grid into frame, frame into the outer
                // stack. The outer stack is the view each row returns.
                frame.Content = mainGrid;
                outer.Children.Add(frame);
                return outer;
            });
        }

        /// <summary>
        /// Reads IsMyWorkOrderList from the first ancestor whose binding context is a
        /// WorkOrderListViewModel. This lets a row react to the list hosting it instead of to its
        /// own item. Each call returns a new Binding, one per trigger.
        /// </summary>
        private static Binding CreateIsMyWorkOrderListBinding()
        {
            return new Binding("IsMyWorkOrderList",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WorkOrderListViewModel)));
        }

        /// <summary>
        /// Looks up a key in this page's Resources first and falls back to the application-wide
        /// dictionary. On a miss in both, the Application.Current.Resources indexer throws rather
        /// than returning null. The callers' casts to Style or IValueConverter also throw if a key
        /// holds another type.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }
    }
}
