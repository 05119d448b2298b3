/*
 * Receives host calls that place the scene gizmo and switch its projection. Each method acts on
 * ViewManager's SceneGizmo only when it exists and returns false when the payload has the wrong
 * type.
 */
using LorviZa.Model;
using UnityEngine;

namespace LorviZa.View3D
{
    public class GizmoLayoutMsg
    {
        public object SceneGizmoWpf(object point)
        {
            if (null != point && point is IIAVector2)
            {
                IIAVector2 pos = (IIAVector2)point;
                int i = 1;
                if (ViewManager.Instance.SceneGizmo != null)
                    ViewManager.Instance.SceneGizmo.Anchor = new Vector2(pos.X, pos.Y);
                // The layout is refreshed after the anchor changes so the gizmo is redrawn at its
                // new place. With no gizmo, both calls are skipped and true is still returned.
                ViewManager.Instance.SceneGizmo?.UpdateLayout();
                ViewManager.Instance.SceneGizmo?.DoSceneGizmo();
                return 1 == i ? true : false;
            }
            return false;
        }

        public object IsOrthographicWpf(object daties)
        {
            if (null != daties && daties is bool)
            {
                bool daite = (bool)daties;
                ViewManager.Instance.SceneGizmo?.SetOrthographic(daite);

                return true;
            }
            return false;
        }

    }
}
