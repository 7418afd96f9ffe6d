using Xunit;

// The app's state is static (InitData, Application.Current, the main looper): one app at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Community.Tests
{
    public class LaunchTests
    {
        [Fact]
        public void First_start_through_MainActivity_shows_the_language_page()
        {
            using var app = new TestApp();
            app.Page<Community.Views.Launchers.Language>();
        }

        [Fact]
        public void A_saved_login_starts_at_the_dashboard()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<Community.Views.DashBoard>();
        }
    }
}
