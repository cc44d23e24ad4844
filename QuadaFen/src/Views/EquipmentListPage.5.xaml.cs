/*
 * Builds the equipment list page in code. After the XAML loads, a CollectionView and a footer
 * StackLayout are pulled from named templates, and the list is placed in ContentView with a
 * per-item cell template. A footer builder binds a loading spinner and an end-of-data label to
 * view-model flags.
 */
using QuadaFen.Models;
using QuadaFen.Resources;
using QuadaFen.Services;
using QuadaFen.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace QuadaFen.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EquipmentListPage : ContentPage
	{
		public EquipmentListPage()
		{
			// This must run first so that named elements such as EquipSerialHeaderTab and
			// ContentView exist before the lines below use them.
			InitializeComponent();
			var collectionView = DataTemplateExtracter.ExtractAs<CollectionView>("EquipmentDataTemplate");
			if (Device.RuntimePlatform == Device.iOS)
				EquipSerialHeaderTab.HorizontalOptions = LayoutOptions.Center;
			ContentView.Content = collectionView;
			// The template calls CreateEquipmentItemCell each time it needs a new cell.
			collectionView.ItemTemplate = new DataTemplate(CreateEquipmentItemCell);
			var footerView = DataTemplateExtracter.ExtractAs<StackLayout>("LoadMoreFooterDataTemplate");
			
			collectionView.Footer = footerView;
		}

		private static DataTemplate CreateLoadMoreFooterTemplate()
		{
			return new DataTemplate(() =>
			{
				var loadingIndicator = new ActivityIndicator
				{
					VerticalOptions = LayoutOptions.Center,
					HorizontalOptions = LayoutOptions.Center
				};
				// nameof only supplies the property name as a string. The binding resolves it
				// against the element's inherited binding context, so the spinner shows and runs
				// only while IsLoadingNextPage is true.
				loadingIndicator.SetBinding(VisualElement.IsVisibleProperty, nameof(EquipmentListViewModel.IsLoadingNextPage));
				loadingIndicator.SetBinding(ActivityIndicator.IsRunningProperty, nameof(EquipmentListViewModel.IsLoadingNextPage));

				var noMoreDataLabel = new Label
				{
					Text = AppResources.NoMoreData,
					Padding = new Thickness(10),
					HorizontalOptions = LayoutOptions.Center
				};
				// When IsLoadingNextPage and IsFullyLoaded are both false, the footer shows
				// nothing.
				noMoreDataLabel.SetBinding(VisualElement.IsVisibleProperty, nameof(EquipmentListViewModel.IsFullyLoaded));

				var footerLayout = new StackLayout();
				footerLayout.Children.Add(loadingIndicator);
				footerLayout.Children.Add(noMoreDataLabel);
				return footerLayout;
			});
		}
	}
}
