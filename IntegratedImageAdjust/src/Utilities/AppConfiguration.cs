/*
 * Builds a default .NET generic host once, binds its configuration onto an AppSettings object, and
 * exposes the bound values and the derived service endpoint URLs as static properties. The static
 * constructor runs on first access to any member, so all values are fixed from then on. Each
 * endpoint is the DB base URI joined with a fixed path, and GetConfiguration is the generic binder
 * the constructor uses.
 */
using IIAWebApi.Constant;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SharpCompress.Common;

namespace LorviZa.Utilities
{
    public static class AppConfiguration
    {
        private static IConfiguration _configuration;

        public static string VssWebUri { get; private set; } = "";
        public static string DBUri {get; private set;} =  "";
        public static string VssProjectDbUrl { get; private set; } = "";
        public static string GetUploadPresignedUrl { get; private set; } = "";
        public static string GetDownloadPresignedUrl { get; private set; } = "";
        public static string LoginUrl { get; private set; } = "";
        public static string DeleteProjectAllSourceUrl { get; private set; } = "";
        public static string GetStorageInfoUrl { get; private set; } = "";
        public static string ServicePassword { get; private set; } = "";


        static AppConfiguration()
        {
            if (_configuration == null)
            {
                // The default host builder loads appsettings files, environment variables and
                // command-line arguments; only its IConfiguration is kept, and the host itself is
                // not stored.
                _configuration = Host.CreateDefaultBuilder().Build().Services.GetRequiredService<IConfiguration>();
                var config = AppConfiguration.GetConfiguration<AppSettings>(_configuration);
                var devices = config.AppConstants.Devices;
                VssWebUri = config.AppConfig.VssWebUri;
                DBUri = config.AppConstants.DBUri;
                ServicePassword = config.AppConstants.ServicePassword;
                VssProjectDbUrl = DBUri + "/api/vss-project";
                GetStorageInfoUrl = DBUri + "/api/vss-project/storage-info";
                GetUploadPresignedUrl = DBUri + "/api/aws-bucket-project/get-upload-presigned";
                GetDownloadPresignedUrl = DBUri + "/api/aws-bucket-project/get-download-presigned";
                DeleteProjectAllSourceUrl = DBUri + "/api/projects/delete-all-source";
                LoginUrl = DBUri + "/api/system/login";
            }
        }

        public static IConfiguration Instance
        {
            get { return _configuration; }
        }


        /// <summary>
        /// Binds the whole configuration, or only the named section when sectionName is non-empty,
        /// onto a fresh T; keys with no matching property leave T's defaults in place.
        /// </summary>
        public static T GetConfiguration<T>(IConfiguration config, string sectionName = null) where T : new()
        {
            T appSettings = new T();
            if (!string.IsNullOrEmpty(sectionName))
            {
                config = config.GetSection(sectionName);
            }

            config.Bind(appSettings);
            return appSettings;
        }
    }


}
