using System.Linq;

namespace LorviZa.Views.Pages.Projector
{
    public partial class ProjectorEdgeBlendingPanelOnsite
    {
        /// <summary>
        /// Edge-blending control mode (EbSetting.ControlMode) below the free-shape modes: 0 the
        /// simple edge-line mode without background image, 1 contents, 2 individual; 3 and up are
        /// the free-shape masks (ControlMode - 3), as the drawing code of this panel reads them.
        /// </summary>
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
    }
}
