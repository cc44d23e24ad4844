/*
 * Declares iPhone model names, Plus models first, then SE, then standard models, each newest
 * first; the values keep their spaces and case.
 */
namespace QuadaFen.Consts
{
    public static class IPhoneModel
    {
        public const string IPhone8Plus = "iPhone 8 Plus";
        public const string IPhone7Plus = "iPhone 7 Plus";
        public const string IPhone6sPlus = "iPhone 6s Plus";
        public const string IPhone6Plus = "iPhone 6 Plus";
        public const string IPhoneSE = "iPhone SE";
        public const string IPhone8 = "iPhone 8";
        public const string IPhone7 = "iPhone 7";
        public const string IPhone6s = "iPhone 6s";
        public const string IPhone6 = "iPhone 6";
    }
}
