/*
 * Holds one static table that maps string keys to page types in LorviZa.Views.Pages. Callers look
 * up a type by key; nothing in this file creates a page from it.
 */
namespace LorviZa.ViewModels.Common
{
    using System;
    using System.Collections.Generic;
    using LorviZa.Views.Pages;
    using LorviZa.Views.Pages.Object.Structure;
    using LorviZa.Views.Pages.Projector;
    using LorviZa.Views.Pages.Object.Device;
    using LorviZa.Views.Pages.Object.Light;
    using LorviZa.Views.Pages.Object.Scene;
    using LorviZa.Views.Pages.Object.LedDisplay;
    using LorviZa.Views.Pages.Object.Stage;
    using LorviZa.Views.Pages.Object.Dimension;
    using LorviZa.Views.Pages.Object.Device.FMP;
    using LorviZa.Views.Pages.FMP;
    using LorviZa.Views.Pages.Contents;
    using LorviZa.Views.Pages.LED;
    using LorviZa.Views.Pages.MultiControl;
    using LorviZa.Views.Pages.Object.Collection;

    /// <summary>
    /// Several keys map to the same type, so the table cannot be read in reverse. For example
    /// "ProjectorSetting", "Projector2D" and "ProjectorSetting2D" all give ProjectorSettingPage,
    /// and "CamInfo", "Camera", "CamInfo2D" and "Camera2D" all give CameraSettings. The dictionary
    /// uses the default ordinal comparer, so keys are case-sensitive and "camera" does not match. A
    /// key that is not listed makes the indexer throw KeyNotFoundException, while TryGetValue
    /// returns false.
    /// </summary>
    public static class PageDictionary
    {
        /// <summary>
        /// Gets the PageTypeMapping
        /// </summary>
        public static readonly Dictionary<string, Type> PageTypeMapping = new Dictionary<string, Type>
        {
            { "ProjectorSetting", typeof(ProjectorSettingPage) },
            { "Projector2D", typeof(ProjectorSettingPage) },
            { "ProjectorSetting2D", typeof(ProjectorSettingPage) },
            { "Projector", typeof(Projector3DSimSettingPage) },
            { "CamInfo", typeof(CameraSettings) },
            { "Camera", typeof(CameraSettings) },
            { "EmptyPage", typeof(EmptyPage) },
            { "Fmp", typeof(MediaProcSettingsPage) },
            { "FmpOutput", typeof(Fmp3DSimRootPanel) },
            { "ContentsOutline", typeof(ContentAreaSettingPage) },
            { "ContentsOutlineFMP", typeof(ContentAreaSettingPage) },
            { "ContentsOutlineProjector", typeof(ContentAreaProjectorSettingPage) },
            { "Structure", typeof(StructureSettingPage) },
            { "LedHub", typeof(LEDRootPanel) },
            { "ContentsSimAdjust", typeof(ContentsSimAutoAdjustPanel) },
            { "ContentsFmpSimAdjust", typeof(ContentsFmpSimAutoAdjustPanel) },
            { "ContentPjAutoAdjust", typeof(ContentAreaProjectorSettingPage) },
            { "ContentFMPAutoAdjust", typeof(ContentAreaSettingPage) },
            { "CamInfo2D", typeof(CameraSettings) },
            { "Camera2D", typeof(CameraSettings) },
            { "Fmp2D", typeof(FmpDeviceRightPanel) },
            { "FmpOutput2D", typeof(FMPRootPanel) },
            { "ContentsOutline2D", typeof(ContentsDeviceRightPanel) },
            { "ContentsOutlineProjector2D", typeof(ContentsDeviceProjectorRightPanel) },
            { "ContentsAdjust2D", typeof(ContentsAutoAdjustPanel) },
            { "ContentsAdjustProjector2D", typeof(ProjectorContentsAutoAdjustPanel) },
            { "LedHub2D", typeof(LEDRootPanel) },
            { "Stage", typeof(StageSettingsPage) },
            { "Light", typeof(LightSettingsPage) },
            { "Scene", typeof(SceneSettingsPage) },
            { "Camera3D", typeof(LorviZa.Views.Pages.Object.Device.Camera3DSimSettingPage) },
            { "LedDisplay", typeof(LedDisplaySettingsPage) },
            { "MultiSetting", typeof(MultiControlSettingPage) },
            { "Dimension", typeof(DimensionSettingsPage) },
            { "Collection", typeof(CollectionSettingsPage) }
        };
    }
}
