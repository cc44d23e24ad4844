/*
 * Builds the whole first-run screen in code: a full-screen welcome view stacks a background image,
 * a slogan, a grid of logo, product image and consent section, and a hidden web view. The consent
 * section stays hidden unless the "isfirsttime" query value parses as true. Three consent
 * checkboxes drive a MultiTrigger that enables and recolours the sign-in button. Link labels and
 * spans open a modal preview page loaded with the terms or privacy HTML. Signing in records
 * acceptance and switches to the login route.
 */
using QuadaFen.Resources;
using QuadaFen.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    [QueryProperty("IsFirstTime", "isfirsttime")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FirstTimePage : ContentPage
    {
        #region Named Elements

        /// <summary>
        /// These fields are assigned only in InitializeComponent and stay null until it runs, so
        /// the constructor and the IsFirstTime setter depend on it having run first.
        /// </summary>
        private AbsoluteLayout WelcomeView;
        private Image WelcomeBackground;
        private Image launchSlogan;
        private Grid WelcomeContent;
        private Image globalSemlogo;
        private Image launchProduct;
        private Grid TermsGrid;
        private Button LoginButton;
        private CheckBox TermsCheckbox;
        private Label TermsLabelCN;
        private Label PrivacyLabelCN;
        private Label TermsLabelEN;
        private Grid PrivacyLabelEN;
        private CheckBox ShareThirdPartyCheckbox;
        private Label ShareThirdPartyCNLabel;
        private Label ShareThirdPartyENLabel;
        private CheckBox ShareOverseasCheckbox;
        private Label ShareOverseasCNLabel;
        private Label ShareOverseasENLabel;
        private WebView WebViewPreview;

        #endregion

        /// <summary>
        /// Created on the first link tap and then shared by both link handlers.
        /// </summary>
        private WebFrame WebPreview;

        /// <summary>
        /// Set from the "isfirsttime" query: the consent terms show only when it is "true", so the
        /// page otherwise stays the plain welcome screen.
        /// </summary>
        public string IsFirstTime
        {
            // bool.TryParse ignores case, so "True" or "true" shows the terms, while "yes", "1" or
            // null all fail to parse and hide them.
            set => TermsGrid.IsVisible = bool.TryParse(value, out bool isFirstTime) && isFirstTime;
        }

        #region Begin Constructor
        public FirstTimePage()
        {
            // Must run first: it creates LoginButton, which the next line uses, and TermsGrid,
            // which the query setter uses.
            InitializeComponent();
            // The sign-in trigger sets IsEnabled to true only while all three boxes are checked.
            // When any box is unchecked, the button falls back to this false value.
            LoginButton.IsEnabled = false;
        }

        #endregion

        #region Layout

        /// <summary>
        /// AbsoluteLayout draws later children above earlier ones. The order background, slogan,
        /// content, web view therefore keeps the images behind the consent controls. Changing the
        /// order would cover the controls.
        /// </summary>
        private void InitializeComponent()
        {
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            Resources = new ResourceDictionary
            {
                new Style(typeof(Button))
                {
                    Setters =
                    {
                        new Setter { Property = Button.TextColorProperty, Value = Color.Black },
                        new Setter { Property = View.VerticalOptionsProperty, Value = LayoutOptions.Center },
                        new Setter { Property = View.HorizontalOptionsProperty, Value = LayoutOptions.FillAndExpand },
                        new Setter { Property = Button.FontSizeProperty, Value = 16d },
                        new Setter { Property = VisualElement.HeightRequestProperty, Value = 48d },
                        new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("LoginPageButtonDisabledColor") },
                        new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("LoginPageButtonDisabledTextColor") },
                        new Setter { Property = Button.CornerRadiusProperty, Value = 6 },
                        new Setter
                        {
                            Property = VisualStateManager.VisualStateGroupsProperty,
                            Value = new VisualStateGroupList
                            {
                                new VisualStateGroup
                                {
                                    Name = "CommonStates",
                                    States =
                                    {
                                        new VisualState
                                        {
                                            Name = "Normal",
                                            Setters = { new Setter { Property = VisualElement.OpacityProperty, Value = 1d } }
                                        },
                                        new VisualState
                                        {
                                            Name = "Disabled",
                                            Setters = { new Setter { Property = VisualElement.OpacityProperty, Value = 0.8 } }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            };

            WelcomeView = new AbsoluteLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            SetFullBounds(WelcomeView);

            WelcomeBackground = new Image
            {
                Source = "launch_background",
                Aspect = Aspect.AspectFill
            };
            SetFullBounds(WelcomeBackground);
            WelcomeView.Children.Add(WelcomeBackground);

            launchSlogan = new Image
            {
                Source = "launch_slogan",
                Margin = new Thickness(0, 10, 23, 40),
                VerticalOptions = LayoutOptions.EndAndExpand,
                HorizontalOptions = LayoutOptions.EndAndExpand,
                Aspect = Aspect.AspectFill
            };
            SetFullBounds(launchSlogan);
            WelcomeView.Children.Add(launchSlogan);

            WelcomeContent = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Star }
                },
                VerticalOptions = LayoutOptions.FillAndExpand,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Margin = new Thickness(0),
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            SetFullBounds(WelcomeContent);

            globalSemlogo = new Image
            {
                Source = "global_semlogo",
                Margin = new Thickness(0, 90, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(globalSemlogo, 0);
            WelcomeContent.Children.Add(globalSemlogo);

            launchProduct = new Image
            {
                Source = "launch_product",
                Margin = new Thickness(0, 30, 0, 0),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Center
            };
            Grid.SetRow(launchProduct, 1);
            WelcomeContent.Children.Add(launchProduct);

            TermsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(40, 0),
                RowSpacing = 20,
                ColumnSpacing = 0,
                IsVisible = false
            };
            Grid.SetRow(TermsGrid, 3);

            TermsCheckbox = CreateCheckBox();
            ShareThirdPartyCheckbox = CreateCheckBox();
            ShareOverseasCheckbox = CreateCheckBox();

            LoginButton = new Button
            {
                Text = AppResources.SignIn,
                IsEnabled = false
            };
            Grid.SetRow(LoginButton, 0);
            LoginButton.Clicked += SignInButton_Clicked;
            LoginButton.Triggers.Add(new MultiTrigger(typeof(Button))
            {
                Conditions =
                {
                    new BindingCondition { Binding = new Binding("IsChecked", source: TermsCheckbox), Value = true },
                    new BindingCondition { Binding = new Binding("IsChecked", source: ShareThirdPartyCheckbox), Value = true },
                    new BindingCondition { Binding = new Binding("IsChecked", source: ShareOverseasCheckbox), Value = true }
                },
                Setters =
                {
                    new Setter { Property = VisualElement.BackgroundColorProperty, Value = new DynamicResource("LoginPageButtonEnabledColor") },
                    new Setter { Property = Button.TextColorProperty, Value = new DynamicResource("LoginPageButtonEnabledTextColor") },
                    new Setter { Property = VisualElement.IsEnabledProperty, Value = true }
                }
            });
            TermsGrid.Children.Add(LoginButton);

            var agreementGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Star }
                },
                RowSpacing = 10,
                ColumnSpacing = 0
            };
            Grid.SetRow(agreementGrid, 1);

            Grid.SetRow(TermsCheckbox, 0);
            Grid.SetColumn(TermsCheckbox, 0);
            agreementGrid.Children.Add(TermsCheckbox);

            var termsGrid = new Grid
            {
                RowDefinitions =
                {
                    new RowDefinition { Height = GridLength.Auto },
                    new RowDefinition { Height = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(termsGrid, 0);
            Grid.SetColumn(termsGrid, 1);

            TermsLabelCN = CreateLabel();
            Grid.SetRow(TermsLabelCN, 0);
            TermsLabelCN.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = AppResources.TermsRead },
                    CreateLinkSpan(AppResources.TermsOfUse, TermsOfUseHyperlink_Tapped),
                    new Span { Text = AppResources.And }
                }
            };
            termsGrid.Children.Add(TermsLabelCN);

            PrivacyLabelCN = CreateLinkLabel(AppResources.PrivacyNotice, PrivacyNoticeHyperlink_Tapped);
            Grid.SetRow(PrivacyLabelCN, 1);
            termsGrid.Children.Add(PrivacyLabelCN);

            TermsLabelEN = CreateLabel();
            TermsLabelEN.Text = AppResources.TermsRead;
            Grid.SetRow(TermsLabelEN, 0);
            termsGrid.Children.Add(TermsLabelEN);

            PrivacyLabelEN = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto },
                    new ColumnDefinition { Width = GridLength.Auto }
                },
                RowSpacing = 0,
                ColumnSpacing = 0
            };
            Grid.SetRow(PrivacyLabelEN, 1);

            var termsOfUseLabel = CreateLinkLabel(AppResources.TermsOfUse, TermsOfUseHyperlink_Tapped);
            Grid.SetColumn(termsOfUseLabel, 0);
            PrivacyLabelEN.Children.Add(termsOfUseLabel);

            var andLabel = CreateLabel();
            andLabel.Text = AppResources.And;
            Grid.SetColumn(andLabel, 1);
            PrivacyLabelEN.Children.Add(andLabel);

            var privacyNoticeLabel = CreateLinkLabel(AppResources.PrivacyNotice, PrivacyNoticeHyperlink_Tapped);
            Grid.SetColumn(privacyNoticeLabel, 2);
            PrivacyLabelEN.Children.Add(privacyNoticeLabel);

            termsGrid.Children.Add(PrivacyLabelEN);
            agreementGrid.Children.Add(termsGrid);

            Grid.SetRow(ShareThirdPartyCheckbox, 1);
            Grid.SetColumn(ShareThirdPartyCheckbox, 0);
            agreementGrid.Children.Add(ShareThirdPartyCheckbox);

            ShareThirdPartyCNLabel = CreateLabel();
            Grid.SetRow(ShareThirdPartyCNLabel, 1);
            Grid.SetColumn(ShareThirdPartyCNLabel, 1);
            ShareThirdPartyCNLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "我同意卡特彼勒依据" },
                    CreateLinkSpan(AppResources.PrivacyNotice, PrivacyNoticeHyperlink_Tapped),
                    new Span { Text = "的规定向第三方信息处理者分享或转移我的个人信息" }
                }
            };
            agreementGrid.Children.Add(ShareThirdPartyCNLabel);

            ShareThirdPartyENLabel = CreateLabel();
            Grid.SetRow(ShareThirdPartyENLabel, 1);
            Grid.SetColumn(ShareThirdPartyENLabel, 1);
            ShareThirdPartyENLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "I agree for Bellatec to share or transfer my personal information with third party information handlers in accordance with the " },
                    CreateLinkSpan(AppResources.PrivacyNotice, PrivacyNoticeHyperlink_Tapped)
                }
            };
            agreementGrid.Children.Add(ShareThirdPartyENLabel);

            Grid.SetRow(ShareOverseasCheckbox, 2);
            Grid.SetColumn(ShareOverseasCheckbox, 0);
            agreementGrid.Children.Add(ShareOverseasCheckbox);

            ShareOverseasCNLabel = CreateLabel();
            Grid.SetRow(ShareOverseasCNLabel, 2);
            Grid.SetColumn(ShareOverseasCNLabel, 1);
            ShareOverseasCNLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "我同意卡特彼勒依据" },
                    CreateLinkSpan(AppResources.PrivacyNotice, PrivacyNoticeHyperlink_Tapped),
                    new Span { Text = "的规定向中国境外第三方分享或转移我的个人信息" }
                }
            };
            agreementGrid.Children.Add(ShareOverseasCNLabel);

            ShareOverseasENLabel = CreateLabel();
            Grid.SetRow(ShareOverseasENLabel, 2);
            Grid.SetColumn(ShareOverseasENLabel, 1);
            ShareOverseasENLabel.FormattedText = new FormattedString
            {
                Spans =
                {
                    new Span { Text = "I agree for Bellatec to share or transfer my personal information with third parties overseas in accordance with the " },
                    CreateLinkSpan(AppResources.PrivacyNotice, PrivacyNoticeHyperlink_Tapped)
                }
            };
            agreementGrid.Children.Add(ShareOverseasENLabel);

            TermsGrid.Children.Add(agreementGrid);
            WelcomeContent.Children.Add(TermsGrid);
            WelcomeView.Children.Add(WelcomeContent);

            WebViewPreview = new WebView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.Center,
                IsVisible = false
            };
            SetFullBounds(WebViewPreview);
            WelcomeView.Children.Add(WebViewPreview);

            Content = WelcomeView;
        }

        /// <summary>
        /// Proportional bounds with AbsoluteLayoutFlags.All: a 0,0,1,1 rectangle stretches the view
        /// over the full width and height of its AbsoluteLayout.
        /// </summary>
        private static void SetFullBounds(BindableObject view)
        {
            AbsoluteLayout.SetLayoutBounds(view, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(view, AbsoluteLayoutFlags.All);
        }

        /// <summary>
        /// Shared factory so all three consent boxes look and react the same.
        /// </summary>
        private static CheckBox CreateCheckBox()
        {
            var checkBox = new CheckBox
            {
                ScaleX = 0.9,
                ScaleY = 0.9,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            // A dynamic resource rather than a fixed colour, so a theme change updates the box
            // without rebuilding the page.
            checkBox.SetDynamicResource(CheckBox.ColorProperty, "CheckBoxUnselectedColor");
            // While checked, the colour switches to the selected resource. Unchecking removes the
            // setter and restores the unselected colour.
            checkBox.Triggers.Add(new Trigger(typeof(CheckBox))
            {
                Property = CheckBox.IsCheckedProperty,
                Value = true,
                Setters =
                {
                    new Setter { Property = CheckBox.ColorProperty, Value = new DynamicResource("CheckBoxSelectedColor") }
                }
            });
            return checkBox;
        }

        /// <summary>
        /// Common base for plain text, link labels and formatted sentences. The white 14-point text
        /// is meant to sit over the dark background image.
        /// </summary>
        private static Label CreateLabel()
        {
            return new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                HorizontalTextAlignment = TextAlignment.Start,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                TextColor = Color.White,
                FontSize = 14
            };
        }

        /// <summary>
        /// The gesture is on the whole label, so any tap on it opens the link.
        /// </summary>
        private static Label CreateLinkLabel(string text, System.EventHandler tapped)
        {
            // Builds on CreateLabel, so link labels keep the same alignment, colour and size as
            // the plain text beside them.
            var label = CreateLabel();
            label.Text = text;
            label.TextDecorations = TextDecorations.Underline;
            label.FontAttributes = FontAttributes.Bold;
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.Tapped += tapped;
            label.GestureRecognizers.Add(tapGesture);
            return label;
        }

        /// <summary>
        /// Span-level gesture so only the link words inside formatted text respond, not the
        /// surrounding sentence.
        /// </summary>
        private static Span CreateLinkSpan(string text, System.EventHandler tapped)
        {
            // FontSize is set here because a span does not inherit the label's size when it is
            // built separately.
            var span = new Span
            {
                Text = text,
                TextDecorations = TextDecorations.Underline,
                FontAttributes = FontAttributes.Bold,
                FontSize = 14
            };
            var tapGesture = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
            tapGesture.Tapped += tapped;
            span.GestureRecognizers.Add(tapGesture);
            return span;
        }

        #endregion

        #region Button Events

        /// <summary>
        /// Records the accepted policy so later starts skip this page, shows the bars again that
        /// the layout hid, then navigates to an absolute "///" route so this page is not left on
        /// the back stack.
        /// </summary>
        void SignInButton_Clicked(object sender, System.EventArgs e)
        {
            // The flag is set before navigation starts, so it is already set when the login route
            // is reached.
            AuthService.IsPolicyAccept = true;
            Shell.SetTabBarIsVisible(this, true);
            Shell.SetNavBarIsVisible(this, true);
            // The returned task is not awaited, so the handler returns before navigation
            // completes.
            Shell.Current.GoToAsync($"///{StaticTexts.LoginPage}");
        }
    #endregion
    #region Tap Gesture

        private void TermsOfUseHyperlink_Tapped(object sender, System.EventArgs e)
        {
            // Handle the tap
		WebPreview ??= new WebFrame(ref WebViewPreview);
            // The preview page is created on the first tap and reused; later taps only swap its
            // content.
            WebPreview.SetContent(StaticTexts.TermsHtmlPath);
            // Shown modally over this page. Closing it returns to the same page instance, so the
            // checkbox states are kept.
            Navigation.PushModalAsync(WebPreview);
        }

        private void PrivacyNoticeHyperlink_Tapped(object sender, System.EventArgs e)
        {
            // Handle the tap
		WebPreview ??= new WebFrame(ref WebViewPreview);
            // Uses the same reused preview page as the terms link, loaded with the privacy text
            // instead.
            WebPreview.SetContent(StaticTexts.PrivacyHtmlPath);
            // Same modal flow as the terms link. Because the preview instance is shared, the last
            // link tapped decides what it shows.
            Navigation.PushModalAsync(WebPreview);
        }

        #endregion
    }
}
