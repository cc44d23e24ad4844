/*
 * Builds the page's visual tree from its XAML markup at runtime, then assigns each named element
 * to the field of the same name. This lets the rest of the partial class use the toolbar item,
 * search bar, frame, three buttons and list view.
 */
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Models;
using QuadaFen.ViewModels;
using ExifLib;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EquipmentListPage : ContentPage
    {
        private void __InitComponentRuntime()
        {
            // Loading has to come first. The markup's names enter the page's name scope only
            // during this load, so each FindByName call below relies on it.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(global::QuadaFen.Views.EquipmentListPage));
            this.FilterIcon = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ToolbarItem>(this, "FilterIcon");
            this.searchBar = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::QuadaFen.Controls.SearchBarNoCancel>(this, "searchBar");
            this.Lane = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Frame>(this, "Lane");
            this.All = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "All");
            this.Connected = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "Connected");
            this.NotConnected = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.Button>(this, "NotConnected");
            this.EquipmentListView = global::Xamarin.Forms.NameScopeExtensions.FindByName<global::Xamarin.Forms.ListView>(this, "EquipmentListView");
        }
    }
}
