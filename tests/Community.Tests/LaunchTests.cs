using System;
using System.IO;
using Community.Server;
using Launcher;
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
        }
    }
}
