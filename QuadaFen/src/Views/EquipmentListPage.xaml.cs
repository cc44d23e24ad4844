/*
 * Shows a paged, filterable list of equipment whose rows are built in code rather than XAML. The
 * constructor builds one filter view model and one list view model that share it. The search bar,
 * the filter page and the three status buttons all write into that shared state and then ask the
 * list view model to reload. Scrolling near the end asks it for the next page. Each row cell binds
 * its tap commands to the page's list view model and passes the row item as the parameter, and a
 * footer shows either a loading spinner or a "no more data" label.
 */
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.ViewModels;
using System;

using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentListPage : ContentPage
    {
        /// <summary>
        /// Time of the last filter-icon tap that was let through, used to ignore repeated taps; it
        /// stays null until the first accepted tap.
        /// </summary>
        private DateTime? lastTapTime;
        /// <summary>
        /// The one filter instance for this page. It is handed to the list view model here and to
        /// EquipmentFilterPage later, so edits made on the filter page are what the next reload
        /// sees.
        /// </summary>
        EquipmentFilterViewModel filterViewModel;
        /// <summary>
        /// The page's list view model and its BindingContext. Every reload, paging and status
        /// switch goes through this instance, and row cells find it as the ancestor binding context
        /// of type EquipmentListViewModel.
        /// </summary>
        EquipmentListViewModel viewModelAll;
        /// <summary>
        /// The currently chosen status tab, set by the three status click handlers and read only by
        /// ChangeBackground to decide which button is highlighted.
        /// </summary>
        public string EquipmentStatus;
        /// <summary>
        /// Builds the page, installs the code-built row and footer templates, and wires the shared
        /// filter into a list view model that starts on the "All" page type, matching what
        /// All_Clicked sets.
        /// </summary>
        public EquipmentListPage()
        {
            Util.Logger.o.Info("EquipmentListPage");
            InitializeComponent();
            // EquipmentListView is created by InitializeComponent, so templates can only be
            // assigned after that call; each row gets a fresh cell from CreateEquipmentItemCell.
            EquipmentListView.ItemTemplate = new DataTemplate(CreateEquipmentItemCell);
            EquipmentListView.FooterTemplate = CreateLoadMoreFooterTemplate();

            filterViewModel = new EquipmentFilterViewModel();
            // The same filterViewModel is passed in, so later changes to SearchCriteria or filter
            // fields reach this view model without being passed again.
            viewModelAll = new EquipmentListViewModel("All", filterViewModel);
            // Setting the context after both view models exist means bindings in the XAML and in
            // the templates resolve against the fully built list view model.
            BindingContext = viewModelAll;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Forwards the appearing event so the list view model can start its own work each time
            // the page is shown.
            viewModelAll.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        /// <summary>
        /// Requests the next page when the appearing row is close to the end of the loaded items.
        /// </summary>
        private void ListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // The test fires when index plus 2 exceeds the count. With 20 items loaded, index 19
            // gives 21 > 20 and loads more, while index 18 gives 20 > 20 and does not, so in
            // practice the last row triggers it.
            if (e.ItemIndex + 2 > viewModelAll.EquipmentListItems.Count)
            {
                viewModelAll.LoadNextPageCommand.Execute(null);
            }
        }

        /// <summary>
        /// Handles text edits only to detect a cleared search; typing itself does not reload, and a
        /// search runs on the search button instead.
        /// </summary>
        private async void SearchBar_TextChanged(object sender, EventArgs e)
        {
            // A reload happens only when a search had been applied (criteria not null) and the box
            // is now empty, so clearing an unused box does nothing.
            if (filterViewModel.SearchCriteria != null && string.IsNullOrEmpty(searchBar.Text))
            { //Cancel
                // Copies the empty or null box text into the criteria so the reload runs without a
                // search term and the check above stops matching until a new search is applied.
                filterViewModel.SearchCriteria = searchBar.Text;
                await viewModelAll.ExecuteLoadItemsCommand(true);
            }
        }

        /// <summary>
        /// Applies the current search box text as the criteria and reloads, passing true as the
        /// search and filter paths do, unlike the status buttons which pass false.
        /// </summary>
        private async void SearchBar_ButtonPressed(object sender, EventArgs e)
        {
            filterViewModel.SearchCriteria = searchBar.Text;
            await viewModelAll.ExecuteLoadItemsCommand(true);
        }

        /// <summary>
        /// Opens the filter page, then updates the filter icon and reloads if the dialog reports
        /// true.
        /// </summary>
        async void FilterIcon_Clicked(System.Object sender, System.EventArgs e)
        {
            // Debounce: a tap within 500 ms of the last accepted tap is dropped. Example: accepted
            // at t=0, a tap at 300 ms returns because 0+500 > 300, and a tap at 600 ms is accepted
            // and becomes the new reference time.
            if (lastTapTime != null)
            {
                if ((lastTapTime.Value.AddMilliseconds(500) > DateTime.Now))
                    return;
            }
            // The time is recorded before awaiting the dialog, so taps that arrive while the
            // filter page is opening are also ignored for the next 500 ms.
            lastTapTime = DateTime.Now;

            // The filter page edits filterViewModel directly; a false result skips the icon update
            // and the reload.
            if (await EquipmentFilterPage.DisplayAsync(filterViewModel))
            {
                // Logs the chosen filter values before they are applied.
                Util.Logger.o.Info("EquipmentListPageFilter" + filterViewModel.UserName + "id:" + filterViewModel.MachineModelId + "type:" + filterViewModel.MachineType + "totalhourmax:" + filterViewModel.TotalHoursMax.ToString()
+ "total hour min:" + filterViewModel.TotalHoursMin.ToString() + "eqstatus:" + filterViewModel.EquipmentStatus + "location:" + filterViewModel.LocationName);
                // The filter counts as cleared only when every field is empty or zero and the
                // bound status is "All"; any single set field switches the icon to the active
                // image.
                if (
                    string.IsNullOrEmpty(filterViewModel.UserName) &&
                    string.IsNullOrEmpty(filterViewModel.MachineModelId) &&
                    string.IsNullOrEmpty(filterViewModel.MachineType) &&
                    filterViewModel.TotalHoursMax == 0 &&
                    filterViewModel.TotalHoursMin == 0 &&
                    filterViewModel.EquipmentBoundStatus == "All" &&
                    string.IsNullOrEmpty(filterViewModel.LocationName))
                {
                    FilterIcon.IconImageSource = "toolbar_filter0";
                }
                else
                {
                    FilterIcon.IconImageSource = "toolbar_filter1";
                }

                // Re-reads the search box so a reload after filtering keeps the search term in
                // force as well as the new filter.
                filterViewModel.SearchCriteria = searchBar.Text;
                await viewModelAll.ExecuteLoadItemsCommand(true);
            }
        }

        /// <summary>
        /// Repaints the three status buttons so the one matching EquipmentStatus uses the selected
        /// background and text colors and the other two use the unselected ones. The container
        /// named Lane always gets its background set as well.
        /// </summary>
        private void ChangeBackground()
        {
            // Colors come from the application resource dictionary and are cast to Color, so these
            // keys must exist there and hold Color values.
            Lane.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusBackgroundColor"]);

            // The first two branches match the values set by All_Clicked and Connected_Clicked;
            // any other value, including null, falls to the last branch and highlights
            // NotConnected.
            if (EquipmentStatus == "全部")
            {
                All.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusColor"]);
                All.TextColor = ((Color)Application.Current.Resources["SecondButtonTextSelectedColor"]);

                Connected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                Connected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);

                NotConnected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                NotConnected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);
            }
            else if (EquipmentStatus == "已连接")
            {
                Connected.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusColor"]);
                Connected.TextColor = ((Color)Application.Current.Resources["SecondButtonTextSelectedColor"]);


                All.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                All.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);

                NotConnected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                NotConnected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);
            }
            else
            {
                NotConnected.BackgroundColor = ((Color)Application.Current.Resources["OrderTakenStatusColor"]);
                NotConnected.TextColor = ((Color)Application.Current.Resources["SecondButtonTextSelectedColor"]);


                All.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                All.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);

                Connected.BackgroundColor = ((Color)Application.Current.Resources["ButtonBackgroundColor"]);
                Connected.TextColor = ((Color)Application.Current.Resources["SecondButtonUnselectColor"]);
            }
        }

        /// <summary>
        /// Each status handler follows the same order: store the status, repaint the buttons, set
        /// the page type on the list view model, then reload. The page type must be set before the
        /// reload so the load uses the new type.
        /// </summary>
        private async void All_Clicked(object sender, EventArgs e)
        {
            EquipmentStatus = "全部";
            ChangeBackground();
            
            // "All" here is the same value the constructor gave the list view model, so returning
            // to this tab restores the starting page type.
            viewModelAll.PageType = "All";
            // Passes false where the search and filter paths pass true.
            await viewModelAll.ExecuteLoadItemsCommand(false);
        }

        private async void Connected_Clicked(object sender, EventArgs e)
        {
            EquipmentStatus = "已连接";
            ChangeBackground();
            
            // "Y" is the page type used for the connected tab.
            viewModelAll.PageType = "Y";
            await viewModelAll.ExecuteLoadItemsCommand(false);
        }

        private async void NotConnected_Clicked(object sender, EventArgs e)
        {
            EquipmentStatus = "未连接";
            ChangeBackground();
            
            // "N" is the page type used for the not-connected tab.
            viewModelAll.PageType = "N";
            await viewModelAll.ExecuteLoadItemsCommand(false);
        }

        /// <summary>
        /// Looks up a resource in the page's own dictionary first and falls back to the application
        /// dictionary, so a page-level key with the same name takes precedence.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            return Application.Current.Resources[key];
        }

        /// <summary>
        /// Builds one list row as a ViewCell with a headline grid that is always shown and a detail
        /// grid bound to IsUnfold. Tap gestures bind their commands to the list view model and pass
        /// the row item as the parameter.
        /// </summary>
        private ViewCell CreateEquipmentItemCell()
        {
            // Commands live on the list view model, not on the row item, so their bindings look up
            // the ancestor whose BindingContext is an EquipmentListViewModel instead of using the
            // row's own context.
            var viewModelSource = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(EquipmentListViewModel));

            // Headline: model / serial number, new marker and binding status
            var headlineTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Tapping anywhere on the headline runs HeadlineTapped on the list view model.
            headlineTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("HeadlineTapped", source: viewModelSource));
            // The "." path passes the row's own item, so the command knows which piece of
            // equipment was tapped.
            headlineTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var headlineBox = new BoxView();
            Grid.SetColumn(headlineBox, 0);
            // The box spans all four headline columns and sits first in the child list, so it
            // draws behind the other headline elements as a background band.
            Grid.SetColumnSpan(headlineBox, 4);
            // A dynamic resource is used so the color follows later changes to the resource.
            headlineBox.SetDynamicResource(VisualElement.BackgroundColorProperty, "EquipmentBoxViewColor");

            var modelLabel = new Label
            {
                Padding = new Thickness(10, 10, 0, 10),
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            };
            // The format appends " /" so the model and the serial number read as "model / serial"
            // when shown side by side.
            modelLabel.SetBinding(Label.TextProperty, new Binding("EquipmentModel", stringFormat: "{0} /"));

            var serialLabel = new Label
            {
                Padding = new Thickness(0, 10, 0, 10),
                FontAttributes = FontAttributes.Bold,
                FontSize = 17
            };
            serialLabel.SetBinding(Label.TextProperty, new Binding("SerialNumber"));

            var titleLayout = new StackLayout { Orientation = StackOrientation.Horizontal };
            Grid.SetColumn(titleLayout, 0);
            titleLayout.Children.Add(modelLabel);
            titleLayout.Children.Add(serialLabel);

            var newImage = new Image
            {
                Source = "equipment_new",
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(newImage, 1);
            // The "new" marker is shown only while the row's IsNewbound is true.
            newImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsNewbound"));

            var statusFrame = new Frame { Margin = new Thickness(0, 0, 5, 0) };
            Grid.SetColumn(statusFrame, 2);
            // The same converter serves both the frame background and the label text color; the
            // converter parameter, "0" here and "1" below, tells it which of the two colors to
            // produce.
            statusFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("BoundStatus", converter: (IValueConverter)FindStaticResource("boundStatusColorConverter"), converterParameter: "0"));
            statusFrame.Style = (Style)FindStaticResource("FrameListItemTitleStatus");

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, new Binding("BoundStatus", converter: (IValueConverter)FindStaticResource("boundStatusTextConverter")));
            statusLabel.SetBinding(Label.TextColorProperty, new Binding("BoundStatus", converter: (IValueConverter)FindStaticResource("boundStatusColorConverter"), converterParameter: "1"));
            statusLabel.Style = (Style)FindStaticResource("LabelListItemTitleStatus");
            statusFrame.Content = statusLabel;

            // The headline arrow is created hidden, and nothing in this method makes it visible.
            var headlineArrow = new Image
            {
                Source = "global_rightarrow",
                HorizontalOptions = LayoutOptions.End,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0),
                IsVisible = false
            };
            Grid.SetColumn(headlineArrow, 3);

            // Columns are Auto, Star, Star, Auto: the title takes its natural width, the new
            // marker and status frame share what is left equally, and the arrow takes its natural
            // width.
            var headlineGrid = new Grid
            {
                StyleId = "HeadlineGrid",
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            // The StyleId and the name registered at the end of the method both identify this grid
            // as "HeadlineGrid".
            Grid.SetRow(headlineGrid, 0);
            headlineGrid.GestureRecognizers.Add(headlineTap);
            headlineGrid.Children.Add(headlineBox);
            headlineGrid.Children.Add(titleLayout);
            headlineGrid.Children.Add(newImage);
            headlineGrid.Children.Add(statusFrame);
            headlineGrid.Children.Add(headlineArrow);

            // Details: machine type, customer, status, hours, location and update time
            var itemTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            // Taps on the detail area run ItemTapped, a separate command from the headline's,
            // again with the row item as parameter.
            itemTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemTapped", source: viewModelSource));
            itemTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var typeImage = new Image
            {
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(10, 0, 0, 0),
                Scale = 0.8
            };
            Grid.SetRow(typeImage, 0);
            Grid.SetColumn(typeImage, 0);
            // The machine type image spans all four detail rows in the first column, beside the
            // captions and values.
            Grid.SetRowSpan(typeImage, 4);
            typeImage.SetBinding(Image.SourceProperty, new Binding("EquipmentType", converter: (IValueConverter)FindStaticResource("machineTypeImagePathConverter")));

            var customerCaption = new Label { FontSize = 12, Text = AppResources.CustomerColon };
            Grid.SetRow(customerCaption, 0);
            Grid.SetColumn(customerCaption, 1);

            var customerLabel = new Label { FontSize = 12 };
            Grid.SetRow(customerLabel, 0);
            Grid.SetColumn(customerLabel, 2);
            // Customer, total hours and location go through isNullConverter, while the update time
            // below uses a separate converter, IsNullConverterEq.
            customerLabel.SetBinding(Label.TextProperty, new Binding("Customer", converter: (IValueConverter)FindStaticResource("isNullConverter")));

            // The status box and the status label share one cell of statusGrid, so the label text
            // is drawn on top of the colored box; both are 60 by 20.
            var statusBox = new BoxView
            {
                HeightRequest = 20,
                WidthRequest = 60,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            Grid.SetColumn(statusBox, 0);
            Grid.SetRow(statusBox, 0);
            statusBox.SetBinding(BoxView.ColorProperty, new Binding("Status", converter: (IValueConverter)FindStaticResource("StatusBoxViewListConverter")));

            var equipmentStatusLabel = new Label
            {
                FontSize = 12,
                Margin = new Thickness(0, 2, 0, 0),
                Padding = new Thickness(0),
                HeightRequest = 20,
                WidthRequest = 60,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(equipmentStatusLabel, 0);
            Grid.SetRow(equipmentStatusLabel, 0);
            equipmentStatusLabel.SetBinding(Label.TextProperty, new Binding("Status"));
            equipmentStatusLabel.SetBinding(Label.TextColorProperty, new Binding("Status", converter: (IValueConverter)FindStaticResource("StatusLabelConverter")));

            var statusGrid = new Grid();
            // The status badge sits in the last detail row under the type image, in the same
            // column.
            Grid.SetRow(statusGrid, 3);
            Grid.SetColumn(statusGrid, 0);
            statusGrid.Children.Add(statusBox);
            statusGrid.Children.Add(equipmentStatusLabel);

            var hoursCaption = new Label { FontSize = 12, Text = AppResources.TotalHoursColon };
            Grid.SetRow(hoursCaption, 1);
            Grid.SetColumn(hoursCaption, 1);

            var hoursLabel = new Label { FontSize = 12 };
            Grid.SetRow(hoursLabel, 1);
            Grid.SetColumn(hoursLabel, 2);
            hoursLabel.SetBinding(Label.TextProperty, new Binding("TotalHours", converter: (IValueConverter)FindStaticResource("isNullConverter")));

            var locationCaption = new Label
            {
                FontSize = 12,
                Margin = new Thickness(0, -5, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 42,
                Text = AppResources.LocationColon
            };
            Grid.SetRow(locationCaption, 2);
            Grid.SetColumn(locationCaption, 1);

            var locationLabel = new Label
            {
                FontSize = 12,
                Margin = new Thickness(0, -5, 0, 0),
                VerticalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.StartAndExpand,
                HeightRequest = 42
            };
            Grid.SetRow(locationLabel, 2);
            Grid.SetColumn(locationLabel, 2);
            locationLabel.SetBinding(Label.TextProperty, new Binding("Location", converter: (IValueConverter)FindStaticResource("isNullConverter")));
            locationLabel.LineBreakMode = LineBreakMode.WordWrap;

            var updateTimeCaption = new Label { FontSize = 12, Text = AppResources.UpdateTimeColon };
            Grid.SetRow(updateTimeCaption, 3);
            Grid.SetColumn(updateTimeCaption, 1);

            var updateTimeLabel = new Label { FontSize = 12 };
            Grid.SetRow(updateTimeLabel, 3);
            Grid.SetColumn(updateTimeLabel, 2);
            updateTimeLabel.SetBinding(Label.TextProperty, new Binding("LocationTime", converter: (IValueConverter)FindStaticResource("IsNullConverterEq")));
            // The update time is cut off at the end rather than wrapped, unlike the location.
            updateTimeLabel.LineBreakMode = LineBreakMode.TailTruncation;

            var itemArrow = new Image
            {
                Source = "global_rightarrow",
                VerticalOptions = LayoutOptions.CenterAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand
            };
            Grid.SetRow(itemArrow, 0);
            Grid.SetColumn(itemArrow, 3);
            Grid.SetRowSpan(itemArrow, 4);

            // Four rows and four columns: image, captions, values, arrow. Star columns split the
            // width left after the Auto columns in a 0.9 to 1.5 ratio, so 240 units left gives 90
            // to the image column and 150 to the value column.
            var infoGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(0.9, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) },
                    new ColumnDefinition { Width = GridLength.Auto }
                }
            };
            Grid.SetRow(infoGrid, 0);
            // The tap recognizer is on the whole info grid, so a tap on any caption, value or the
            // arrow opens the item.
            infoGrid.GestureRecognizers.Add(itemTap);
            infoGrid.Children.Add(typeImage);
            infoGrid.Children.Add(customerCaption);
            infoGrid.Children.Add(customerLabel);
            infoGrid.Children.Add(statusGrid);
            infoGrid.Children.Add(hoursCaption);
            infoGrid.Children.Add(hoursLabel);
            infoGrid.Children.Add(locationCaption);
            infoGrid.Children.Add(locationLabel);
            infoGrid.Children.Add(updateTimeCaption);
            infoGrid.Children.Add(updateTimeLabel);
            infoGrid.Children.Add(itemArrow);

            // Shortcuts: photo book and service manual
            var eBookTap = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            eBookTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemEBookTapped", source: viewModelSource));
            eBookTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var eBookBox = new BoxView
            {
                CornerRadius = new CornerRadius(4),
                HeightRequest = 30
            };
            Grid.SetColumn(eBookBox, 0);
            // As in the headline, a box spanning both columns is added first and serves as the
            // rounded background of the image and label.
            Grid.SetColumnSpan(eBookBox, 2);
            eBookBox.SetDynamicResource(VisualElement.BackgroundColorProperty, "EquipmentJumpBackgroundColor");

            var eBookImage = new Image
            {
                Source = "equipment_ebook",
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(eBookImage, 0);

            var eBookLabel = new Label
            {
                Text = AppResources.DigitalPhoto,
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 8, 0)
            };
            Grid.SetColumn(eBookLabel, 1);
            eBookLabel.SetDynamicResource(Label.TextColorProperty, "EquipmentJumpTextColor");

            var eBookGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                ColumnSpacing = 0
            };
            Grid.SetColumn(eBookGrid, 0);
            eBookGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasEBookViewRole"));
            eBookGrid.GestureRecognizers.Add(eBookTap);
            eBookGrid.Children.Add(eBookBox);
            eBookGrid.Children.Add(eBookImage);
            eBookGrid.Children.Add(eBookLabel);

            // The service manual shortcut mirrors the photo book one but uses its own command and
            // is shown only when HasServiceManualViewRole is true.
            var manualTap = new TapGestureRecognizer();
            manualTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("ItemServiceManualTapped", source: viewModelSource));
            manualTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));

            var manualBox = new BoxView
            {
                CornerRadius = new CornerRadius(4),
                HeightRequest = 30
            };
            Grid.SetColumn(manualBox, 0);
            Grid.SetColumnSpan(manualBox, 2);
            manualBox.SetDynamicResource(VisualElement.BackgroundColorProperty, "EquipmentJumpBackgroundColor");

            var manualImage = new Image
            {
                Source = "equipment_servicemanual",
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetColumn(manualImage, 0);

            var manualLabel = new Label
            {
                Text = AppResources.ServiceManual,
                FontSize = 14,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 0, 8, 0)
            };
            Grid.SetColumn(manualLabel, 1);
            manualLabel.SetDynamicResource(Label.TextColorProperty, "EquipmentJumpTextColor");

            var manualGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                ColumnSpacing = 0
            };
            Grid.SetColumn(manualGrid, 1);
            manualGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("HasServiceManualViewRole"));
            manualGrid.GestureRecognizers.Add(manualTap);
            manualGrid.Children.Add(manualBox);
            manualGrid.Children.Add(manualImage);
            manualGrid.Children.Add(manualLabel);

            // Holds the two shortcuts side by side, aligned to the end of the row with 10 units
            // between them; if only one is visible, it stays at the end.
            var shortcutGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 10,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Padding = new Thickness(0, 5, 0, 0)
            };
            Grid.SetRow(shortcutGrid, 2);
            shortcutGrid.Children.Add(eBookGrid);
            shortcutGrid.Children.Add(manualGrid);

            var detailGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0,
                Padding = new Thickness(0, 0, 10, 10)
            };
            Grid.SetRow(detailGrid, 1);
            // The whole detail section, info and shortcuts together, is shown only while the row's
            // IsUnfold is true, so a collapsed row shows just the headline.
            detailGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsUnfold"));
            detailGrid.Children.Add(infoGrid);
            detailGrid.Children.Add(shortcutGrid);

            var contentGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            // Headline and detail go into the outer content grid without explicit row assignments
            // here; their rows were set with Grid.SetRow when each was built.
            contentGrid.Children.Add(headlineGrid);
            contentGrid.Children.Add(detailGrid);

            // Padding is set to 0 after the style, so it overrides any padding the style gives the
            // frame.
            var outerFrame = new Frame
            {
                Style = (Style)FindStaticResource("FrameListItemOuter"),
                Padding = new Thickness(0),
                Content = contentGrid
            };

            var outerLayout = new StackLayout
            {
                Style = (Style)FindStaticResource("StackLayoutListItemOuter")
            };
            outerLayout.Children.Add(outerFrame);

            var cell = new ViewCell { View = outerLayout };
            // Each cell gets its own name scope so the headline grid can be found by name inside
            // this cell without clashing with the same name in other cells.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            nameScope.RegisterName("HeadlineGrid", headlineGrid);
            return cell;
        }

        /// <summary>
        /// Static because it uses no page state; its bindings rely only on the footer's binding
        /// context.
        /// </summary>
        private static DataTemplate CreateLoadMoreFooterTemplate()
        {
            return new DataTemplate(() =>
            {
                var loadingIndicator = new ActivityIndicator
                {
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center
                };
                // The spinner is both shown and animated only while IsLoadingNextPage is true, so
                // it stops running when hidden.
                loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(EquipmentListViewModel.IsLoadingNextPage));
                loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(EquipmentListViewModel.IsLoadingNextPage));

                var noMoreDataLabel = new Label
                {
                    Text = AppResources.NoMoreData,
                    Padding = new Thickness(10),
                    HorizontalOptions = LayoutOptions.Center
                };
                // The paths use the names of EquipmentListViewModel properties, so the footer's
                // binding context must expose IsLoadingNextPage and IsFullyLoaded for the spinner
                // and label to respond.
                noMoreDataLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(EquipmentListViewModel.IsFullyLoaded));

                var footerLayout = new StackLayout();
                footerLayout.Children.Add(loadingIndicator);
                footerLayout.Children.Add(noMoreDataLabel);
                return footerLayout;
            });
        }
    }
}
