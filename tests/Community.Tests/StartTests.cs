using Xunit;

namespace Community.Tests
{
    public class StartTests
    {
        [Fact]
        public void The_app_assembly_loads()
        {
            Assert.Equal("Community", typeof(Community.InitData).Assembly.GetName().Name);
        }
    }
}
