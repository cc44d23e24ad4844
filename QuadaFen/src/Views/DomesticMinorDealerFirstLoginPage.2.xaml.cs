/*
 * Builds the first-login page's whole view tree in code. It has a grid of required region pickers
 * (province, city, district), a contact grid with email, mobile and verification-code fields, two
 * action buttons and a tappable help label. Most controls bind by path to the page's binding
 * context; the country label instead looks up an ancestor FirstLoginViewModel. Static helpers
 * place each control in a grid cell.
 */
using System;
using QuadaFen.ViewModels;
using QuadaFen.Resources;
using System.Collections.ObjectModel;
using Xamarin.Forms;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;
using QuadaFen.Models;
using QuadaFen.Controls;
using Xamarin.Forms.Shapes;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DomesticMinorDealerFirstLoginPage : ContentPage
	{
        private ObservableCollection<Province> provinceList;

        public DomesticMinorDealerFirstLoginPage()
        {
            InitializeComponent ();
        }

        /// <summary>
        /// In both grids, even rows hold fields and odd rows hold underlines; column 0 holds
        /// labels, column 1 inputs and column 2 icons.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetTabBarIsVisible(this, false);
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
            Title = AppResources.FirstLogin;

            var rootLayout = new StackLayout { Spacing = 20 };

            CountryInfoGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(2, GridUnitType.Star) },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Padding = new Thickness(0, 6),
                RowSpacing = 6,
                ColumnSpacing = 0
            };
            CountryInfoGrid.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");

            CountryInfoGrid.Children.Add(CreateRequiredLabel(new Span(), AppResources.FirstLoginCountry, 0));

            var countryLabel = new Label { FontSize = 17, VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(countryLabel, 0);
            Grid.SetColumn(countryLabel, 1);
            countryLabel.SetBinding(Label.TextProperty, new Binding("SelectedNation.NationName",
                source: new RelativeBindingSource(RelativeBindingSourceMode.FindAncestorBindingContext, typeof(FirstLoginViewModel))));
            countryLabel.SetDynamicResource(Label.TextColorProperty, "FirstLoginFieldColor");
            CountryInfoGrid.Children.Add(countryLabel);

            CountryInfoGrid.Children.Add(CreateUnderLine(CountryInfoGrid, 1));

            CountryInfoGrid.Children.Add(CreateRequiredLabel(new Span(), AppResources.Province, 2));
            ProvincePicker = new PickerColor();
            ConfigurePicker(ProvincePicker, 2, "ProvinceList", "ProvinceName", "SelectedProvince", ProvincePicker_SelectedIndexChanged);
            CountryInfoGrid.Children.Add(ProvincePicker);
            CountryInfoGrid.Children.Add(CreateIcon("global_rightarrow", 2, new Thickness(0)));

            CountryInfoGrid.Children.Add(CreateUnderLine(CountryInfoGrid, 3));

            CountryInfoGrid.Children.Add(CreateRequiredLabel(new Span(), AppResources.City, 4));
            CityPicker = new PickerColor();
            ConfigurePicker(CityPicker, 4, "CityList", "CityName", "SelectedCity", CityPicker_SelectedIndexChanged);
            CityPicker.IsEnabled = false;
            CountryInfoGrid.Children.Add(CityPicker);
            CountryInfoGrid.Children.Add(CreateIcon("global_rightarrow", 4, new Thickness(0)));

            CountryInfoGrid.Children.Add(CreateUnderLine(CountryInfoGrid, 5));

            CountyNotice = new Span();
            CountryInfoGrid.Children.Add(CreateRequiredLabel(CountyNotice, AppResources.District, 6));
            CountyPicker = new PickerColor();
            ConfigurePicker(CountyPicker, 6, "CountyList", "CountyName", "SelectedCounty", CountyPicker_SelectedIndexChanged);
            CountyPicker.IsEnabled = false;
            CountryInfoGrid.Children.Add(CountyPicker);
            CountryInfoGrid.Children.Add(CreateIcon("global_rightarrow", 6, new Thickness(0)));

            rootLayout.Children.Add(CountryInfoGrid);

            ContactInfoGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                },
                Padding = new Thickness(0, 6),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            ContactInfoGrid.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");

            var emailLabel = new Label { Text = AppResources.FirstLoginEmail, Style = GetStyle("firstLoginSubTitle") };
            Grid.SetRow(emailLabel, 0);
            Grid.SetColumn(emailLabel, 0);
            ContactInfoGrid.Children.Add(emailLabel);

            var emailEntry = new EntryNoUnderline { Placeholder = AppResources.Clicktoinput };
            Grid.SetRow(emailEntry, 0);
            Grid.SetColumn(emailEntry, 1);
            emailEntry.SetBinding(Entry.TextProperty, new Binding("Email", BindingMode.TwoWay));
            emailEntry.Style = GetStyle("firstLoginEntry");
            emailEntry.Keyboard = Keyboard.Email;
            ContactInfoGrid.Children.Add(emailEntry);
            ContactInfoGrid.Children.Add(CreateIcon("global_edit", 0, new Thickness(0, 0, 10, 0)));

            ContactInfoGrid.Children.Add(CreateUnderLine(ContactInfoGrid, 1));

            ContactInfoGrid.Children.Add(CreateRequiredLabel(new Span(), AppResources.FirstLoginPhone, 2));

            var mobileEntry = new EntryNoUnderline { Placeholder = AppResources.Clicktoinput };
            Grid.SetRow(mobileEntry, 2);
            Grid.SetColumn(mobileEntry, 1);
            mobileEntry.SetBinding(Entry.TextProperty, new Binding("Mobile", BindingMode.TwoWay));
            mobileEntry.SetBinding(IsEnabledProperty, new Binding("IsEnabled", BindingMode.TwoWay));
            mobileEntry.Style = GetStyle("firstLoginEntry");
            mobileEntry.Keyboard = Keyboard.Telephone;
            mobileEntry.MaxLength = 11;
            ContactInfoGrid.Children.Add(mobileEntry);
            ContactInfoGrid.Children.Add(CreateIcon("global_edit", 2, new Thickness(0, 0, 10, 0)));

            ContactInfoGrid.Children.Add(CreateUnderLine(ContactInfoGrid, 3));

            var codeLabel = new Label { Text = AppResources.FirstLoginCode, Style = GetStyle("firstLoginSubTitle") };
            Grid.SetRow(codeLabel, 4);
            Grid.SetColumn(codeLabel, 0);
            ContactInfoGrid.Children.Add(codeLabel);

            var codeGrid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Star },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(codeGrid, 4);
            Grid.SetColumn(codeGrid, 1);
            Grid.SetColumnSpan(codeGrid, 2);

            var codeEntry = new EntryNoUnderline { Placeholder = AppResources.Clicktoinput };
            Grid.SetColumn(codeEntry, 0);
            codeEntry.SetBinding(Entry.TextProperty, new Binding("MobileCode", BindingMode.TwoWay));
            codeEntry.Style = GetStyle("firstLoginEntry");
            codeEntry.Keyboard = Keyboard.Numeric;
            codeEntry.MaxLength = 6;
            codeGrid.Children.Add(codeEntry);

            VerificationCodeButton = new Button();
            Grid.SetColumn(VerificationCodeButton, 1);
            VerificationCodeButton.SetBinding(Button.TextProperty, new Binding("Remain"));
            VerificationCodeButton.SetBinding(Button.CommandProperty, new Binding("SendPhoneCodeCommand"));
            VerificationCodeButton.FontSize = 12;
            VerificationCodeButton.CornerRadius = 6;
            VerificationCodeButton.Style = GetStyle("whiteBackgroundButton");
            VerificationCodeButton.Margin = new Thickness(0, 6, 0, 0);
            VerificationCodeButton.Padding = new Thickness(8, 6);
            VerificationCodeButton.WidthRequest = 100;
            VerificationCodeButton.Scale = 0.8;
            VerificationCodeButton.SetBinding(IsEnabledProperty, new Binding("IsCodeBtnEnable"));
            codeGrid.Children.Add(VerificationCodeButton);

            ContactInfoGrid.Children.Add(codeGrid);
            rootLayout.Children.Add(ContactInfoGrid);

            var buttonGrid = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            buttonGrid.SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            LoginOut = new Button { Text = AppResources.FirstLoginOut };
            Grid.SetRow(LoginOut, 0);
            Grid.SetColumn(LoginOut, 0);
            LoginOut.Clicked += LoginOut_Clicked;
            LoginOut.Style = GetStyle("whiteBackgroundButton");
            LoginOut.VerticalOptions = LayoutOptions.Center;
            LoginOut.Margin = new Thickness(20, 0);
            buttonGrid.Children.Add(LoginOut);

            var confirmButton = new Button { Text = AppResources.Confirm };
            Grid.SetRow(confirmButton, 0);
            Grid.SetColumn(confirmButton, 1);
            confirmButton.SetBinding(Button.CommandProperty, new Binding("CommitCommand"));
            confirmButton.SetBinding(IsEnabledProperty, new Binding("IsButtonEnabled"));
            confirmButton.Style = GetStyle("blueBackgroundButton");
            confirmButton.VerticalOptions = LayoutOptions.Start;
            confirmButton.Margin = new Thickness(20, 0);
            buttonGrid.Children.Add(confirmButton);

            rootLayout.Children.Add(buttonGrid);

            IsReceiveCodeLabel = new Label { Text = AppResources.WhyNoCodeReceived };
            IsReceiveCodeLabel.SetDynamicResource(Label.TextColorProperty, "SecondaryColor");
            IsReceiveCodeLabel.HorizontalOptions = LayoutOptions.Center;
            IsReceiveCodeLabel.VerticalOptions = LayoutOptions.Start;
            IsReceiveCodeLabel.Margin = new Thickness(0, 0, 0, 20);
            var receiveCodeTap = new TapGestureRecognizer();
            receiveCodeTap.Tapped += IsReceiveCodeLabel_Tapped;
            IsReceiveCodeLabel.GestureRecognizers.Add(receiveCodeTap);
            rootLayout.Children.Add(IsReceiveCodeLabel);

            Content = rootLayout;
        }

        private static Style GetStyle(string key)
        {
            // The key must exist in the application resources and hold a Style, or the lookup or
            // the cast throws.
            return (Style)Application.Current.Resources[key];
        }

        private static Label CreateRequiredLabel(Span noticeSpan, string text, int row)
        {
            var label = new Label { Style = GetStyle("firstLoginSubTitle") };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            // The caller's span is filled in here, so a caller that keeps it, as with
            // CountyNotice, can change the marker later.
            noticeSpan.Text = "* ";
            noticeSpan.SetDynamicResource(Span.TextColorProperty, "EntryTipsColor");
            var formattedText = new FormattedString();
            formattedText.Spans.Add(noticeSpan);
            formattedText.Spans.Add(new Span { Text = text });
            label.FormattedText = formattedText;
            return label;
        }

        private static Line CreateUnderLine(Grid owner, int row)
        {
            var line = new Line { X1 = 0 };
            Grid.SetRow(line, row);
            Grid.SetColumnSpan(line, 3);
            // Binding X2 to the owner grid's Width keeps the line across all three columns as the
            // grid resizes.
            line.SetBinding(Line.X2Property, new Binding("Width", source: owner));
            line.Y1 = 0;
            line.Y2 = 0;
            line.SetDynamicResource(Shape.StrokeProperty, "UnderLineColor");
            return line;
        }

        private static Image CreateIcon(string source, int row, Thickness margin)
        {
            var image = new Image
            {
                Source = ImageSource.FromFile(source),
                VerticalOptions = LayoutOptions.Center,
                Margin = margin
            };
            Grid.SetRow(image, row);
            Grid.SetColumn(image, 2);
            return image;
        }

        private static void ConfigurePicker(PickerColor picker, int row, string itemsPath, string displayPath, string selectedPath, EventHandler selectedIndexChanged)
        {
            Grid.SetRow(picker, row);
            Grid.SetColumn(picker, 1);
            picker.Title = AppResources.ClickToSelect;
            // The handler is attached before the bindings, so it also runs when a binding changes
            // the selected item.
            picker.SelectedIndexChanged += selectedIndexChanged;
            picker.SetBinding(Picker.ItemsSourceProperty, new Binding(itemsPath));
            picker.ItemDisplayBinding = new Binding(displayPath);
            picker.SetBinding(Picker.SelectedItemProperty, new Binding(selectedPath, BindingMode.TwoWay));
            picker.Style = GetStyle("firstLoginPicker");
        }
    }
}
