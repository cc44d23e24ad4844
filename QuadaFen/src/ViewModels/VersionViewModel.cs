/*
 * Supplies the app version text for binding: a fixed string when the environment check matches
 * Prod or QA, otherwise the value from the platform version service.
 */
namespace QuadaFen.ViewModels
{
    using QuadaFen.Consts;
    using QuadaFen.PlatformServices;
    using QuadaFen.Services;
    using Xamarin.Forms;

    internal class VersionViewModel : BaseViewModel
    {
        public string AppVersion
        {
            get
            {
                if (DCPEnv.Prod.Equals(DCPEnv.Prod) || DCPEnv.Prod.Equals(DCPEnv.QA))
                    return "3.0.0";
                else
                    return DependencyService.Get<IVersionService>().GetVersion();
            }
        }
    }
}
