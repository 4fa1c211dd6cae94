/*
 * Options class that Startup binds from the ConnectionString configuration section, matching this
 * property by key name.
 */
namespace Portal.Utilities
{
    public class DatabaseSettings
    {
        public string DatabaseConnection { get; set; }
    }
}
