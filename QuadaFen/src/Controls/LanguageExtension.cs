/*
 * Maps each name the first-login XAML reads through x:Static to an AppResources string. Each
 * getter reads the resource anew on every call, so the text follows whatever culture AppResources
 * uses at that moment, not the one current when the type was loaded.
 */
using QuadaFen.Resources;

namespace QuadaFen.ViewModels
{
    /// <summary>
    /// The first-login page's texts under the names its XAML reads with x:Static; each is the
    /// AppResources string for the current culture.
    /// </summary>
    public static class LanguageExtension
    {
        public static string FirstLogin => AppResources.FirstLogin;
        public static string DepartmentTitle => AppResources.FirstLoginDepartment;
        public static string JobTitle => AppResources.FirstLoginJobTitle;
        public static string OperatableDepartment => AppResources.FirstLoginOperatableDepartment;
        public static string ClickToSelect => AppResources.ClickToSelect;
        public static string Location => AppResources.Location;
        public static string ContactInfo => AppResources.ContactInfo;
        /// <summary>
        /// From here down, several property names differ from their resource keys. Renaming a
        /// property also breaks the XAML that reads it by name.
        /// </summary>
        public static string Contact => AppResources.FirstLoginEmail;
        public static string PhoneNumber => AppResources.FirstLoginPhone;
        public static string VerificationCode => AppResources.FirstLoginCode;
        public static string GetCode => AppResources.GetVerificationCode;
        public static string WhyNoCodeReceived => AppResources.WhyNoCodeReceived;
        public static string AlterConfirm => AppResources.FirstLoginConfirm;
        public static string LogOut => AppResources.FirstLoginOut;
        public static string EmailHorPhoneRequired => AppResources.FirstLoginVerificationTips;
    }
}
