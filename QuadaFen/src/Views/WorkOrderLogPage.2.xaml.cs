/*
 * Shows a work order's change log as a timeline list and lets the user attach images or video to a
 * new log entry. The view-model constructor sets the binding context, gives the list one
 * placeholder entry, and then places the connecting line inside the "LogGrid" grid kept in
 * StackLayout1's resources, using the height, margin and padding style setters found there. The
 * image button and tap handlers build a caption from the view model's new log data and pass image
 * and video descriptors to it. Once that call returns, they show atcMain and hide spinnerMask.
 * OnPickFinish writes a picked defect, department, maintenance group or status back onto the view
 * model.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;
using IxreRel;
using QuadaFen.ViewModels;
using QuadaFen.Consts;
using QuadaFen.Models;
using System.Net.NetworkInformation;
using QuadaFen.Custom_Control;
using QuadaFen.Views;
namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderLogPage : ContentPage
    {
        /// <summary>
        /// Sets no binding context, so the image handlers below, which cast BindingContext and call
        /// into it, can only work after a WorkOrderLogViewModel is assigned elsewhere.
        /// </summary>
        public WorkOrderLogPage()
        {
            InitializeComponent();
            // One default WorkOrderLogInfo makes the list render a single row before real log data
            // is bound.
            this.LogList.ItemsSource = new List<WorkOrderLogInfo>() { new WorkOrderLogInfo() };
        }
        public WorkOrderLogPage(WorkOrderLogViewModel viewModel)
        {
            InitializeComponent();
            // Every handler reads the view model through BindingContext, so it is set before
            // anything else touches the page.
            BindingContext = viewModel;
            this.LogList.ItemsSource = new List<WorkOrderLogInfo>() { new WorkOrderLogInfo() };
            //搜寻Grid.LogGrid预留位置
            var totalHeight = this.StackLayout1.Resources.SelectMany(p => p.Value is Style ? (p.Value as Style).Setters.Where(p1 => p1.Property != null && p1.Property.PropertyName.Equals("HeightRequest")) : new List<Setter>()
                                 ).Sum(p => !string.IsNullOrEmpty(p.Value.ToString()) ? int.Parse(p.Value.ToString()) : 40)
                //预留-首尾Margin
                + ((Thickness)StackLayout1.Resources.SelectMany(p => p.Value is Style ? (p.Value as Style).Setters.Where(p1 => p1.Property != null && p1.Property.PropertyName.Equals("Margin")) : new List<Setter>()
                                 ).FirstOrDefault().Value).Top + ((Thickness)StackLayout1.Resources.SelectMany(p => p.Value is Style ? (p.Value as Style).Setters.Where(p1 => p1.Property != null && p1.Property.PropertyName.Equals("Margin")) : new List<Setter>()
                                 ).FirstOrDefault().Value).Bottom
                //预留-首尾Padding
                + ((Thickness)StackLayout1.Resources.SelectMany(p => p.Value is Style ? (p.Value as Style).Setters.Where(p1 => p1.Property != null && p1.Property.PropertyName.Equals("Padding")) : new List<Setter>()
                                 ).FirstOrDefault().Value).Top + ((Thickness)StackLayout1.Resources.SelectMany(p => p.Value is Style ? (p.Value as Style).Setters.Where(p1 => p1.Property != null && p1.Property.PropertyName.Equals("Padding")) : new List<Setter>()
                                 ).FirstOrDefault().Value).Bottom;
            // totalHeight adds every HeightRequest setter found in StackLayout1's resource styles
            // (an empty text counts as 40, and any other text must parse as an integer) to the top
            // and bottom of the first Margin and first Padding setter, each of which must exist
            // and hold a Thickness. For example, heights 30 and 40, margin 5/5 and padding 2/2
            // give 84, so each Line in the first "LogGrid" grid gets Y1 = 42. If there is no such
            // grid, the cast yields null and the loop throws.
            var logGrids = from p1 in StackLayout1.Resources where p1.Value is Grid && (p1.Value as Grid).StyleId == "LogGrid" select p1.Value;
            //顶部间距
            foreach (var child in (logGrids.FirstOrDefault() as Grid).Children.Where(p => p is Line))
            {
                (child as Line).Y1 = totalHeight / 2;
            }

        }
        /// <summary>
        /// Builds the log row in code: a StackLayout whose implicit styles colour every Label and
        /// Image, wrapping a two-row grid. A timeline column sits on the left, and the segment
        /// number, changer and change text are in row 0, with the timestamp in row 1. Each call
        /// creates a new view tree.
        /// </summary>
        private static object LoadLogItemTemplate()
        {
            // When the bound item's IsTop matches "true", labels switch to the highlight colour
            // resource and turn bold.
            var labelTopTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("IsTop"), Value = "true" };
            labelTopTrigger.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("WorkOrderLogHighlightColor") });
            labelTopTrigger.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            var labelStyle = new Style(typeof(Label));
            labelStyle.Triggers.Add(labelTopTrigger);
            // Default label look: 14-point text, the log text colour resource, 5 units of bottom
            // padding and word wrapping, so long change text stays inside its column.
            labelStyle.Setters.Add(new Setter { Property = Label.FontSizeProperty, Value = 14d });
            labelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new Xamarin.Forms.Internals.DynamicResource("WorkOrderLogTextColor") });
            labelStyle.Setters.Add(new Setter { Property = Label.PaddingProperty, Value = new Thickness(0, 0, 0, 5) });
            labelStyle.Setters.Add(new Setter { Property = Label.LineBreakModeProperty, Value = LineBreakMode.WordWrap });

            // The top entry's status image is switched to "global_doing" by this trigger.
            var imageTopTrigger = new DataTrigger(typeof(Image)) { Binding = new Binding("IsTop"), Value = "true" };
            imageTopTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("global_doing") });
            var imageStyle = new Style(typeof(Image));
            imageStyle.Triggers.Add(imageTopTrigger);

            // Styles added to a ResourceDictionary without a key are implicit, so they apply to
            // every Label and Image inside this layout.
            var logItemLayout = new StackLayout { Resources = new ResourceDictionary { labelStyle, imageStyle } };

            // Column 0 is a fixed 30-unit timeline strip, columns 1 and 2 size to their text, and
            // column 3 takes the remaining width for the change history.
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

            // StyleId "LogGrid" is the same marker the constructor searches for when it sets Y1 on
            // the connecting lines.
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
            // Spanning both rows lets the vertical line continue past the timestamp row and join
            // the next entry.
            Grid.SetRowSpan(logGrid, 2);

            var statusImage = new Image
            {
                Source = ImageSource.FromFile("global_undo"),
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start
            };
            Grid.SetRow(statusImage, 0);
            logGrid.Children.Add(statusImage);

            // Equal X1 and X2 make a vertical stroke at x = 10. Y1 starts at 0 here, while the
            // constructor moves it down for the resource grid.
            var progressLine = new Line
            {
                X1 = 10,
                X2 = 10,
                Y1 = 0,
                StrokeThickness = 2,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetRow(progressLine, 1);
            // Y2 follows the grid's measured Height, so the line lengthens when wrapped text makes
            // the row taller.
            progressLine.SetBinding(Line.Y2Property, new Binding("Height", source: logGrid));
            progressLine.SetDynamicResource(Shape.StrokeProperty, "VerticalProgressBarColor");
            // Entries whose WorkOrderStatus matches "1" hide the connecting line.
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
            // The format wraps the name in corner brackets, so ChangedBy "abc" shows as 「abc」.
            changedByLabel.SetBinding(Label.TextProperty, new Binding("ChangedBy", stringFormat: "「{0}」"));
            itemGrid.Children.Add(changedByLabel);

            var changedHistoryLabel = new Label();
            Grid.SetRow(changedHistoryLabel, 0);
            Grid.SetColumn(changedHistoryLabel, 3);
            changedHistoryLabel.SetBinding(Label.TextProperty, new Binding("ChangedHistory"));
            itemGrid.Children.Add(changedHistoryLabel);

            // The explicit 12-point size overrides the implicit style's 14. The 20-unit bottom
            // padding spaces one entry from the next.
            var changedOnLabel = new Label
            {
                FontSize = 12,
                Padding = new Thickness(0, 0, 0, 20)
            };
            Grid.SetRow(changedOnLabel, 1);
            Grid.SetColumn(changedOnLabel, 1);
            // The timestamp spans columns 1 to 3 under the whole header row.
            Grid.SetColumnSpan(changedOnLabel, 3);
            changedOnLabel.SetBinding(Label.TextProperty, new Binding("ChangedOn"));
            itemGrid.Children.Add(changedOnLabel);

            logItemLayout.Children.Add(itemGrid);
            return logItemLayout;
        }
        /// <summary>
        /// Differs from OnTapImageClicked only in passing OnlyInputAndChangeImageVideo as the photo
        /// page type.
        /// </summary>
        private async void OnBtnImageClicked(object sender, EventArgs e)
        {
            SelectPhotoType pageType = SelectPhotoType.OnlyInputAndChangeImageVideo;
            WorkOrderLogInfo log = ((WorkOrderLogViewModel)this.BindingContext).GetNewLogData();
            // The new entry is always recorded with the "doing" status, whatever status the view
            // model returned.
            if (!log.LogStatus.Equals(StaticDataUtility.WorkOrderStatus_Doing))
            {
                log.LogStatus = StaticDataUtility.WorkOrderStatus_Doing;
            }
            string logCaption = "【本次新增状态】工单状态=" + log.LogStatus.ToString();
            // The last-changer line is added only when a worker is set (ID above 0) and that
            // worker is not the signed-in user.
            if (log.WorkUserID > 0 && log.WorkUserID != App.SingletonUserInfo.UserID)
            {
                logCaption += Environment.NewLine + "【本次新增状态】最后变更人员=" + log.ChangedBy;
            }
            // Both descriptors carry the same caption and no defect (code 0, empty text), and the
            // image is tagged as a change-log image.
            WorkOrderImageInfo woImageInfo = new WorkOrderImageInfo() { ImageType = ImageTypeList.ImageType_ChangeLog, DefectCode = 0, Defect = string.Empty, ImageCaption = logCaption, isIBG = false, IBGImage = "" };
            VideoInfo woVideoInfo = new VideoInfo() { VideoType = VideoTypeList.Video_Preview, DefectCode = 0, Defect = string.Empty, VideoCaption = logCaption, isIBG = false, IBGImage = "" };
            // If this awaited call throws, the overlay lines below are skipped and the exception
            // leaves this async void handler.
            await ((WorkOrderLogViewModel)this.BindingContext).BtnChangeLogImageCommand(woImageInfo, woVideoInfo, pageType);
            atcMain.IsVisible = true;
            atcMain.IsEnabled = true;
            spinnerMask.IsVisible = false;
            spinnerMask.IsEnabled = false;

        }
        /// <summary>
        /// Same flow as OnBtnImageClicked, but the photo page also offers the default reason
        /// (ChangeImageVideoAndDefaultReason).
        /// </summary>
        private async void OnTapImageClicked(object sender, EventArgs e)
        {
            SelectPhotoType pageType = SelectPhotoType.ChangeImageVideoAndDefaultReason;
            WorkOrderLogInfo log = ((WorkOrderLogViewModel)this.BindingContext).GetNewLogData();
            if (!log.LogStatus.Equals(StaticDataUtility.WorkOrderStatus_Doing))
            {
                log.LogStatus = StaticDataUtility.WorkOrderStatus_Doing;
            }
            string logCaption = "【本次新增状态】工单状态=" + log.LogStatus.ToString();
            if (log.WorkUserID > 0 && log.WorkUserID != App.SingletonUserInfo.UserID)
            {
                logCaption += Environment.NewLine + "【本次新增状态】最后变更人员=" + log.ChangedBy;
            }
            WorkOrderImageInfo woImageInfo = new WorkOrderImageInfo() { ImageType = ImageTypeList.ImageType_ChangeLog, DefectCode = 0, Defect = string.Empty, ImageCaption = logCaption, isIBG = false, IBGImage = "" };
            VideoInfo woVideoInfo = new VideoInfo() { VideoType = VideoTypeList.Video_Preview, DefectCode = 0, Defect = string.Empty, VideoCaption = logCaption, isIBG = false, IBGImage = "" };

            await ((WorkOrderLogViewModel)this.BindingContext).BtnChangeLogImageCommand(woImageInfo, woVideoInfo, pageType);
            atcMain.IsVisible = true;
            atcMain.IsEnabled = true;
            spinnerMask.IsVisible = false;
            spinnerMask.IsEnabled = false;
        }
        /// <summary>
        /// The page fades out over 275 ms before the modal is popped, and a new WorkListPage is
        /// then pushed onto the detail page's navigation stack.
        /// </summary>
        private async void OnChangeLogCancelClicked(object sender, EventArgs e)
        {
            await this.FadeTo(0, 275);
            this.atcMain.IsVisible = false;
            this.atcMain.IsEnabled = false;
            await Navigation.PopModalAsync();
            await App.MyMasterDetailPage.Detail.Navigation.PushAsync(new WorkListPage());
        }
        /// <summary>
        /// Acts only on input picks and chooses a branch by sender type and item type. A
        /// DefectCodeInfo from a CustomPicker matches the first branch, which does nothing. The
        /// method has no awaits, so its task completes synchronously.
        /// </summary>
        private async Task OnPickFinish(object sender, NotifyPickerFinishEventArgs e)
        {
            if (e.IsInput == true)
            {
                if ((sender is CustomPicker) && (e.SelectedItem is DefectCodeInfo) && (this.BindingContext is WorkOrderLogViewModel))
                {
                }
                else if ((sender is BorderlessEntry) && (e.SelectedItem is DefectCodeInfo) && (this.BindingContext is WorkOrderLogViewModel))
                {
                    // A defect typed or picked through the entry sets both the defect code and the
                    // log reason text from that one item.
                    WorkOrderLogViewModel viewModel = (WorkOrderLogViewModel)this.BindingContext;
                    DefectCodeInfo selectedItem = (DefectCodeInfo)e.SelectedItem;
                    viewModel.SelectedDefectCode = selectedItem.DefectCode;
                    viewModel.SelectedLogReason = selectedItem.Description;
                }
                else if ((sender is CustomPicker) && (e.SelectedItem is DepartmentInfo) && (this.BindingContext is WorkOrderLogViewModel))
                {

                    // Both search filters are cleared before the department is set, and ChangeItem
                    // records that the department is what changed.
                    DepartmentInfo departItem = e.SelectedItem as DepartmentInfo;
                    ((WorkOrderLogViewModel)this.BindingContext).IsSearchDepartmentFilter = false;
                    ((WorkOrderLogViewModel)this.BindingContext).IsSearchMaintenanceGroupFilter = false;
                    ((WorkOrderLogViewModel)this.BindingContext).SelectedDepartment = departItem;
                    ((WorkOrderLogViewModel)this.BindingContext).ChangeItem = EnumConst.ChangeItem.Department;
                }
                else if ((sender is CustomPicker) && (e.SelectedItem is MaintenanceGroupInfo) && (this.BindingContext is WorkOrderLogViewModel))
                {
                    // Sets the group and marks ChangeItem as MaintainGroup. Unlike the department
                    // branch, it leaves the search filters unchanged.
                    MaintenanceGroupInfo mapItem = e.SelectedItem as MaintenanceGroupInfo;
                    ((WorkOrderLogViewModel)this.BindingContext).SelectedMaintainGroup = mapItem;
                    ((WorkOrderLogViewModel)this.BindingContext).ChangeItem = EnumConst.ChangeItem.MaintainGroup;
                }
                else if ((sender is CustomPicker) && (e.SelectedItem is DropdownItem) && (this.BindingContext is WorkOrderLogViewModel))
                {
                    WorkOrderLogViewModel viewModel = (WorkOrderLogViewModel)this.BindingContext;
                    DropdownItem selectedItem = (DropdownItem)e.SelectedItem;
                    // A DropdownItem from a picker is taken as the new log status.
                    viewModel.SelectedLogStatus = selectedItem;
                }
            }
        }
        private async void Entry_Focused(object sender, System.EventArgs e)
        {
            // The scroll is not awaited, so the handler returns at once while the focused view
            // animates to the centre. The sender must be a View, or the cast throws.
            this.WoLogScrollView.ScrollToAsync((View)sender, ScrollToPosition.Center, true);
        }

    }
}
