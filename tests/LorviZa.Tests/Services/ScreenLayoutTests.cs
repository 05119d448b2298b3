/*
 * Checks that IIAProjectorLayout and IIACameraLayout return an object only at the zero-based
 * position where it was placed, and null outside the counts the layout was given.
 */
using LorviZa.Service;
using Xunit;

namespace LorviZa.Tests.Services
{
    /// <summary>
    /// The projector and camera layouts that the auto adjustment (IIAService) walks to find the unit at
    /// each grid position. Pure managed code: no native library is loaded.
    /// </summary>
    public class ScreenLayoutTests
    {
        /// <summary>
        /// Arguments follow SetProjector's index order: vertical, horizontal, stack.
        /// </summary>
        private static IIAProjectorLayout Layout(int ver, int hor, int stack)
        {
            IIAProjectorLayout layout = new IIAProjectorLayout();
            layout.VerNum = ver;
            layout.HorNum = hor;
            layout.StackNum = stack;
            return layout;
        }

        [Fact]
        public void ProjectorPlacedAtAPositionIsFoundThereAndNowhereElse()
        {
            IIAProjectorLayout layout = Layout(2, 3, 2);
            IIAPjObject pj = new IIAPjObject("pj-1-2-1");

            layout.SetProjector(1, 2, 1, pj);

            Assert.Same(pj, layout.GetProjector(1, 2, 1));
            // NotSame checks only that this projector is absent there, not that the slot is empty.
            Assert.NotSame(pj, layout.GetProjector(1, 2, 0));
            Assert.NotSame(pj, layout.GetProjector(0, 2, 1));
        }

        [Fact]
        public void PositionOutsideTheLayoutGivesNoProjector()
        {
            IIAProjectorLayout layout = Layout(2, 3, 2);

            // A vertical index equal to VerNum (2), or a negative one, lies outside the layout.
            Assert.Null(layout.GetProjector(2, 0, 0));
            Assert.Null(layout.GetProjector(-1, 0, 0));
        }

        [Fact]
        public void ChangingALayoutSizeDropsTheProjectorsPlacedBefore()
        {
            IIAProjectorLayout layout = Layout(1, 2, 1);
            IIAPjObject pj = new IIAPjObject("pj");
            layout.SetProjector(0, 1, 0, pj);

            // Widening from 2 to 3 columns is expected to drop the earlier placement at (0, 1, 0).
            layout.HorNum = 3;

            Assert.NotSame(pj, layout.GetProjector(0, 1, 0));
        }

        [Fact]
        public void CameraPlacedAtAPositionIsFoundThere()
        {
            IIACameraLayout layout = new IIACameraLayout();
            layout.VerNum = 2;
            layout.HorNum = 3;
            IIACamObject cam = new IIACamObject();

            layout.SetCamera(1, 2, cam);

            Assert.Same(cam, layout.GetCamera(1, 2));
            // Row 2 is outside a layout with VerNum 2.
            Assert.Null(layout.GetCamera(2, 0));
        }
    }
}
