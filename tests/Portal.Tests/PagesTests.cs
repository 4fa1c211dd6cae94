using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Xunit;

namespace Portal.Tests
{
    /// <summary>
    /// Drives the pages through the program's own CreateWebHostBuilder and Startup.
    /// </summary>
    public class PagesTests : IClassFixture<WebApplicationFactory<Program>>
    {
        private readonly WebApplicationFactory<Program> _factory;

        public PagesTests(WebApplicationFactory<Program> factory)
        {
            _factory = factory;
        }

        [Fact]
        public async Task PagesAnswerWithTheirContent()
        {
            var client = _factory.CreateClient();
            Assert.Contains("Welcome", await client.GetStringAsync("/"));
            Assert.Contains("Privacy Policy", await client.GetStringAsync("/Privacy"));
            Assert.Contains("Your contact page.", await client.GetStringAsync("/Contact"));
            Assert.Contains("Request ID:", await client.GetStringAsync("/Error"));
        }
    }
}
