/*
 * Plain settings holder with two string properties, a configurations folder and a properties file
 * name.
 */
namespace LorviZa.Models
{
    public class AppConfig
    {
        public string ConfigurationsFolder { get; set; }

        public string AppPropertiesFileName { get; set; }
    }
}
