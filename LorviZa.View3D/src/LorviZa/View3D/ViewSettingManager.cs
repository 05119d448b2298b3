/*
 * Lazily created singleton holding the current view settings; assigning ViewSetting pushes edit
 * mode and list-name visibility to every entity and switches the scene gizmo between perspective
 * and orthographic.
 */
using UnityEngine;

namespace LorviZa.View3D
{
    public class ViewSettingManager
    {
        private static ViewSettingManager _instance;

        public static ViewSettingManager Instance => getInstance();

        private static ViewSettingManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new ViewSettingManager();
            }
            return _instance;
        }

        private GarvoLio.Data.ViewSettingObject _viewSetting;

        /// <summary>
        /// Refresh runs on every assignment, so the value must be non-null.
        /// </summary>
        public GarvoLio.Data.ViewSettingObject ViewSetting { get => _viewSetting; 
            set
            {
                _viewSetting = value;
                Refresh();
            }
        }

        public void Init()
        {
        }

        public void Tick()
        {
        }

        public void Release()
        {
        }

        /// <summary>
        /// Can be called on its own to push the current settings again; any ViewMode other than the
        /// two handled values falls back to perspective.
        /// </summary>
        public void Refresh()
        {
            EntityManager.Instance.EntityList?.ForEach(e => 
            {
                e.EditModeChange(_viewSetting.EditMode);
                e.ShowListName(_viewSetting.ShowListName);
            });

            bool orthographic = false;
            switch (_viewSetting.ViewMode)
            {
                case Model.ViewModeType.Perspective:
                    orthographic = false;
                    break;
                case Model.ViewModeType.Orthographic:
                    orthographic = true;
                    break;
            }

            ViewManager.Instance.SceneGizmo?.SetOrthographic(orthographic);
        }
    }
}
