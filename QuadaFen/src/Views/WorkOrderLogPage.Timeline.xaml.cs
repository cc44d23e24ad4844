/*
 * Builds the log list's item template in code: each log entry becomes a grid whose first column
 * draws the timeline (a status image with a vertical line below it), while the other columns show
 * the segment number, who made the change and what changed, with the time on a second row.
 * Implicit styles kept in each entry's own resources give every label and image a shared look. A
 * data trigger on IsTop highlights the entry flagged as top. The parameterless constructor
 * attaches the template, so the view-model constructor chains to it before setting BindingContext.
 */
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    /// <summary>
    /// The work order's log, one timeline entry per WorkOrderDetailViewModel.WorkOrderLogInfoList
    /// item. Without a view model the page shows the binding context it inherits from its tabbed
    /// page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderLogPage : ContentPage
    {
        public WorkOrderLogPage()
        {
            InitializeComponent();
            // DataTemplate calls LoadLogItemTemplate once for each item, so every entry gets its
            // own styles, triggers and views instead of sharing one instance.
            BindableLayout.SetItemTemplate(LogList, new DataTemplate(LoadLogItemTemplate));
        }

        public WorkOrderLogPage(WorkOrderDetailViewModel viewModel) : this()
        {
            // Set only after this() has run, so LogList already has its template when the items
            // arrive through the binding.
            BindingContext = viewModel;
        }

        private static object LoadLogItemTemplate()
        {
            // Fires while the item's IsTop matches "true". A style trigger's setters take
            // precedence over the style's plain setters below, so the top entry's text is bold and
            // uses WorkOrderLogHighlightColor instead of WorkOrderLogTextColor.
            var labelTopTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("IsTop"), Value = "true" };
            labelTopTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("WorkOrderLogHighlightColor") });
            labelTopTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            // The style has no key, so once it sits in the entry layout's Resources it applies to
            // every Label below that layout, except for properties a label sets itself.
            var labelStyle = new Style(typeof(Label));
            labelStyle.Triggers.Add(labelTopTrigger);
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("WorkOrderLogTextColor") });
            labelStyle.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(0, 0, 0, 5) });
            labelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });

            var imageTopTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding("IsTop"), Value = "true" };
            imageTopTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("global_doing") });
            var imageStyle = new Style(typeof(Image));
            imageStyle.Triggers.Add(imageTopTrigger);

            // This layout is the root of each entry and carries both implicit styles, so they
            // reach only this entry's labels and images.
            var logItemLayout = new StackLayout { Resources = new ResourceDictionary { labelStyle, imageStyle } };

            // Column 0 is a fixed 30 wide for the timeline, columns 1 and 2 size to their text,
            // and column 3 takes the remaining width for the change history.
            var itemGrid = new Grid
            {
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions = new ColumnDefinitionCollection
                {
                    new ColumnDefinition { Width = new GridLength(30) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };

            // This grid spans both rows of column 0, so the timeline runs beside both the header
            // line and the time below it.
            var logGrid = new Grid
            {
                StyleId = "LogGrid",
                RowDefinitions = new RowDefinitionCollection
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0,
                Margin = new Thickness(0, 5, 10, 5)
            };
            Grid.SetColumn(logGrid, 0);
            Grid.SetRow(logGrid, 0);
            Grid.SetRowSpan(logGrid, 2);

            var statusImage = new Image
            {
                Source = ImageSource.FromFile("global_undo"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(statusImage, 0);
            logGrid.Children.Add(statusImage);

            // The line is drawn at x = 10. Its end Y2 follows the whole logGrid's height, so it
            // grows with the entry: if logGrid is 80 tall, the line runs from 0 to 80, starting at
            // the top of row 1, below the image.
            var progressLine = new Line
            {
                X1 = 10,
                X2 = 10,
                Y1 = 0,
                StrokeThickness = 2,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(progressLine, 1);
            progressLine.SetBinding(Line.Y2Property, new Binding("Height", source: logGrid));
            progressLine.SetDynamicResource(Shape.StrokeProperty, "VerticalProgressBarColor");
            // Compares WorkOrderStatus with "1" and hides the line while it matches.
            var lineStatusTrigger = new DataTrigger(typeof(Line)) { Binding = new Binding("WorkOrderStatus"), Value = "1" };
            lineStatusTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = false });
            progressLine.Triggers.Add(lineStatusTrigger);
            logGrid.Children.Add(progressLine);
            itemGrid.Children.Add(logGrid);

            var segNoLabel = new Label { StyleId = "SegNoLabel" };
            Grid.SetRow(segNoLabel, 0);
            Grid.SetColumn(segNoLabel, 1);
            segNoLabel.SetBinding(Label.TextProperty, new Binding("SegNo"));
            itemGrid.Children.Add(segNoLabel);

            var changedByLabel = new Label();
            Grid.SetRow(changedByLabel, 0);
            Grid.SetColumn(changedByLabel, 2);
            // Shown in corner brackets: a ChangedBy of X reads 「X」.
            changedByLabel.SetBinding(Label.TextProperty, new Binding("ChangedBy", stringFormat: "「{0}」"));
            itemGrid.Children.Add(changedByLabel);

            var changedHistoryLabel = new Label();
            Grid.SetRow(changedHistoryLabel, 0);
            Grid.SetColumn(changedHistoryLabel, 3);
            changedHistoryLabel.SetBinding(Label.TextProperty, new Binding("ChangedHistory"));
            itemGrid.Children.Add(changedHistoryLabel);

            // Local values override the implicit style. The time is 12 instead of 14, and its
            // bottom padding of 20 instead of the style's 5 makes the gap before the next entry.
            var changedOnLabel = new Label
            {
                FontSize = 12,
                Padding = new Thickness(0, 0, 0, 20)
            };
            Grid.SetRow(changedOnLabel, 1);
            Grid.SetColumn(changedOnLabel, 1);
            // Spans columns 1 to 3, so the time sits under the segment number, the name and the
            // history together.
            Grid.SetColumnSpan(changedOnLabel, 3);
            changedOnLabel.SetBinding(Label.TextProperty, new Binding("ChangedOn"));
            itemGrid.Children.Add(changedOnLabel);

            logItemLayout.Children.Add(itemGrid);
            return logItemLayout;
        }
    }
}
