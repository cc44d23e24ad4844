namespace QuadaFen.Views
{
    using QuadaFen.ViewModels;
    using QuadaFen.Utils.Logging;
    using QuadaFen.Utils.Position;
    using QuadaFen.Models.ApiModel;
    using QuadaFen.Utils.Websocket;
    using QuadaFen.Configs.Constants;
    using QuadaFen.Models.DataModel;
    using QuadaFen.Services;
    using QuadaFen.Views.Popup;
    using QuadaFen.Views.Camera;
    using QuadaFen.Views.Details;
    using QuadaFen.Views.Signature;
    using Xamarin.Essentials;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    public partial class FinishingPage : ContentPage
    {
    }
}
