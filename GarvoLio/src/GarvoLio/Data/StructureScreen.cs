/*
 * A screen structure on StructurePrefabBase: width, height and diagonal, horizontal and vertical
 * circle radii, unit, aspect ratio, horizontal and vertical screen types, two flags and a
 * see-through mode. Each property reads and writes only its own field, so changing Width does not
 * update Height or Diagonal, and callers that need them consistent must set each one.
 */
using System;
using LorviZa.Model;
namespace GarvoLio.Data
{
    [Serializable]
    public class StructureScreen : StructurePrefabBase
    {
        private StructureTypes structureType;

        /// <summary>
        /// Width 5.0 and height 2.5 give a starting width-to-height ratio of 5.0 / 2.5 = 2.0.
        /// </summary>
        private float width = 5.0f;

        private float height = 2.5f;

        /// <summary>
        /// Diagonal starts at 100.0 and is stored on its own; no code here computes it from Width
        /// and Height.
        /// </summary>
        private float diagonal = 100.0f;

        /// <summary>
        /// IsAspectRatio starts false, while IsWidthByHeight starts true.
        /// </summary>
        private bool isAspectRatio;

        /// <summary>
        /// Both circle radii start at 5.0 and are independent of Width and Height.
        /// </summary>
        private float horCircleRadius = 5.0f;

        private float verCircleRadius = 5.0f;

        /// <summary>
        /// Unit, AspectRatio, both screen types and SeeThroughMode have no initializers, so each
        /// starts at its enum's zero value.
        /// </summary>
        private ScreenUnit unit;

        private ScreenAspectRatio aspectRatio;

        private ScreenHorVerScreenType screenHorScreenType;

        private ScreenHorVerScreenType screenVerScreenType;

        private bool isWidthByHeight = true;

        private ScreenSeeThroughMode seeThroughMode;

        public override StructureTypes StructureType
        {
            get
            {
                return structureType;
            }
        }

        public float Width
        {
            get
            {
                return width;
            }
            set
            {
                width = value;
            }
        }

        public float Height
        {
            get
            {
                return height;
            }
            set
            {
                height = value;
            }
        }

        public float HorCircleRadius
        {
            get
            {
                return horCircleRadius;
            }
            set
            {
                horCircleRadius = value;
            }
        }

        public float VerCircleRadius
        {
            get
            {
                return verCircleRadius;
            }
            set
            {
                verCircleRadius = value;
            }
        }

        public float Diagonal
        {
            get
            {
                return diagonal;
            }
            set
            {
                diagonal = value;
            }
        }

        public ScreenUnit Unit
        {
            get
            {
                return unit;
            }
            set
            {
                unit = value;
            }
        }

        public ScreenAspectRatio AspectRatio
        {
            get
            {
                return aspectRatio;
            }
            set
            {
                aspectRatio = value;
            }
        }

        public ScreenHorVerScreenType ScreenHorScreenType
        {
            get
            {
                return screenHorScreenType;
            }
            set
            {
                screenHorScreenType = value;
            }
        }

        public ScreenHorVerScreenType ScreenVerScreenType
        {
            get
            {
                return screenVerScreenType;
            }
            set
            {
                screenVerScreenType = value;
            }
        }

        /// <summary>
        /// IsWidthByHeight is a plain flag here; setting it changes no size.
        /// </summary>
        public bool IsWidthByHeight
        {
            get
            {
                return isWidthByHeight;
            }
            set
            {
                isWidthByHeight = value;
            }
        }

        public bool IsAspectRatio
        {
            get
            {
                return isAspectRatio;
            }
            set
            {
                isAspectRatio = value;
            }
        }

        public ScreenSeeThroughMode SeeThroughMode
        {
            get
            {
                return seeThroughMode;
            }
            set
            {
                seeThroughMode = value;
            }
        }
    }
}
