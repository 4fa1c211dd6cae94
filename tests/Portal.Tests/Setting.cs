using System.Collections.Generic;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Portal.Utilities;
using Stubs;

namespace Portal.Tests
{
    internal static class Setting
    {
        /// <summary>
        /// The program with one setting changed. appsettings.json would outweigh UseSetting, so the
        /// value goes in as the last configuration source.
        /// </summary>
        public static WebApplicationFactory<Program> With(this WebApplicationFactory<Program> factory, string key, string value) =>
            factory.WithWebHostBuilder(b => b.ConfigureAppConfiguration(c =>
                c.AddInMemoryCollection(new Dictionary<string, string> { [key] = value })));

        /// <summary>
        /// The connection string that the program's own DatabaseSettings holds when pointed at the
        /// SQL Server stand-in.
        /// </summary>
        public static string ConnectionStringFor(SqlServerStub server)
        {
            using var factory = new WebApplicationFactory<Program>().With("ConnectionString:DatabaseConnection",
                $"Server=127.0.0.1,{server.Port};Database=Portal;User Id=portal;Password=portal;Encrypt=False;Connect Timeout=5");
            return factory.Services.GetRequiredService<IOptions<DatabaseSettings>>().Value.DatabaseConnection;
        }
    }
}
