using ExifLib;
using QuadaFen.ApiServices;
using QuadaFen.Common;
using QuadaFen.Enums;
using QuadaFen.Models;
using QuadaFen.Statics;
using QuadaFen.ViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace QuadaFen.Views
{
    public partial class BindRequestDetailPage : ContentPage
    {
    }
}
