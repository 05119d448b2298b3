using System;
using System.Linq;
using LorviZa.Common.CommonEnum;
using LorviZa.Controls;
using LorviZa.Controller;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorEdgeBlendingPanelOnsite
    {
        /// <summary>
        /// Edge-blending control mode (EbSetting.ControlMode) below the free-shape modes: 0 the
        /// simple edge-line mode without background image, 1 contents, 2 individual; 3 and up are
        /// the free-shape masks (ControlMode - 3), as the drawing code of this panel reads them.
        /// </summary>
        /// <summary>
        /// Whether the projector is told which black-level adjustment point is selected (the
        /// view model's marker check box).
        /// </summary>
        public void SetBlackLevelMarkerShow(bool show)
        {
            _isBlackLevelMarkerShow = show;
        }

        private enum ProjectorEdgeBlendingControlMode
        {
            EdgeLine = 0,
            EdgeContents = 1,
            EdgeIndividual = 2,
        }
            /// <summary>
        /// Puts the LeftBorderBlack3 marker back where the left black-border curve crosses the
        /// canvas's vertical centre, as the black-border drag code places it.
        /// </summary>
        public void MoveLeftBorderBlack3()
        {
            var point = _anchorPointList.Where(o => o.Tag.Equals("LeftBorderBlack3")).Single();
            point.X = _bezierLineLeftBorderBlack.GetPoint(false, _canvas.Height / 2).X;
            point.Y = _bezierLineLeftBorderBlack.GetPoint(false, _canvas.Height / 2).Y;
            point.Move();
        }

        public void MoveUpperBorderBlack3()
        {
            var point = _anchorPointList.Where(o => o.Tag.Equals("UpperBorderBlack3")).Single();
            point.X = _bezierLineUpperBorderBlack.GetPoint(true, _canvas.Width / 2).X;
            point.Y = _bezierLineUpperBorderBlack.GetPoint(true, _canvas.Width / 2).Y;
            point.Move();
        }

        public void MoveRightBorderBlack3()
        {
            var point = _anchorPointList.Where(o => o.Tag.Equals("RightBorderBlack3")).Single();
            point.X = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).X;
            point.Y = _bezierLineRightBorderBlack.GetPoint(false, _canvas.Height / 2).Y;
            point.Move();
        }

        public void MoveLowerBorderBlack3()
        {
            var point = _anchorPointList.Where(o => o.Tag.Equals("LowerBorderBlack3")).Single();
            point.X = _bezierLineLowerBorderBlack.GetPoint(true, _canvas.Width / 2).X;
            point.Y = _bezierLineLowerBorderBlack.GetPoint(true, _canvas.Width / 2).Y;
            point.Move();
        }
        /// <summary>
        /// 判断黑边不能超过设定值: limits the shift of a judged move so that the frame's black border
        /// stays between its own canvas edge and the opposite black border, the bounds the
        /// MidpointMovedFor*BorderBlack methods clamp at. The panel holds no other limit value, so
        /// with isInit set (a user edit) the variation is returned unchanged.
        /// </summary>
        private double UnLinkMidpointMovedChanged(EdgeBlendingFrameType frame, double variation, bool isInit)
        {
            if (isInit)
            {
                return variation;
            }
            bool horizontal = frame == EdgeBlendingFrameType.LeftFrame || frame == EdgeBlendingFrameType.RightFrame;
            bool nearEdge = frame == EdgeBlendingFrameType.LeftFrame || frame == EdgeBlendingFrameType.UpperFrame;
            string opposite = frame switch { EdgeBlendingFrameType.LeftFrame => "Right", EdgeBlendingFrameType.RightFrame => "Left", EdgeBlendingFrameType.UpperFrame => "Lower", _ => "Upper" };
            Func<string, double> pos = tag => { AnchorPoint p = _anchorPointList.Single(o => o.Tag.Equals(tag)); return horizontal ? p.X : p.Y; };
            string own = frame.ToString().Replace("Frame", "");
            double own1 = pos(own + "BorderBlack1"), own2 = pos(own + "BorderBlack2");
            double opp1 = pos(opposite + "BorderBlack1"), opp2 = pos(opposite + "BorderBlack2");
            double low = (nearEdge ? 0d : Math.Max(opp1, opp2)) - Math.Min(own1, own2);
            double high = (nearEdge ? Math.Min(opp1, opp2) : (horizontal ? _canvas.Width : _canvas.Height)) - Math.Max(own1, own2);
            return Math.Max(low, Math.Min(high, variation));
        }

        /// <summary>
        /// Free-shape modes (ControlMode 3 and up) show the stored free-shape mask of the edge-blending
        /// tab: eb_freeshape{ControlMode - 3}.png is copied onto the panel image (ImagePath), which
        /// SetBackgroundImage then shows, as the edge-blending page does after a free-shape upload.
        /// </summary>
        private void ShowEBFreeShape()
        {
            ShowFreeShapeImage($"eb_freeshape{_ebAdjustData.EbSetting.ControlMode - 3}.png");
        }

        /// <summary>
        /// The black-level tab's counterpart of ShowEBFreeShape: bl_freeshape{ControlMode - 3}.png.
        /// </summary>
        private void ShowBLFreeShape()
        {
            ShowFreeShapeImage($"bl_freeshape{_ebAdjustData.EbSetting.ControlMode - 3}.png");
        }

        private void ShowFreeShapeImage(string fileName)
        {
            string objectSpace = ProjectManager.GetInstance().GetObjectSpace(_projectorObject);
            if (System.IO.File.Exists(objectSpace + fileName))
            {
                System.IO.File.Copy(objectSpace + fileName, objectSpace + _ebAdjustData.ImagePath, true);
            }
        }
    }
}
