/*
 * Boots the real program through WebApplicationFactory and fetches its pages over HTTP. xUnit
 * shares one factory across the class. Tests that need a different GatewayUrl or environment
 * derive a new factory from it with With or WithWebHostBuilder, so the shared one stays unchanged.
 * The checks cover the text of each page, the About page's content drawn from a GatewayStub, and
 * the status-500 error page when the gateway cannot be reached.
 */
using System.Threading.Tasks;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Stubs;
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
    
        [Fact]
        public async Task AboutShowsTheCurrentResumeSearchLicencesFromTheGateway()
        {
            using var gateway = new GatewayStub();
            var client = _factory.With("GatewayUrl", gateway.Url).CreateClient();
            string page = await client.GetStringAsync("/About");
            // Of the three ids checked, only RS-1001 may appear on the page.
            Assert.Contains("RS-1001", page);
            Assert.DoesNotContain("RS-0907", page);
            Assert.DoesNotContain("JP-2001", page);
        }

        [Fact]
        public async Task AboutOnAnUnreachableGatewayEndsOnTheErrorPage()
        {
            // Nothing listens on port 1 of the loopback address, so the gateway call fails.
            var client = _factory.With("GatewayUrl", "http://127.0.0.1:1/bgwBroker")
                .WithWebHostBuilder(b => b.UseEnvironment("Production")).CreateClient();
            var response = await client.GetAsync("/About");
            Assert.Equal(500, (int)response.StatusCode);
            Assert.Contains("Request ID:", await response.Content.ReadAsStringAsync());
        }
    }
}
