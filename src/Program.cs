using System.Text;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;

namespace Portal
{
    /// <summary>
    /// Entry point for the portal; builds and runs the web host configured by Startup.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // The About page's envelope declares windows-1252, which .NET only knows once the
            // code-pages provider is registered.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            CreateWebHostBuilder(args).Build().Run();
        }

        /// <summary>
        /// The default builder loads appsettings, environment variables and command-line arguments
        /// before Startup runs.
        /// </summary>
        public static IWebHostBuilder CreateWebHostBuilder(string[] args) =>
            WebHost.CreateDefaultBuilder(args)                
                .UseStartup<Startup>();
    }
}
