/*
 * Builds the equipment list page in code: search bar, bound device counts, three status filter
 * tabs, a refreshable list, and an empty-state view.
 */
using QuadaFen.Controls;
using QuadaFen.Converter;
using QuadaFen.Resources;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentListPage : ContentPage
    {
        public EquipmentListPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list and the empty-state view bind IsVisible to HasValue and its inverse, so only
        /// one shows; each tab highlights when EquipmentStatus matches its status string.
        /// </summary>
        private void InitializeComponent()
        {
            var oppositeBoolConverter = new OppositeBoolConverter();

            var resources = new ResourceDictionary();
            resources.Add("oppositeBoolConverter", oppositeBoolConverter);
            resources.Add("boundStatusTextConverter", new BoundStatusTextConverter());
            resources.Add("boundStatusColorConverter", new BoundStatusColorConverter());
            resources.Add("machineTypeImagePathConverter", new MachineTypeImagePathConverter());
            resources.Add("StatusLabelConverter", new StatusLabelConverter());
            resources.Add("StatusBoxViewListConverter", new StatusBoxViewListConverter());
            resources.Add("isNullConverter", new IsNullConverter());
            resources.Add("IsNullConverterEq", new IsNullConverterEq());

            var labelStyle = new Style(typeof(Label))
            {
                BasedOn = (Style)Application.Current.Resources["equipmentListLabel"]
            };
            resources.Add(labelStyle);

            var tabStyle = new Style(typeof(Button));
            tabStyle.Setters.Add(new Setter { Property = Button.BorderColorProperty, Value = Color.FromHex("#F2F2F2") });
            tabStyle.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent });
            tabStyle.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("SecondButtonUnselectColor") });
            tabStyle.Setters.Add(new Setter { Property = Button.CornerRadiusProperty, Value = 7 });
            tabStyle.Setters.Add(new Setter { Property = Button.FontSizeProperty, Value = 12d });
            tabStyle.Setters.Add(new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.CenterAndExpand });
            tabStyle.Setters.Add(new Setter { Property = VisualElement.HeightRequestProperty, Value = 36d });
            resources.Add("TabStyle", tabStyle);

            Resources = resources;

            SetDynamicResource(VisualElement.BackgroundColorProperty, "PageBackgroundColor");
            Title = AppResources.EquipmentManagementList;
            Shell.SetTabBarIsVisible(this, false);

            FilterIcon = new ToolbarItem
            {
                IconImageSource = "toolbar_filter0",
                Order = ToolbarItemOrder.Primary,
                Priority = 0
            };
            FilterIcon.Clicked += FilterIcon_Clicked;
            ToolbarItems.Add(FilterIcon);

            var content = new StackLayout();

            // Search box and summary counts
            var headerGrid = new Grid
            {
                RowSpacing = 0,
                ColumnSpacing = 0,
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                }
            };

            var searchGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } }
            };
            Grid.SetRow(searchGrid, 0);

            var searchFrame = new Frame
            {
                Style = (Style)Application.Current.Resources["searchFrame"],
                Margin = new Thickness(20, 15, 20, 10)
            };

            var searchBarGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = 30 } }
            };

            searchBar = new SearchBarNoCancel
            {
                Style = (Style)Application.Current.Resources["searchEntry"],
                Placeholder = AppResources.EquipmentListSearchText
            };
            Grid.SetRow(searchBar, 0);
            searchBar.TextChanged += SearchBar_TextChanged;
            searchBar.SearchButtonPressed += SearchBar_ButtonPressed;
            searchBar.SetBinding(SearchBar.SearchCommandParameterProperty, new Binding("Text", source: searchBar));
            searchBarGrid.Children.Add(searchBar);

            searchFrame.Content = searchBarGrid;
            searchGrid.Children.Add(searchFrame);
            headerGrid.Children.Add(searchGrid);

            var summaryOuterGrid = new Grid
            {
                Margin = new Thickness(20, 10, 20, 10),
                RowDefinitions = { new RowDefinition { Height = 100 } }
            };
            Grid.SetRow(summaryOuterGrid, 1);

            var summaryGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };
            summaryGrid.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

            var totalColor = Color.FromHex("#4EA1FF");
            var onlineColor = Color.FromHex("#2CA496");
            var otherColor = Color.FromHex("#ADACB1");

            var countLabel = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = totalColor
            };
            countLabel.SetBinding(Label.TextProperty, "Count");
            summaryGrid.Children.Add(countLabel, 0, 0);

            var deviceNumberLabel = new Label
            {
                Text = AppResources.DeviceNumber,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                TextColor = totalColor
            };
            summaryGrid.Children.Add(deviceNumberLabel, 0, 1);

            var onlineCountLabel = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = onlineColor
            };
            onlineCountLabel.SetBinding(Label.TextProperty, "OnlineCount");
            summaryGrid.Children.Add(onlineCountLabel, 1, 0);

            var onlineLabel = new Label
            {
                Text = AppResources.Online,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                TextColor = onlineColor
            };
            summaryGrid.Children.Add(onlineLabel, 1, 1);

            var offlineCountLabel = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.End,
                TextColor = otherColor
            };
            offlineCountLabel.SetBinding(Label.TextProperty, "OfflineCount");
            summaryGrid.Children.Add(offlineCountLabel, 2, 0);

            var othersLabel = new Label
            {
                Text = AppResources.Others,
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Start,
                TextColor = otherColor
            };
            summaryGrid.Children.Add(othersLabel, 2, 1);

            summaryOuterGrid.Children.Add(summaryGrid);
            headerGrid.Children.Add(summaryOuterGrid);
            content.Children.Add(headerGrid);

            // Connection state filter tabs
            Lane = new Frame
            {
                Margin = new Thickness(20, 0, 20, 10),
                Padding = new Thickness(0),
                HasShadow = false,
                CornerRadius = 8.91f,
                VerticalOptions = LayoutOptions.Center
            };
            Lane.SetDynamicResource(VisualElement.BackgroundColorProperty, "OrderTakenStatusBackgroundColor");

            var tabGrid = new Grid
            {
                ColumnSpacing = 0,
                RowSpacing = 0,
                Padding = new Thickness(0),
                Margin = new Thickness(0),
                VerticalOptions = LayoutOptions.Center,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star }
                }
            };

            DataTrigger CreateSelectedTrigger(string status)
            {
                var trigger = new DataTrigger(typeof(Button))
                {
                    Binding = new Binding("EquipmentStatus"),
                    Value = status
                };
                trigger.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("OrderTakenStatusColor") });
                trigger.Setters.Add(new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("SecondButtonTextSelectedColor") });
                trigger.Setters.Add(new Setter { Property = Button.FontAttributesProperty, Value = FontAttributes.Bold });
                return trigger;
            }

            All = new Button
            {
                Margin = new Thickness(2, 2, 0, 2),
                Text = AppResources.All,
                Style = tabStyle
            };
            All.Clicked += All_Clicked;
            All.Triggers.Add(CreateSelectedTrigger("全部"));
            tabGrid.Children.Add(All, 0, 0);

            Connected = new Button
            {
                Margin = new Thickness(0, 2, 0, 2),
                Text = AppResources.Connected,
                Style = tabStyle
            };
            Connected.Clicked += Connected_Clicked;
            Connected.Triggers.Add(CreateSelectedTrigger("已连接"));
            tabGrid.Children.Add(Connected, 1, 0);

            NotConnected = new Button
            {
                Margin = new Thickness(0, 2, 2, 2),
                Text = AppResources.Disconnected,
                Style = tabStyle
            };
            NotConnected.Clicked += NotConnected_Clicked;
            NotConnected.Triggers.Add(CreateSelectedTrigger("未连接"));
            tabGrid.Children.Add(NotConnected, 2, 0);

            Lane.Content = tabGrid;
            content.Children.Add(Lane);

            // Equipment list
            EquipmentListView = new ListView
            {
                SelectionMode = ListViewSelectionMode.None,
                HasUnevenRows = true,
                IsPullToRefreshEnabled = true,
                SeparatorVisibility = SeparatorVisibility.None,
                BackgroundColor = Color.Transparent
            };
            EquipmentListView.SetBinding(ListView.RefreshCommandProperty, "ReloadItemsCommand");
            EquipmentListView.SetBinding(VisualElement.IsVisibleProperty, "HasValue");
            EquipmentListView.SetBinding(ListView.IsRefreshingProperty, "IsBusy", BindingMode.TwoWay);
            EquipmentListView.SetBinding(ListView.ItemsSourceProperty, "EquipmentListItems");
            EquipmentListView.ItemAppearing += ListView_ItemAppearing;
            EquipmentListView.SetBinding(ListView.FooterProperty, ".");

            var itemTemplateLoader = new EquipmentItemTemplateLoader { root = this };
            var itemTemplate = new DataTemplate(itemTemplateLoader.LoadDataTemplate);
            itemTemplateLoader.parentValues = new object[] { itemTemplate, EquipmentListView, content, this };
            EquipmentListView.ItemTemplate = itemTemplate;

            var footerTemplateLoader = new FooterTemplateLoader { root = this };
            var footerTemplate = new DataTemplate(footerTemplateLoader.LoadDataTemplate);
            footerTemplateLoader.parentValues = new object[] { footerTemplate, EquipmentListView, content, this };
            EquipmentListView.FooterTemplate = footerTemplate;

            content.Children.Add(EquipmentListView);

            // Empty state
            var refreshView = new RefreshView
            {
                IsEnabled = true,
                Padding = new Thickness(0, 20)
            };
            refreshView.SetBinding(RefreshView.IsRefreshingProperty, "IsBusy");
            refreshView.SetBinding(RefreshView.CommandProperty, "ReloadItemsCommand");
            refreshView.SetBinding(VisualElement.IsVisibleProperty, "HasValue", converter: oppositeBoolConverter);

            var emptyLayout = new StackLayout
            {
                Padding = new Thickness(0, 50, 0, 0)
            };

            var noDataImage = new Image
            {
                Source = "global_nodata",
                HorizontalOptions = LayoutOptions.Center
            };
            noDataImage.SetBinding(VisualElement.IsVisibleProperty, "IsBusy", converter: oppositeBoolConverter);
            emptyLayout.Children.Add(noDataImage);

            var tipsLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(10),
                FontSize = 17
            };
            tipsLabel.SetBinding(VisualElement.IsVisibleProperty, "IsBusy", converter: oppositeBoolConverter);
            tipsLabel.SetBinding(Label.TextProperty, "ListTips");
            tipsLabel.SetDynamicResource(Label.TextColorProperty, "EquipmentNoDeviceTextColor");
            emptyLayout.Children.Add(tipsLabel);

            refreshView.Content = new ScrollView { Content = emptyLayout };
            content.Children.Add(refreshView);

            Content = content;
        }
    }
}
