/*
 * Follows a first start: the consent page opens the terms and the privacy notice in a web frame,
 * each closes back to it, and signing in then reaches the home page.
 */
using QuadaFen.Views;
using Xunit;

namespace QuadaFen.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartShowsConsentThenLoginThenPinThenHome()
        {
            using var s = new AppSession();
            Assert.IsType<FirstTimePage>(s.Phone.CurrentPage);
            // Each document must show its own text before it is closed.
            s.Phone.Tap("Terms of use");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WebFrame && p.Show().Contains("These terms govern the use")), s.Phone.Show());
            s.Phone.Tap("Close");
            s.Phone.Tap("Privacy notice");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is WebFrame && p.Show().Contains("The app stores your sign-in details")), s.Phone.Show());
            s.Phone.Tap("Close");
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is FirstTimePage), s.Phone.Show());
            s.SignIn();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
        }
    }
}
