/*
 * Builds the work order list page and reapplies the page background whenever the theme service
 * raises its event.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using QuadaFen.Models;
using QuadaFen.Views.WorkOrderListDetail;
using QuadaFen.Services;
using SkiaSharp.Views.Forms;
using SkiaSharp;
using QuadaFen.Interfaces;
using QuadaFen.Controls;
using QuadaFen.Models.SubmitOrderRequestBody;
using NLog.Fluent;

namespace QuadaFen.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WorkOrderListPage : ContentPage
    {
        public WorkOrderListPage()
        {
            InitializeComponent();
            // Subscribes after InitializeComponent so that the page's controls already exist when
            // a theme change restyles them.
            ThemeService.MyEvent += OnThemeChanged;
        }
        void OnThemeChanged(ThemeService sender)
        {
            ChangeBackground();
        }
    }
}
