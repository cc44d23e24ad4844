using System;
using System.Threading.Tasks;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderListPage : ContentPage
    {
        private const int RefreshMillisecondsDelay = 200;

        private WorkOrderListViewModel _viewModel;

        public string PageType { get; set; }

        public WorkOrderListPage(string pageType)
        {
            InitializeComponent();
            PageType = pageType;
            // The second argument is left null for this entry point, and no theme subscription is
            // made.
            _viewModel = new WorkOrderListViewModel(pageType, null);
            BindingContext = _viewModel;
        }

        public WorkOrderListPage(WorkOrderListViewModel viewModel)
        {
            InitializeComponent();
            // Only this constructor subscribes to theme changes, so pages built from a page type
            // never recolour their tabs when the theme switches. The subscription is keyed to this
            // page and is never removed here.
            BindingContext = _viewModel = viewModel;

            MessagingCenter.Subscribe<ThemeService>(this, "ThemeChanged", sender =>
            {
                ChangeBackground();
            });
        }

        /// <summary>
        /// Recolours both tab rows from the current application resources, so the colours follow
        /// the active theme. Every key read here must exist in Application.Current.Resources; a
        /// missing key throws, and the cast to Color fails if the resource is of another type. The
        /// status strings compared below must match exactly the ones the click handlers assign.
        /// </summary>
        private void ChangeBackground()
        {
            //一级菜单
            Lane.BackgroundColor = (Color)Application.Current.Resources["OrderTakenStatusBackgroundColor"];
            // Any status other than the first two, including null, is coloured as the
            // provisionally closed tab.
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
                TemporaryFinished.BackgroundColor = (Color)Application.Current.Resources["OrderTakenStatusColor"];
                TemporaryFinished.TextColor = (Color)Application.Current.Resources["SecondButtonTextSelectedColor"];
                Departuring.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                Departuring.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
                Executing.BackgroundColor = (Color)Application.Current.Resources["ButtonBackgroundColor"];
                Executing.TextColor = (Color)Application.Current.Resources["SecondButtonUnselectColor"];
            }
        }

        /// <summary>
        /// The view model's appearing and disappearing hooks run after the base page handlers.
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
        /// If the list is still refreshing after the short delay, the refresh is ended and started
        /// again so the pull-to-refresh spinner redraws. Nothing here calls this method.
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

        private async void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Fires once the item shown is the last or second to last in the list. With 20 loaded
            // items, index 18 gives 20 > 20, which is false, and index 19 gives 21 > 20, which
            // loads the next page. Scrolling back over those rows can call this again, so the view
            // model has to ignore a load that is already running.
            if (e.ItemIndex + 2 > _viewModel.WorkOrderItems.Count)
            {
                await _viewModel.OnLoadNextPageCommand();
            }
        }

        private async void AddIcon_Clicked(object sender, EventArgs e)
        {
            // Navigation is blocked when the shell stack is deeper than this page's level, so a
            // double tap or a tap during a pending push cannot open a second request page on top
            // of the first.
            if (Shell.Current.Navigation.NavigationStack.Count > _viewModel.CurrentPageLevel)
            {
                return;
            }

            await Shell.Current.GoToAsync("WorkOrderApplicationPage");
        }

        private async void Departuring_Clicked(object sender, EventArgs e)
        {
            // In each tab handler, the status is set before ChangeBackground, because the colours
            // are read from the view model. The reload runs last, so the highlight changes before
            // the data arrives.
            _viewModel.OrderTakenStatus = "待出发";
            // The second row is hidden for this tab, but ExecutingStatus is left as it is. Whether
            // that value affects the reload depends on the view model.
            _viewModel.IsLevel3TabsVisible = false;
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void Executing_Clicked(object sender, EventArgs e)
        {
            _viewModel.OrderTakenStatus = "执行中";
            // Switching to in-progress always resets the second row filter to all, so an older
            // sub-filter is not carried over.
            _viewModel.ExecutingStatus = "全部";
            _viewModel.IsLevel3TabsVisible = true;
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void TemporaryFinished_Clicked(object sender, EventArgs e)
        {
            _viewModel.OrderTakenStatus = "暂结";
            _viewModel.IsLevel3TabsVisible = false;
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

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
            _viewModel.ExecutingStatus = "执行中-暂离";
            ChangeBackground();
            await _viewModel.ExecuteLoadItemsCommand(false);
        }

        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            // The bar text is copied into the filter before the reload so the query uses it. It
            // can be null or empty, in which case the filter takes that value unchanged.
            _viewModel.workOrderFilter.SearchCriteria = SearchBar.Text;

            // Search reloads with true, while the tab handlers pass false. The flag is passed
            // through without change.
            await _viewModel.ExecuteLoadItemsCommand(true);
        }

        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // A reload happens only when a search was already set and the box has just been
            // emptied. A cleared search then lists everything again without a button press, while
            // typing alone never reloads. Because the criteria becomes empty rather than null, a
            // later clear does not reload again until a new search is made.
            if (_viewModel.workOrderFilter.SearchCriteria != null && string.IsNullOrEmpty(SearchBar.Text))
            {
                _viewModel.workOrderFilter.SearchCriteria = SearchBar.Text;

                await _viewModel.ExecuteLoadItemsCommand(true);
            }
        }
    }
}
