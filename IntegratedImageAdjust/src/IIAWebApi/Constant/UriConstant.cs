/*
 * Builds a process-wide table of endpoint addresses from configuration, meant to be filled once at
 * startup. Initialize binds the configuration root to AppSettings through GetConfiguration, then
 * forms most URLs by appending a fixed path to the DB base URI and the MMCS service paths to the
 * MMCS URI. The playlist-control paths get no prefix. Only Initialize can set these properties;
 * before it runs, every string property reads as empty and Port reads as 0. APIFlag is separate: a
 * freely writable static status shared by the whole process.
 */
using IIAController;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using ProjectorSettingSimulator.ProjectorModel.Json;
using System;
using System.Collections.Concurrent;

namespace IIAWebApi.Constant
{
    public class UriConstant
    {
        public static void Initialize(IConfiguration config)
        {
            // No section name is passed, so binding starts at the configuration root, and
            // AppSettings properties match top-level keys such as AppConstants.
            var appSettings = GetConfiguration<AppSettings>(config);
            ASDevices = appSettings.AppConstants.Devices;

            var baseUrl = appSettings.AppConstants.DBUri?.TrimEnd('/') ?? "";

            GeoContentAreaUrl = baseUrl + "/api/geo/content-areas";
            CmsContentUrl = baseUrl + "/api/cms/contents";
            CmsPlayListUrl = baseUrl + "/api/cms/playlists";
            CmsPlayListContentsUrl = baseUrl + "/api/cms/content-playlist-links";

            // These playlist paths are stored without any base address, so a caller must join them
            // to a host itself.
            SetPlaylistUrl = "/ext/SP2/playlist/setPlaylist";
            LoopOnFmpUrl = "/ext/SP2/playlist/loop";
            PlayOnFmpUrl = "/ext/SP2/playlist/play";
            PauseOnFmpUrl = "/ext/SP2/playlist/pause";
            SeekOnFmpUrl = "/ext/SP2/playlist/seek";
            PreSeekOnFmpUrl = "/ext/SP2/playlist/preSeek";
            SkipOnFmpUrl = "/ext/SP2/playlist/skip";
            PreSkipOnFmpUrl = "/ext/SP2/playlist/preSkip";

            CmsMediaGroupUrl = baseUrl + "/api/cms/media-proc-groups";
            CmsTimeTablesUrl = baseUrl + "/api/cms/time-tables";
            CmsTimeTablesPlayListLinkUrl = baseUrl + "/api/cms/time-table-playlist-links";
            CmsMediaProcessUrl = baseUrl + "/api/cms/media-processors";
            GeoDisplayDevicesUrl = baseUrl + "/api/geo/display-devices";
            GeoCamerasUrl = baseUrl + "/api/geo/cameras";
            GeoDeleteAllContentAreas = baseUrl + "/api/geo/delete-all-content-areas";
            CmsScheduleUrl = baseUrl + "/api/cms/schedules";
            CmsScheduleWeekdayUrl = baseUrl + "/api/cms/schedule-weekdays";
            GeoCursorCoordinatesUrl = baseUrl + "/api/geo/cursor-coordinates";

            MMCSUser = appSettings.AppConstants.MMCSUser;
            MMCSPassword = appSettings.AppConstants.MMCSPassword;
            // MMCSUri is used untrimmed, so any trailing slash in configuration stays in these
            // four URIs. A null value concatenates as an empty string, leaving just the service
            // path.
            MMCSStartUri = appSettings.AppConstants.MMCSUri + "/EWS/AwsWebService.svc/MMCS_EWS/Start";
            MMCSEndUri = appSettings.AppConstants.MMCSUri + "/EWS/AwsWebService.svc/MMCS_EWS/End";
            MMCSDeviceIdListUri = appSettings.AppConstants.MMCSUri + "/EWS/AwsWebService.svc/MMCS_EWS/GetDeviceIdList";
            MMCSDeviceDetailUri = appSettings.AppConstants.MMCSUri + "/EWS/AwsWebService.svc/MMCS_EWS/GetDeviceDetail";

            ProjectorUri = baseUrl + "/api/projectors";
            AutoLayoutUri = baseUrl + "/api/sim/auto-layout-results";
            SIMDeleteDataAll = baseUrl + "/api/sim/delete-all-auto-layout";
            ProjectUri = baseUrl + "/api/projects";

            ValidateUser = baseUrl + "/api/system/validate-user";
            CmsContentPlayListLinkDeleteAll = baseUrl + "/api/cms/deleteall-content-playlist-links";
            // These three values are copied from configuration unchanged.
            ApplicationUrl = appSettings.AppConstants.ApplicationUrl;
            DefaultFolder = appSettings.AppConstants.DefaultFolder;
            Port = appSettings.AppConstants.Port;
        }
        public static ASDevices ASDevices { get; private set; }
        public static int Port { get; private set; }

        /// <summary>
        /// Creates a fresh T and narrows to sectionName only when one is given. Bind then fills the
        /// properties whose keys are present, and absent keys keep the defaults from T's
        /// constructor. A section name that does not exist yields an empty section, so T comes back
        /// at its defaults.
        /// </summary>
        public static T GetConfiguration<T>(IConfiguration config, string? sectionName = null) where T : new()
        {
            var setting = new T();
            if (!string.IsNullOrEmpty(sectionName))
            {
                config = config.GetSection(sectionName);
            }

            config.Bind(setting);

            return setting;
        }
        public static string GeoContentAreaUrl { get; private set; } = "";
        public static string CmsContentUrl { get; private set; } = "";
        public static string CmsPlayListUrl { get; private set; } = "";
        public static string CmsPlayListContentsUrl { get; private set; } = "";
        public static string SetPlaylistUrl { get; private set; } = "";
        public static string PlayOnFmpUrl { get; private set; } = "";
        public static string PauseOnFmpUrl { get; private set; } = "";
        public static string LoopOnFmpUrl { get; private set; } = "";
        public static string SeekOnFmpUrl { get; private set; } = "";
        public static string PreSeekOnFmpUrl { get; private set; } = "";
        public static string SkipOnFmpUrl { get; private set; } = "";
        public static string PreSkipOnFmpUrl { get; private set; } = "";
        public static string CmsMediaGroupUrl { get; private set; } = "";
        public static string CmsTimeTablesUrl { get; private set; } = "";
        public static string CmsTimeTablesPlayListLinkUrl { get; private set; } = "";
        public static string CmsMediaProcessUrl { get; private set; } = "";
        public static string GeoDisplayDevicesUrl { get; private set; } = "";
        public static string GeoCamerasUrl { get; private set; } = "";
        public static string GeoDeleteAllContentAreas { get; private set; } = "";
        public static string CmsScheduleUrl { get; private set; } = "";
        public static string CmsScheduleWeekdayUrl { get; private set; } = "";
        public static string GeoCursorCoordinatesUrl { get; private set; } = "";
        public static string MMCSUser { get; private set; } = "";
        public static string MMCSPassword { get; private set; } = "";
        public static string MMCSStartUri { get; private set; } = "";
        public static string MMCSEndUri { get; private set; } = "";
        public static string MMCSDeviceIdListUri { get; private set; } = "";
        public static string MMCSDeviceDetailUri { get; private set; } = "";
        public static string ProjectorUri { get; private set; } = "";
        public static string AutoLayoutUri { get; private set; } = "";
        public static string SIMDeleteDataAll { get; private set; } = "";
        public static string ProjectUri { get; private set; } = "";
        public static string ValidateUser { get; private set; } = "";
        public static string CmsContentPlayListLinkDeleteAll { get; private set; } = "";

        public static string ApplicationUrl { get; private set; } = "";
        public static string DefaultFolder { get; private set; } = "";
    }
    /// <summary>
    /// Status is public and writable with no locking, so every request thread reads and writes the
    /// same value.
    /// </summary>
    public class APIFlag
    {
        /// <summary>
        /// Starts at 0 until some caller assigns it.
        /// </summary>
        public static int Status { get; set; } = 0;
    }
}
