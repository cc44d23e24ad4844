using ExifLib;
using Newtonsoft.Json;
using RestSharp;
using Rg.Plugins.Popup.Services;
using QuadaFen.Common;
using QuadaFen.DBContext;
using QuadaFen.Models;
using QuadaFen.Services.LocalDataStore;
using QuadaFen.ViewModels.Popup;
using QuadaFen.Views.Popup;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static QuadaFen.Common.Enums;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderListPage : ContentPage
    {
	}
}
