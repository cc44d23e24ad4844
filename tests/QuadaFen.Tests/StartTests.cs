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
            s.SignIn();
            Assert.True(s.Phone.WaitFor(p => p.CurrentPage is IndexPage), s.Phone.Show());
        }
    }
}
