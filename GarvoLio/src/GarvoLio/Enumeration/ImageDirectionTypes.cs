/*
 * Lists image orientations as fixed integer values. The first four have notes: landscape, flipped
 * landscape, and two portrait turns told apart by whether the device sits on top of or under the
 * projector. The later members run from 4 to 33 and have no notes on their meaning.
 */
namespace GarvoLio.Enumeration
{
    public enum ImageDirectionTypes
    {
        Landscape = 0,              //0:横向き
        Landscape_Flipped = 1,      //1:横反転
        Portrait_Clockwise = 2,     //2:縦向き(プロジェクター上に設置時)
        Portrait_Counterclockwise = 3, //3:縦向き(プロジェクター下に設置時)
        // Names that callers in the other projects use, where no member above means the same
        BACK_CEILING_FLIP = 4,
        /// <summary>
        /// Each value is set explicitly, so reordering these lines keeps every number.
        /// </summary>
        BACK_DOWN_FLIP = 5,
        Back = 6,
        Bottom = 7,
        CEILING = 8,
        CEILING_REAR = 9,
        DEFORMATED = 10,
        FLIP = 11,
        FLIP_LEFT = 12,
        FLIP_RIGHT = 13,
        FRONT = 14,
        FRONT_CEILING_FLIP = 15,
        FRONT_DOWN_FLIP = 16,
        HORIZONTAL_MIRROR_IMAGE = 17,
        Horizontal = 18,
        HorzizontalRotation = 19,
        LEFT_LANDSCAPE = 20,
        Left = 21,
        LeftSide = 22,
        REAR = 23,
        RIGHT_LANDSCAPE = 24,
        ROTATE = 25,
        Reverse = 26,
        Right = 27,
        RightSide = 28,
        TILTED = 29,
        Top = 30,
        VERTICAL = 31,
        VERTICALANDHORIZONTAL = 32,
        VerticalRotation = 33,
    }
}
