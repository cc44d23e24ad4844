/*
 * Builds a work order summary in code. Converters and styles are added to Resources first, because
 * the status label and frame look their converters up there. Even grid rows hold caption/value
 * pairs and odd rows hold divider lines. The department row shows only when IsEditable is true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using QuadaFen.Controls;
using QuadaFen.Converter;
using QuadaFen.Resources;

namespace QuadaFen.Views.WorkOrderViews
{
    public partial class WorkOrderInfoReadOnlyView : ContentView
    {
        private void InitializeComponent()
        {
            Resources = new ResourceDictionary();
            Resources.Add("dateTimeConverter", new DateTimeConverter());
            Resources.Add("boolConverter", new BoolConverter());
            Resources.Add("workOrderStatusNameConverter", new WorkOrderStatusNameConverter());
            Resources.Add("statusTextColorConverter", new StatusTextColorConverter());
            Resources.Add("statusBackgroundColorConverter", new StatusBackgroundColorConverter());

            var workOrderLabelStyle = new Style(typeof(Label)) { BasedOn = (Style)Application.Current.Resources["workOrderLabel"] };
            var workOrderEntryStyle = new Style(typeof(EntryNoUnderline)) { BasedOn = (Style)Application.Current.Resources["workOrderEntry"] };
            var workOrderEditorStyle = new Style(typeof(EditorNoUnderline)) { BasedOn = (Style)Application.Current.Resources["workOrderEditor"] };
            var workOrderImageStyle = new Style(typeof(Image)) { BasedOn = (Style)Application.Current.Resources["workOrderImage"] };
            var workOrderImageButtonStyle = new Style(typeof(ImageButton)) { BasedOn = (Style)Application.Current.Resources["workOrderImageButton"] };
            var workOrderPickerStyle = new Style(typeof(PickerColor)) { BasedOn = (Style)Application.Current.Resources["workOrderPicker"] };
            var workOrderSwitchStyle = new Style(typeof(Switch)) { BasedOn = (Style)Application.Current.Resources["switchStyle"] };
            var lineStyle = new Style(typeof(Line)) { Setters = { new Setter { Property = View.MarginProperty, Value = new Thickness(0, 0, -20, 0) } } };
            Resources.Add(workOrderLabelStyle);
            Resources.Add(workOrderEntryStyle);
            Resources.Add(workOrderEditorStyle);
            Resources.Add(workOrderImageStyle);
            Resources.Add(workOrderImageButtonStyle);
            Resources.Add(workOrderPickerStyle);
            Resources.Add(workOrderSwitchStyle);
            Resources.Add(lineStyle);

            SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");

            #region WorkOrderInfo
            var mainStackLayout = new StackLayout()
            {
                Margin = new Thickness(0, 10),
                Spacing = 0
            };
            mainStackLayout.SetDynamicResource(VisualElement.BackgroundColorProperty, "PrimaryColor");

            WorkOrderInfoGrid = new Grid()
            {
                Padding = new Thickness(20, 0),
                ColumnSpacing = 0,
                RowSpacing = 6,
                Margin = new Thickness(0, 6)
            };
            for (int row = 0; row < 21; row++)
            {
                WorkOrderInfoGrid.RowDefinitions.Add(new RowDefinition { Height = row % 2 == 0 ? GridLength.Star : GridLength.Auto });
            }
            WorkOrderInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            WorkOrderInfoGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });

            var infoTitleLabel = new Label() { Text = AppResources.WorkOrderInfo, FontAttributes = FontAttributes.Bold };
            Grid.SetRow(infoTitleLabel, 0);
            Grid.SetColumn(infoTitleLabel, 0);
            Grid.SetColumnSpan(infoTitleLabel, 2);
            infoTitleLabel.SetDynamicResource(Label.TextColorProperty, "SectionTextColor");
            WorkOrderInfoGrid.Children.Add(infoTitleLabel);

            WorkOrderInfoGrid.Children.Add(CreateUnderLine(1, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.DispatchingNo, 2));
            WorkOrderInfoGrid.Children.Add(CreateValueLabel("WorkOrderNumber", 2, BindingMode.TwoWay));
            WorkOrderInfoGrid.Children.Add(CreateUnderLine(3, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.WorkOrderStatus, 4));

            var statusLabel = new Label()
            {
                HorizontalTextAlignment = TextAlignment.Center,
                HorizontalOptions = LayoutOptions.CenterAndExpand,
                FontSize = 12
            };
            statusLabel.SetBinding(Label.TextProperty, new Binding("WorkOrderStatusId", converter: (IValueConverter)Resources["workOrderStatusNameConverter"]));
            statusLabel.SetBinding(Label.TextColorProperty, new Binding("WorkOrderStatusId", converter: (IValueConverter)Resources["statusTextColorConverter"]));

            var statusFrame = new Frame()
            {
                CornerRadius = 4,
                Padding = new Thickness(6, 2, 6, 2),
                HorizontalOptions = LayoutOptions.StartAndExpand,
                Margin = new Thickness(0, 12, 0, 12),
                IsClippedToBounds = true,
                HasShadow = false,
                Content = statusLabel
            };
            Grid.SetRow(statusFrame, 4);
            Grid.SetColumn(statusFrame, 1);
            statusFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("WorkOrderStatusId", converter: (IValueConverter)Resources["statusBackgroundColorConverter"]));
            WorkOrderInfoGrid.Children.Add(statusFrame);

            WorkOrderInfoGrid.Children.Add(CreateUnderLine(5, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.WorkOrderSource, 6));

            var workOrderSourceLabel = new Label();
            Grid.SetRow(workOrderSourceLabel, 6);
            Grid.SetColumn(workOrderSourceLabel, 1);
            var ccDispatchedTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("WorkOrderSource"), Value = "CC派工" };
            ccDispatchedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.CCDispatched });
            workOrderSourceLabel.Triggers.Add(ccDispatchedTrigger);
            var delegateSubmittedTrigger = new DataTrigger(typeof(Label)) { Binding = new Binding("WorkOrderSource"), Value = "代理提报" };
            delegateSubmittedTrigger.Setters.Add(new Setter { Property = Label.TextProperty, Value = AppResources.DelegateSubmitted });
            workOrderSourceLabel.Triggers.Add(delegateSubmittedTrigger);
            WorkOrderInfoGrid.Children.Add(workOrderSourceLabel);

            WorkOrderInfoGrid.Children.Add(CreateUnderLine(7, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.WorkOrderType, 8));
            var workOrderTypeLabel = CreateValueLabel("WorkOrderType", 8, BindingMode.TwoWay);
            workOrderTypeLabel.SetDynamicResource(Label.TextColorProperty, "SectionTextColor");
            WorkOrderInfoGrid.Children.Add(workOrderTypeLabel);
            WorkOrderInfoGrid.Children.Add(CreateUnderLine(9, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.OrderAssignedTime, 10));
            WorkOrderInfoGrid.Children.Add(CreateValueLabel("OrderDispatchTime", 10, BindingMode.TwoWay));
            WorkOrderInfoGrid.Children.Add(CreateUnderLine(11, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.MachineNo, 12));
            WorkOrderInfoGrid.Children.Add(CreateValueLabel("MachineNo", 12, BindingMode.TwoWay));
            WorkOrderInfoGrid.Children.Add(CreateUnderLine(13, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.MachineModel, 14));
            WorkOrderInfoGrid.Children.Add(CreateValueLabel("MachineModel", 14, BindingMode.TwoWay));
            WorkOrderInfoGrid.Children.Add(CreateUnderLine(15, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.PurchasingDay, 16));
            WorkOrderInfoGrid.Children.Add(CreateValueLabel("PurchasingDate", 16, BindingMode.TwoWay));
            WorkOrderInfoGrid.Children.Add(CreateUnderLine(17, WorkOrderInfoGrid));

            var descriptionCaptionLabel = CreateCaptionLabel(AppResources.WorkOrderDescription, 18);
            descriptionCaptionLabel.VerticalOptions = LayoutOptions.Start;
            descriptionCaptionLabel.Padding = new Thickness(0, 10);
            WorkOrderInfoGrid.Children.Add(descriptionCaptionLabel);
            var descriptionValueLabel = CreateValueLabel("WorkOrderDescription", 18, BindingMode.TwoWay);
            descriptionValueLabel.VerticalOptions = LayoutOptions.Start;
            descriptionValueLabel.Padding = new Thickness(0, 10);
            WorkOrderInfoGrid.Children.Add(descriptionValueLabel);

            WorkOrderInfoGrid.Children.Add(CreateUnderLine(19, WorkOrderInfoGrid));
            WorkOrderInfoGrid.Children.Add(CreateCaptionLabel(AppResources.IsOffline, 20));
            WorkOrderInfoGrid.Children.Add(CreateValueLabel("OfflineApproved", 20, BindingMode.Default));

            mainStackLayout.Children.Add(WorkOrderInfoGrid);

            var departmentGrid = new Grid()
            {
                Padding = new Thickness(20, 0, 20, 6),
                ColumnSpacing = 0,
                RowSpacing = 6
            };
            departmentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            departmentGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            departmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Star) });
            departmentGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(7, GridUnitType.Star) });
            departmentGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsEditable"));

            departmentGrid.Children.Add(CreateUnderLine(0, WorkOrderInfoGrid));
            departmentGrid.Children.Add(CreateCaptionLabel(AppResources.MaintenanceDept, 1));

            var departmentPicker = new PickerColor();
            Grid.SetRow(departmentPicker, 1);
            Grid.SetColumn(departmentPicker, 1);
            departmentPicker.SetBinding(Picker.ItemsSourceProperty, new Binding("ServiceDepartmentList"));
            departmentPicker.BackgroundColor = Color.Transparent;
            departmentPicker.ItemDisplayBinding = new Binding("DepartmentName");
            departmentPicker.SetBinding(Picker.SelectedItemProperty, new Binding("SelectedServiceDepartment", BindingMode.TwoWay));
            departmentPicker.SetDynamicResource(Picker.TitleColorProperty, "FieldTipsTextColor");
            departmentPicker.FontSize = 17;
            departmentPicker.IsEnabled = false;
            departmentGrid.Children.Add(departmentPicker);

            mainStackLayout.Children.Add(departmentGrid);

            Content = mainStackLayout;
            #endregion
        }

        private static Line CreateUnderLine(int row, Grid widthSource)
        {
            var line = new Line() { X1 = 0, Y1 = 0, Y2 = 0 };
            Grid.SetRow(line, row);
            Grid.SetColumn(line, 0);
            Grid.SetColumnSpan(line, 2);
            // The line's length follows the passed grid's Width, so the department divider matches
            // the info grid's dividers.
            line.SetBinding(Line.X2Property, new Binding("Width", source: widthSource));
            line.SetDynamicResource(Shape.StrokeProperty, "UnderLineColor");
            return line;
        }

        private static Label CreateCaptionLabel(string text, int row)
        {
            var label = new Label() { Text = text };
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 0);
            return label;
        }

        private static Label CreateValueLabel(string path, int row, BindingMode mode)
        {
            var label = new Label();
            Grid.SetRow(label, row);
            Grid.SetColumn(label, 1);
            label.SetBinding(Label.TextProperty, new Binding(path, mode));
            return label;
        }
    }
}
