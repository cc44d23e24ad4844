/*
 * Code-behind for a page that lists work orders. It builds the list's item and footer templates in
 * code, binds the page to a WorkOrderListViewModel, and turns taps on the first-level status tabs,
 * the second-level executing sub-tabs and the search bar into changes on that view model, each
 * followed by a reload. Every tab handler writes its status string into the view model first, then
 * calls ChangeBackground, which reads those same strings to colour the tabs, and only then awaits
 * the reload. Scrolling to the last row asks for the next page, and lifecycle events are passed on
 * to the view model. Cells reach page-level commands and flags through an ancestor binding to the
 * view model, and styles and converters are looked up on the page before the application.
 */
using System;
using System.Threading.Tasks;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderListPage : ContentPage
    {
        /// <summary>
        /// Milliseconds EnforceRefreshAnimation waits before it checks whether the list is still
        /// refreshing.
        /// </summary>
        private const int RefreshMillisecondsDelay = 200;

        /// <summary>
        /// The view model that every handler reads and writes. Both constructors assign it before
        /// ShowAddIconOnMyApplicationOnly runs, because that method reads its PageType.
        /// </summary>
        private WorkOrderListViewModel _viewModel;

        /// <summary>
        /// Only the string constructor sets this property; the view-model constructor leaves it
        /// null.
        /// </summary>
        public string PageType { get; set; }

        /// <summary>
        /// Builds its own view model from the page type, passing null as the second argument.
        /// Unlike the other constructor, it does not subscribe to theme changes.
        /// </summary>
        public WorkOrderListPage(string pageType)
        {
            // InitializeComponent must run first so the named XAML elements used below, such as
            // WorkOrderListView, AddIcon and the tab buttons, exist before they are touched.
            InitializeComponent();
            WorkOrderListView.ItemTemplate = CreateWorkOrderItemTemplate();
            // The footer's LoadDataTemplate method serves as the template factory. The page is
            // handed in as parentValues so the footer can find resources on this page before
            // falling back to the application's.
            WorkOrderListView.FooterTemplate = new DataTemplate(new LoadingFooter { parentValues = new object[] { this } }.LoadDataTemplate);
            PageType = pageType;
            _viewModel = new WorkOrderListViewModel(pageType, null);
            BindingContext = _viewModel;
            // Must come after the view model is assigned, since it reads _viewModel.PageType.
            ShowAddIconOnMyApplicationOnly();
        }

        public WorkOrderListPage(WorkOrderListViewModel viewModel)
        {
            InitializeComponent();
            WorkOrderListView.ItemTemplate = CreateWorkOrderItemTemplate();
            WorkOrderListView.FooterTemplate = new DataTemplate(new LoadingFooter { parentValues = new object[] { this } }.LoadDataTemplate);
            // Assigns the field and the binding context in one expression, so both refer to the
            // same supplied instance.
            BindingContext = _viewModel = viewModel;
            ShowAddIconOnMyApplicationOnly();

            // Colours assigned in ChangeBackground are fixed values read at call time, not dynamic
            // resources, so they only follow a new theme when the method runs again on each
            // "ThemeChanged" message.
            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", sender =>
            {
                ChangeBackground();
            });
        }

        /// <summary>
        /// Colours the tab buttons from the current OrderTakenStatus and ExecutingStatus, reading
        /// each colour from the application resources at call time. At the first level, "待出发"
        /// highlights Departuring, "执行中" highlights Executing, and any other value, null included,
        /// highlights TemporaryFinished. The second-level frames are coloured only in the "执行中"
        /// branch, so they keep their last colours while another first-level tab is selected.
        /// </summary>
        private void ChangeBackground()
        {
            //一级菜单
            Lane.BackgroundColor = (Color)Application.Current.Resources["OrderTakenStatusBackgroundColor"];
            if (_viewModel.OrderTakenStatus == "待出发")
            {
                Departuring.BackgroundColor = (Color)Application.Current.Resources["OrderTakenStatusColor"];
                Departuring.TextColor = (Color)Application.Current.Resources["SecondButtonTextSelectedColor"];
                Executing.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                Executing.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
                TemporaryFinished.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                TemporaryFinished.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
            }
            else if (_viewModel.OrderTakenStatus == "执行中")
            {
                Executing.BackgroundColor = (Color)Application.Current.Resources["OrderTakenStatusColor"];
                Executing.TextColor = (Color)Application.Current.Resources["SecondButtonTextSelectedColor"];
                Departuring.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                Departuring.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
                TemporaryFinished.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                TemporaryFinished.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];

                //二级菜单
                if (_viewModel.ExecutingStatus == "全部")
                {
                    // Each second-level branch gives one frame the selected background, border and
                    // text colours, and gives the other four the unselected background and text
                    // colours. Only the selected frame's border colour is assigned.
                    FrameAll.BackgroundColor = (Color)Application.Current.Resources["FrameButtonSelectedColor"];
                    FrameAll.BorderColor = (Color)Application.Current.Resources["FrameBorderSelectedColor"];
                    All.TextColor = (Color)Application.Current.Resources["FrameTextSelectedColor"];

                    FrameArriving.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Arriving.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinishing.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finishing.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinished.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finished.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameTemporaryLeft.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    TemporaryLeft.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                }
                else if (_viewModel.ExecutingStatus == "执行中-待到达")
                {
                    FrameAll.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    All.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];

                    FrameArriving.BackgroundColor = (Color)Application.Current.Resources["FrameButtonSelectedColor"];
                    FrameArriving.BorderColor = (Color)Application.Current.Resources["FrameBorderSelectedColor"];
                    Arriving.TextColor = (Color)Application.Current.Resources["FrameTextSelectedColor"];
                    FrameFinishing.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finishing.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinished.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finished.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameTemporaryLeft.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    TemporaryLeft.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                }
                else if (_viewModel.ExecutingStatus == "执行中-待完工")
                {
                    FrameAll.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    All.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];

                    FrameArriving.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Arriving.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinishing.BackgroundColor = (Color)Application.Current.Resources["FrameButtonSelectedColor"];
                    FrameFinishing.BorderColor = (Color)Application.Current.Resources["FrameBorderSelectedColor"];
                    Finishing.TextColor = (Color)Application.Current.Resources["FrameTextSelectedColor"];
                    FrameFinished.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finished.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameTemporaryLeft.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    TemporaryLeft.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                }
                else if (_viewModel.ExecutingStatus == "执行中-已完工")
                {
                    FrameAll.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    All.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];

                    FrameArriving.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Arriving.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinishing.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finishing.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinished.BackgroundColor = (Color)Application.Current.Resources["FrameButtonSelectedColor"];
                    FrameFinished.BorderColor = (Color)Application.Current.Resources["FrameBorderSelectedColor"];
                    Finished.TextColor = (Color)Application.Current.Resources["FrameTextSelectedColor"];
                    FrameTemporaryLeft.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    TemporaryLeft.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                }
                else
                {
                    // Reached by any ExecutingStatus other than the three literals above,
                    // including the "执行中-暂离" set by TemporaryLeft_Clicked, so TemporaryLeft is the
                    // one shown as selected.
                    FrameAll.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    All.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];

                    FrameArriving.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Arriving.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinishing.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finishing.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameFinished.BackgroundColor = (Color)Application.Current.Resources["FrameButtonUnselectColor"];
                    Finished.TextColor = (Color)Application.Current.Resources["FrameTextUnselectColor"];
                    FrameTemporaryLeft.BackgroundColor = (Color)Application.Current.Resources["FrameButtonSelectedColor"];
                    FrameTemporaryLeft.BorderColor = (Color)Application.Current.Resources["FrameBorderSelectedColor"];
                    TemporaryLeft.TextColor = (Color)Application.Current.Resources["FrameTextSelectedColor"];
                }
            }
            else
            {
                // Reached for the "暂结" set by TemporaryFinished_Clicked and for any other
                // unmatched first-level status.
                TemporaryFinished.BackgroundColor = (Color)Application.Current.Resources["OrderTakenStatusColor"];
                TemporaryFinished.TextColor = (Color)Application.Current.Resources["SecondButtonTextSelectedColor"];
                Departuring.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                Departuring.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
                Executing.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                Executing.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
            }
        }

        /// <summary>
        /// Both lifecycle overrides run the base handling first and then hand the event to the view
        /// model.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();

            _viewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _viewModel.OnDisappearing();
        }

        /// <summary>
        /// Waits RefreshMillisecondsDelay (200 ms). If the list is still in its refreshing state,
        /// it ends the refresh and begins it again at once, restarting the refresh indicator. If
        /// refreshing stopped within the delay, nothing happens.
        /// </summary>
        private async Task EnforceRefreshAnimation()
        {
            await Task.Delay(RefreshMillisecondsDelay);
            if (WorkOrderListView.IsRefreshing)
            {
                WorkOrderListView.EndRefresh();
                WorkOrderListView.BeginRefresh();
            }
        }

        /// <summary>
        /// Asks for the next page when the last loaded row comes into view. The test ItemIndex + 2
        /// &gt; Count holds only when ItemIndex &gt;= Count - 1. With 20 items, row 18 gives 20
        /// &gt; 20 (false) and row 19 gives 21 &gt; 20 (true). With an empty list, any index
        /// passes. The handler is async void, so the list's event returns before the load finishes.
        /// </summary>
        private async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            if (e.ItemIndex + 2 > _viewModel.WorkOrderItems.Count)
            {
                await _viewModel.OnLoadNextPageCommand();
            }
        }

        /// <summary>
        /// The add icon belongs to the My application list, the list of the Create role.
        /// </summary>
        private void ShowAddIconOnMyApplicationOnly()
        {
            // PageType is read from the view model, not from this page's property, so the check
            // still has a value under the view-model constructor, where the page property stays
            // null. Any page type other than "我的报修", null included, removes the add icon.
            if (_viewModel.PageType != "我的报修")
            {
                ToolbarItems.Remove(AddIcon);
            }
        }

        private async void AddIcon_Clicked(object sender, EventArgs e)
        {
            // Skips navigation when the Shell navigation stack holds more pages than the view
            // model's CurrentPageLevel. For example, with a level of 1, a stack of 1 navigates and
            // a stack of 2 returns. So a second tap made after the first push has grown the stack
            // does not push the page again.
            if (Shell.Current.Navigation.NavigationStack.Count > _viewModel.CurrentPageLevel)
            {
                return;
            }

            // Navigates by Shell route name to the application page.
            await Shell.Current.GoToAsync("WorkOrderApplicationPage");
        }

        /// <summary>
        /// Each first-level handler follows the same order: set the status, set the visibility of
        /// the level-3 tabs, call ChangeBackground (which reads the status just set), then reload
        /// with false. The second-level tabs also pass false; the search handlers pass true.
        /// </summary>
        private async void Departuring_Clicked(object sender, EventArgs e)
        {
            _viewModel.OrderTakenStatus = "待出发";
            _viewModel.IsLevel3TabsVisible = false;
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void Executing_Clicked(object sender, EventArgs e)
        {
            _viewModel.OrderTakenStatus = "执行中";
            // Entering "执行中" always resets the sub-tab to "全部", so a sub-tab chosen earlier is not
            // restored and the "全部" frame is shown as selected.
            _viewModel.ExecutingStatus = "全部";
            // Only this first-level tab shows the level-3 tabs; the other two hide them.
            _viewModel.IsLevel3TabsVisible = true;
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void TemporaryFinished_Clicked(object sender, EventArgs e)
        {
            // ChangeBackground never compares against this literal; it is coloured as selected
            // because it matches neither "待出发" nor "执行中".
            _viewModel.OrderTakenStatus = "暂结";
            _viewModel.IsLevel3TabsVisible = false;
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        /// <summary>
        /// The second-level handlers change only ExecutingStatus and leave OrderTakenStatus as it
        /// is. ChangeBackground only updates the sub-tab colours while OrderTakenStatus is "执行中".
        /// </summary>
        private async void All_Clicked(object sender, EventArgs e)
        {
            _viewModel.ExecutingStatus = "全部";
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void Arriving_Clicked(object sender, EventArgs e)
        {
            _viewModel.ExecutingStatus = "执行中-待到达";
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void Finishing_Clicked(object sender, EventArgs e)
        {
            _viewModel.ExecutingStatus = "执行中-待完工";
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void Finished_Clicked(object sender, EventArgs e)
        {
            _viewModel.ExecutingStatus = "执行中-已完工";
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void TemporaryLeft_Clicked(object sender, EventArgs e)
        {
            // This value is not one of the literals ChangeBackground compares, so it falls through
            // to the final else branch, which selects TemporaryLeft.
            _viewModel.ExecutingStatus = "执行中-暂离";
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            // The bar's text is copied into the filter only when the search button is pressed;
            // typing alone does not change the criteria.
            _viewModel.workOrderFilter.SearchCriteria = SearchBar.Text;

            await _viewModel.ExecuteLoadItemsCommand(true);
        }

        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // Reloads only when a criterion was applied earlier (non-null) and the bar has just
            // become empty, so clearing the box removes the filter without pressing search. Typing
            // non-empty text never reloads here. For example, after a search, deleting the last
            // character stores the empty text and reloads. A later edit that leaves the box empty
            // again finds a non-null criterion and reloads again.
            if (_viewModel.workOrderFilter.SearchCriteria != null && string.IsNullOrEmpty(SearchBar.Text))
            {
                _viewModel.workOrderFilter.SearchCriteria = SearchBar.Text;

                await _viewModel.ExecuteLoadItemsCommand(true);
            }
        }

        private sealed partial class LoadingFooter
        {
            /// <summary>
            /// The elements whose resources the footer template looks in before the application's.
            /// </summary>
            internal object[] parentValues;
        }

        /// <summary>
        /// 工单列表项模板
        /// </summary>
        /// <returns></returns>
        private DataTemplate CreateWorkOrderItemTemplate()
        {
            // The factory lambda runs once for each cell created, so every cell gets its own
            // controls, gesture and triggers, and every FindResource lookup inside is repeated per
            // cell. A cell's BindingContext is its work-order item, so plain paths such as
            // "WorkOrderNo" resolve against that item.
            return new DataTemplate(() =>
            {
                var viewCell = new ViewCell();

                // If a style key is missing, FindResource returns null, so the control keeps its
                // default look instead of throwing.
                var outerStack = new StackLayout
                {
                    Style = FindResource<Style>("StackLayoutListItemOuter")
                };

                var outerFrame = new Frame
                {
                    Style = FindResource<Style>("FrameListItemOuter")
                };

                var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                // The command lives on the page's view model and is reached through the ancestor
                // binding, while the "." parameter binding passes the tapped item itself.
                tapGesture.SetBinding(TapGestureRecognizer.CommandProperty, CreateListViewModelBinding("ItemTapped"));
                tapGesture.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                outerFrame.GestureRecognizers.Add(tapGesture);

                // Four auto-height rows hold the title, machine model, machine number and time.
                // The arrow image is laid over rows 1 to 3 at the right edge.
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
                // The title box spans all three columns and is added first, so it sits beneath the
                // level image, the number and the status badges as their background.
                Grid.SetColumnSpan(titleBox, 3);
                titleGrid.Children.Add(titleBox);

                // Hidden unless one of the two triggers below matches. For a level other than "一般"
                // or "紧急", null included, column 0 shows no image.
                var levelImage = new Image
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    IsVisible = false
                };
                Grid.SetColumn(levelImage, 0);

                // Each trigger sets both the image source and the visibility. When the bound level
                // stops matching, both values fall back to the image's own settings.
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
                workOrderNoLabel.SetBinding(Label.TextProperty, "WorkOrderNo");

                // When the page view model's IsMyWorkOrderList matches "true", the label's text
                // binding is swapped for MyWorkOrderSegNo; otherwise the label shows WorkOrderNo.
                var segNoTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = CreateListViewModelBinding("IsMyWorkOrderList"),
                    Value = "true"
                };
                segNoTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("MyWorkOrderSegNo") });
                workOrderNoLabel.Triggers.Add(segNoTrigger);
                titleGrid.Children.Add(workOrderNoLabel);

                // Sits in the title's right-hand column and holds the offline badge and the status
                // badge side by side.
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

                // 离线状态
                var offlineFrame = new Frame
                {
                    Margin = new Thickness(0, 0, 5, 0),
                    Style = FindResource<Style>("FrameListItemTitleStatus")
                };
                Grid.SetColumn(offlineFrame, 0);
                // Shown only when the item's OfflineApproved is true. Its colours come from
                // dynamic resources, so they follow a theme change without the cell being rebuilt.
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
                // One WorkOrderStatus value drives the badge background, the text and the text
                // colour through three converters. Both colour converters receive "WorkOrder" as
                // their parameter.
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty,
                    new Binding("WorkOrderStatus", converter: FindResource<IValueConverter>("statusBackgroundColorConverter"), converterParameter: "WorkOrder"));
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
                // Rows 1 to 3 overlap the detail rows; end alignment keeps the arrow at the right
                // edge beside their text.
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

                // When IsMyWorkOrderList matches "true", the caption switches from the report-time
                // text to the order-assigned-time text.
                var timeCaptionTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = CreateListViewModelBinding("IsMyWorkOrderList"),
                    Value = "true"
                };
                timeCaptionTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.OrderAssignedTimeColon });
                timeCaption.Triggers.Add(timeCaptionTrigger);
                timeGrid.Children.Add(timeCaption);

                // Fetched once per cell and shared by the default time binding and the trigger's
                // binding, so both dates are formatted the same way.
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

                // Works together with the caption trigger: for lists where IsMyWorkOrderList
                // matches, both the caption and the value switch to the dispatch time.
                var timeTrigger = new DataTrigger(typeof(Label))
                {
                    Binding = CreateListViewModelBinding("IsMyWorkOrderList"),
                    Value = "true"
                };
                timeTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = new Binding("OrderDispatchTime", converter: dateTimeConverter) });
                timeLabel.Triggers.Add(timeTrigger);
                timeGrid.Children.Add(timeLabel);
                contentGrid.Children.Add(timeGrid);

                outerFrame.Content = contentGrid;
                outerStack.Children.Add(outerFrame);
                // The cell's view is the outer stack, which holds the tappable frame with the
                // four-row grid inside.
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
            // FindAncestorBindingContext walks up from the bound element to the first ancestor
            // whose BindingContext is a WorkOrderListViewModel. Inside a cell, whose own context
            // is the item, this reaches the page's view model. The method is static because it
            // uses no page state.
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
            // Searches the page's resources first. A key that exists but holds a value of another
            // type counts as missing at that level, and the search continues.
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value) && value is T pageValue)
                return pageValue;

            // Falls back to the application's resources when an application is present. If neither
            // level has the key, the method returns default(T), which is null for styles and
            // converters, so callers end up with no style or no conversion rather than an
            // exception.
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out value) && value is T appValue)
                return appValue;

            return default(T);
        }
    }
}
