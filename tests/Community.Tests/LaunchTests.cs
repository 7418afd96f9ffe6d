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
<<<<<<< HEAD
            using var app = new TestApp();
            app.Page<Community.Views.Launchers.Language>();
        }

        [Fact]
        public void A_saved_login_starts_at_the_dashboard()
        {
            using var app = new TestApp(loginId: 1);
            app.Page<Community.Views.DashBoard>();
=======
            Environment.SetEnvironmentVariable("COMMUNITY_DATA", Path.Combine(Path.GetTempPath(), "community-test-" + Guid.NewGuid().ToString("N")));
            var data = Program.Configure();
            using var server = BackendServer.Start(data);
            var phone = Program.StartApp(server.Url);
            try
            {
                Assert.True(phone.WaitFor(() => phone.CurrentPage is Community.Views.Launchers.Language), phone.Screen());
            }
            finally
            {
                phone.Quit();
            }
>>>>>>> android
        }
    }
}
