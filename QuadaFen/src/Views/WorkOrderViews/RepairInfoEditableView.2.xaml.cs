/*
 * Builds the view in code: a header with an add-segment button, and a bound segment list that
 * shows an add prompt when empty.
 */
namespace QuadaFen.Views.WorkOrderViews
{
	using QuadaFen.Controls;
	using QuadaFen.Converter;
	using QuadaFen.Resources;
	using Xamarin.Forms;
	using Xamarin.Forms.Internals;

	public partial class RepairInfoEditableView : ContentView
	{
		/// <summary>
		/// The styles read keys from Application.Current.Resources, so those keys must be
		/// registered before this runs.
		/// </summary>
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Forms.Build.Tasks.XamlG", "2.0.0.0")]
		private void InitializeComponent()
		{
			var resources = new ResourceDictionary();
			resources.Add("serviceMemberListToStringConvertor", new ServiceMemberListToStringConvertor());
			resources.Add("emptyStringToBoolConverter", new EmptyStringToBoolConverter());
			resources.Add("indexToBoolConverter", new IndexToBoolConverter());
			resources.Add(new Style(typeof(Label)) { BasedOn = (Style)Application.Current.Resources["workOrderLabel"] });
			resources.Add(new Style(typeof(EntryNoUnderline)) { BasedOn = (Style)Application.Current.Resources["workOrderEntry"] });
			resources.Add(new Style(typeof(EditorNoUnderline)) { BasedOn = (Style)Application.Current.Resources["workOrderEditor"] });
			resources.Add(new Style(typeof(Image)) { BasedOn = (Style)Application.Current.Resources["workOrderImage"] });
			resources.Add(new Style(typeof(ImageButton)) { BasedOn = (Style)Application.Current.Resources["workOrderImageButton"] });
			resources.Add(new Style(typeof(PickerColor)) { BasedOn = (Style)Application.Current.Resources["workOrderPicker"] });

			var top = new StackLayout
			{
				Margin = new Thickness(0, 10),
				Spacing = 0
			};

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);

			var workorderplusButton = new ImageButton();

			nameScope.RegisterName("TopLevelLayout", top);
			if (top.StyleId == null)
			{
				top.StyleId = "TopLevelLayout";
			}
			nameScope.RegisterName("workorderplus", workorderplusButton);
			if (workorderplusButton.StyleId == null)
			{
				workorderplusButton.StyleId = "workorderplus";
			}
			TopLevelLayout = top;
			workorderplus = workorderplusButton;

			SetDynamicResource(BackgroundColorProperty, "PageBackgroundColor");
			Resources = resources;

			var header = new Grid
			{
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Auto },
					new ColumnDefinition { Width = GridLength.Star }
				},
				Padding = new Thickness(20)
			};
			header.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");

			var workingInfoLabel = new Label
			{
				Text = AppResources.WorkingInfo,
				FontAttributes = FontAttributes.Bold
			};
			Grid.SetColumn(workingInfoLabel, 0);
			workingInfoLabel.SetDynamicResource(Label.TextColorProperty, "SectionTextColor");
			header.Children.Add(workingInfoLabel);

			Grid.SetColumn(workorderplusButton, 1);
			workorderplusButton.Source = ImageSource.FromFile("workorder_plus");
			workorderplusButton.SetBinding(ImageButton.CommandProperty, new Binding("AddSegmentCommand"));
			workorderplusButton.SetBinding(IsVisibleProperty, new Binding("HasSegment", BindingMode.OneWay));
			header.Children.Add(workorderplusButton);

			top.Children.Add(header);

			var segmentList = new StackLayout
			{
				Spacing = 0,
				Padding = new Thickness(0),
				BackgroundColor = Color.Transparent
			};
			segmentList.SetBinding(BindableLayout.ItemsSourceProperty, new Binding("WorkOrderSegmentList"));

			var emptyView = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto }
				},
				HeightRequest = 300
			};
			emptyView.SetDynamicResource(BackgroundColorProperty, "PrimaryColor");

			var addSegmentButton = new ImageButton
			{
				Source = ImageSource.FromFile("global_yellowplus"),
				HorizontalOptions = LayoutOptions.Center,
				Margin = new Thickness(0, 80, 0, 0)
			};
			Grid.SetRow(addSegmentButton, 0);
			addSegmentButton.SetBinding(ImageButton.CommandProperty, new Binding("AddSegmentCommand"));
			emptyView.Children.Add(addSegmentButton);

			var addSegmentLabel = new Label
			{
				Text = AppResources.AddSeg,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center
			};
			Grid.SetRow(addSegmentLabel, 1);
			emptyView.Children.Add(addSegmentLabel);

			BindableLayout.SetEmptyView(segmentList, emptyView);

			var segmentTemplate = new DataTemplate();
			var templateLoader = new SegmentTemplateLoader
			{
				parentValues = new object[] { segmentTemplate, segmentList, top, this },
				root = this
			};
			((IDataTemplate)segmentTemplate).LoadTemplate = templateLoader.LoadDataTemplate;
			BindableLayout.SetItemTemplate(segmentList, segmentTemplate);

			top.Children.Add(segmentList);

			Content = top;
		}
	}
}
