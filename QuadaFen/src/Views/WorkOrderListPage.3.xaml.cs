/*
 * Drives a work order list page: activating the page asks its view model to reload the list, and
 * tapping an order checks its status before switching the view model to detail mode and pushing a
 * main page for that order. A code-built cell template draws each order as a framed card. The card
 * has a title row (level icon, number, offline and status badges), rows for machine model, machine
 * number and time, and a right arrow. Bindings inside a cell read the order's own fields, while
 * list-level flags come through a relative binding that climbs to the nearest
 * WorkOrderListViewModel context. Styles and converters are looked up by key, first in the page's
 * resources and then in the application's.
 */
using Octane.Xamarin.Forms.VideoPlayer;
using Rg.Plugins.Popup.Pages;
using QuadaFen.Api;
using QuadaFen.Api.Server;
using QuadaFen.Api.Server.Plus.Result;
using QuadaFen.Consts;
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Utilities;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderListPage : ContentPage
    {
        public WorkOrderListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The refresh is started but not awaited, so this returns before the list reloads; if the
        /// binding context is not a WorkOrderListViewModel, the null-conditional call does nothing.
        /// </summary>
        public void OnPageActivated()
        {
            (BindingContext as WorkOrderListViewModel)?.RefreshListDataAsync();
        }

        /// <summary>
        /// 选中工单
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DataListView_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            Hud.ShowLoading();

            // Tapped items that are not WorkOrder instances end the handler here, so no check or
            // navigation happens for them.
            if (!(e.Item is WorkOrder workOrder))
                return;

            // The result object is passed by ref so IsWorkOrderDenied can fill in its message;
            // when the order is denied, that message is shown as a warning and the page stays put.
            Result result = new Result();
            if (Functions.IsWorkOrderDenied(workOrder.WorkOrderStatus, ref result))
            {
                Hud.ShowWarn(result.message);
                return;
            }

            ((WorkOrderListViewModel)BindingContext).PageType = PageType.Detail;

            // Only the order's Id is handed to the new page; the push is not awaited, so the
            // handler returns while navigation is still in progress.
            Navigation.PushAsync(new WorkOrderMainPage
            {
                WorkOrderId = workOrder.Id
            });
        }

        /// <summary>
        /// 工单列表项模板
        /// </summary>
        /// <returns></returns>
        private DataTemplate CreateWorkOrderItemTemplate()
        {
            // The factory lambda runs for each cell the list creates, so every cell gets its own
            // controls, triggers and gesture recognizer; an element can have only one parent, so
            // instances cannot be shared between cells.
            return new DataTemplate(() =>
            {
                var viewCell = new ViewCell();

                var outerStack = new StackLayout
                {
                    Style = FindResource<Style>("StackLayoutListItemOuter")
                };

                var outerFrame = new Frame
                {
                    Style = FindResource<Style>("FrameListItemOuter")
                };

                // 全部列表中置顶工单显示阴影
                var topTrigger = new MultiTrigger(typeof(Frame));
                // The shadow applies only while both conditions hold: the view model's PageType
                // matches the string value given here, and isTopConverter turns the order's status
                // into a value matching "true"; once either stops matching, HasShadow falls back
                // to what the frame style sets.
                topTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = CreateListViewModelBinding("PageType"),
                    Value = "全部"
                });
                topTrigger.Conditions.Add(new BindingCondition
                {
                    Binding = new Binding("WorkOrderStatus", converter: FindResource<IValueConverter>("isTopConverter")),
                    Value = "true"
                });
                topTrigger.Setters.Add(new Setter { Property = Frame.HasShadowProperty, Value = true });
                outerFrame.Triggers.Add(topTrigger);

                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The tap command comes from the list view model's ItemTapped, and the parameter
                // binding "." passes the whole WorkOrder of this cell, so the view model knows
                // which order was tapped.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, CreateListViewModelBinding("ItemTapped"));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                outerFrame.GestureRecognizers.Add(tapGesture);

                // The four Auto rows hold, in order, the title row, machine model, machine number
                // and time; the arrow is laid over rows 1 to 3.
                var contentGrid = new Grid
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto },
                        new RowDefinition { Height = GridLength.Auto }
                    }
                };

                // 标题行
                var titleGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star },
                        new ColumnDefinition { Width = GridLength.Auto }
                    }
                };
                Grid.SetRow(titleGrid, 0);

                var titleBox = new BoxView
                {
                    Style = FindResource<Style>("BoxViewListItemTitle")
                };
                Grid.SetColumn(titleBox, 0);
                // The title box spans all three title columns as a background strip and is added
                // first, so the icon, number and badges added later draw on top of it.
                Grid.SetColumnSpan(titleBox, 3);
                titleGrid.Children.Add(titleBox);

                // The icon starts hidden and only the two level triggers below give it a source
                // and make it visible, so any other WorkOrderLevel value keeps it hidden.
                var levelImage = new Image
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    IsVisible = false
                };
                Grid.SetColumn(levelImage, 0);

                var normalTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("WorkOrderLevel"),
                    Value = "一般"
                };
                normalTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("workorder_normal") });
                normalTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                levelImage.Triggers.Add(normalTrigger);

                var riskTrigger = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("WorkOrderLevel"),
                    Value = "紧急"
                };
                riskTrigger.Setters.Add(new Setter { Property = Image.SourceProperty, Value = ImageSource.FromFile("workorder_risk") });
                riskTrigger.Setters.Add(new Setter { Property = VisualElement.IsVisibleProperty, Value = true });
                levelImage.Triggers.Add(riskTrigger);
                titleGrid.Children.Add(levelImage);

                var workOrderNoLabel = new Label
                {
                    Margin = new Thickness(0),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Style = FindResource<Style>("LabelListItemTitle"),
                    LineBreakMode = LineBreakMode.MiddleTruncation
                };
                Grid.SetColumn(workOrderNoLabel, 1);
                // By default the label shows WorkOrderNo; the trigger below replaces it with a
                // binding to MyWorkOrderSegNo while the view model's IsMyWorkOrderList matches
                // "true", and the default returns when it stops matching.
                workOrderNoLabel.SetBinding(Label.TextProperty, "WorkOrderNo");

                var segNoTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = CreateListViewModelBinding("IsMyWorkOrderList"),
                    Value = "true"
                };
                segNoTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("MyWorkOrderSegNo") });
                workOrderNoLabel.Triggers.Add(segNoTrigger);
                titleGrid.Children.Add(workOrderNoLabel);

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
                // The badge grid sits in the Auto-width last column and is end-aligned, so the
                // number label in the Star column takes the space left between icon and badges,
                // truncating in the middle when space runs out.
                Grid.SetColumn(statusGrid, 2);

                // 离线状态
                var offlineFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    Style = FindResource<Style>("FrameListItemTitleStatus")
                };
                Grid.SetColumn(offlineFrame, 0);
                // The offline badge is shown only while the order's OfflineApproved is true; its
                // background is a dynamic resource, so it follows a runtime change of that
                // resource key.
                offlineFrame.SetBinding(VisualElement.IsVisibleProperty, "OfflineApproved");
                offlineFrame.SetDynamicResource(VisualElement.BackgroundColorProperty, "StatusOfflineBackgroundColor");

                var offlineLabel = new Label
                {
                    Text = AppResources.Offline
                };
                offlineLabel.SetDynamicResource(Label.TextColorProperty, "OfflineTextColor");
                offlineLabel.Style = FindResource<Style>("LabelListItemTitleStatus");
                offlineFrame.Content = offlineLabel;
                statusGrid.Children.Add(offlineFrame);

                // 工单状态
                var statusFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 5, 0)
                };
                Grid.SetColumn(statusFrame, 1);
                // Badge background and text colour both come from WorkOrderStatus through
                // converters given the "WorkOrder" parameter, and the text comes from
                // workOrderStatusNameConverter, so the three always follow the same status value.
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("WorkOrderStatus", converter: FindResource<IValueConverter>("statusBackgroundColorConverter"), converterParameter: "WorkOrder"));
                // The style is applied after the background binding; a locally set binding takes
                // precedence over style setters, so the style cannot override the status colour.
                statusFrame.Style = FindResource<Style>("FrameListItemTitleStatus");

                var statusLabel = new Label();
                statusLabel.SetBinding(Label.TextProperty,
                    new Binding("WorkOrderStatus", converter: FindResource<IValueConverter>("workOrderStatusNameConverter")));
                statusLabel.SetBinding(Label.TextColorProperty,
                    new Binding("WorkOrderStatus", converter: FindResource<IValueConverter>("statusTextColorConverter"), converterParameter: "WorkOrder"));
                statusLabel.Style = FindResource<Style>("LabelListItemTitleStatus");
                statusFrame.Content = statusLabel;
                statusGrid.Children.Add(statusFrame);

                titleGrid.Children.Add(statusGrid);
                contentGrid.Children.Add(titleGrid);

                var arrowImage = new Image
                {
                    Source = ImageSource.FromFile("global_rightarrow"),
                    VerticalOptions = LayoutOptions.CenterAndExpand,
                    HorizontalOptions = LayoutOptions.End,
                    Margin = new Thickness(0, 0, 10, 0)
                };
                Grid.SetRow(arrowImage, 1);
                // Spanning rows 1 to 3 with end alignment and vertical centring keeps the arrow at
                // the right edge, centred beside the three detail rows it overlays.
                Grid.SetRowSpan(arrowImage, 3);
                contentGrid.Children.Add(arrowImage);

                // 机型
                var machineModelGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Style = FindResource<Style>("GridRowListItem")
                };
                Grid.SetRow(machineModelGrid, 1);

                var machineModelCaption = new Label
                {
                    Text = AppResources.MachineModelColon,
                    Style = FindResource<Style>("LabelListItemText")
                };
                Grid.SetColumn(machineModelCaption, 0);
                machineModelGrid.Children.Add(machineModelCaption);

                var machineModelLabel = new Label();
                Grid.SetColumn(machineModelLabel, 1);
                machineModelLabel.SetBinding(Label.TextProperty, "MachineModel");
                machineModelLabel.Style = FindResource<Style>("LabelListItemText");
                machineModelGrid.Children.Add(machineModelLabel);
                contentGrid.Children.Add(machineModelGrid);

                // 机号
                var machineNoGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Style = FindResource<Style>("GridRowListItem")
                };
                Grid.SetRow(machineNoGrid, 2);

                var machineNoCaption = new Label
                {
                    Text = AppResources.MachineNoColon,
                    Style = FindResource<Style>("LabelListItemText")
                };
                Grid.SetColumn(machineNoCaption, 0);
                machineNoGrid.Children.Add(machineNoCaption);

                var machineNoLabel = new Label();
                Grid.SetColumn(machineNoLabel, 1);
                machineNoLabel.SetBinding(Label.TextProperty, "MachineNo");
                machineNoLabel.Style = FindResource<Style>("LabelListItemText");
                machineNoGrid.Children.Add(machineNoLabel);
                contentGrid.Children.Add(machineNoGrid);

                // 报修时间 / 派工时间
                var timeGrid = new Grid
                {
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = GridLength.Auto },
                        new ColumnDefinition { Width = GridLength.Star }
                    },
                    Style = FindResource<Style>("GridRowListItem")
                };
                Grid.SetRow(timeGrid, 3);

                var timeCaption = new Label
                {
                    Text = AppResources.ReportTimeColon,
                    Style = FindResource<Style>("LabelListItemText")
                };
                Grid.SetColumn(timeCaption, 0);

                // Caption and value of the time row switch together on IsMyWorkOrderList: normally
                // they show the report caption and ReportTime, while in the "my" list they show
                // the assigned-time caption and OrderDispatchTime.
                var timeCaptionTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = CreateListViewModelBinding("IsMyWorkOrderList"),
                    Value = "true"
                };
                timeCaptionTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.OrderAssignedTimeColon });
                timeCaption.Triggers.Add(timeCaptionTrigger);
                timeGrid.Children.Add(timeCaption);

                // The converter is looked up once per cell and shared by the default time binding
                // and the trigger's dispatch-time binding, so both dates are formatted the same
                // way.
                var dateTimeConverter = FindResource<IValueConverter>("dateTimeConverter");

                var timeLabel = new Label
                {
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.FillAndExpand
                };
                Grid.SetColumn(timeLabel, 1);
                Grid.SetColumnSpan(timeLabel, 2);
                timeLabel.SetBinding(Label.TextProperty, new Binding("ReportTime", converter: dateTimeConverter));
                timeLabel.Style = FindResource<Style>("LabelListItemText");

                var timeTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = CreateListViewModelBinding("IsMyWorkOrderList"),
                    Value = "true"
                };
                // A Setter whose value is a Binding applies that binding to Text while the trigger
                // is active, instead of assigning a fixed string.
                timeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("OrderDispatchTime", converter: dateTimeConverter) });
                timeLabel.Triggers.Add(timeTrigger);
                timeGrid.Children.Add(timeLabel);
                contentGrid.Children.Add(timeGrid);

                outerFrame.Content = contentGrid;
                outerStack.Children.Add(outerFrame);
                // The outer stack wraps the card frame and becomes the cell's view, so the stack's
                // style sets the spacing around each card.
                viewCell.View = outerStack;
                return viewCell;
            });
        }

        /// <summary>
        /// 绑定到列表页面的ViewModel
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private static Binding CreateListViewModelBinding(string path)
        {
            // FindAncestorBindingContext walks up from the element to the first ancestor whose
            // BindingContext is a WorkOrderListViewModel, which lets cell content whose own
            // context is a WorkOrder reach list-level properties; until the cell is attached to
            // the page, the binding has no source and the triggers using it stay inactive.
            return new Binding(path, source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(WorkOrderListViewModel)));
        }

        /// <summary>
        /// 查找资源
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="key"></param>
        /// <returns></returns>
        private T FindResource<T>(string key)
        {
            // The page's dictionary is checked first, so a key defined in both places resolves to
            // the page's entry; an entry of the wrong type does not stop the search, e.g. if the
            // page held "LabelListItemText" as a Color, the application's Style under that key
            // would be returned.
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value) && value is T pageValue)
                return pageValue;

            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is T appValue)
                return appValue;

            // For the reference types used here this is null: a null Style leaves the element with
            // default appearance, and a Binding built with a null converter passes the raw value
            // through.
            return default(T);
        }
    }
}
