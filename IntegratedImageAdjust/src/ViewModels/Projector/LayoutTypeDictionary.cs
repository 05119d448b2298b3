/*
 * Holds fixed lookup tables that the static constructor builds once: three maps from a (row, col)
 * pair to one or more (next_row, next_col, direction) entries, and one map from an integer to
 * (camRow, camCol) pairs. Nothing is computed at run time. Readers take values straight from the
 * public static dictionaries, so every reader shares the same dictionary and list objects, and a
 * change made through one reference is seen by all. Past the first few small grids, keys come in
 * mirror pairs: (r, c) tagged "Horizontal" sits beside (c, r) tagged "Vertical" with the same next
 * pair. Keys outside the listed ranges are absent, so use TryGetValue or ContainsKey before
 * indexing, or the indexer throws KeyNotFoundException.
 */
using System.Collections.Generic;

namespace LorviZa.ViewModels.Projector
{
    /// <summary>
    /// The class has no lookup methods, so callers index the dictionaries themselves and choose
    /// which table to read.
    /// </summary>
    public class LayoutTypeDictionary
    {
        /// <summary>
        /// Keys cover every pair up to 4 by 4, plus every pair with one side from 1 to 4 and the
        /// other from 5 to 19. A key such as (5, 5) or (20, 1) has no entry. Most keys map to one
        /// entry. (1, 3), (2, 3), (3, 3), (3, 4), (4, 3) and (4, 4) each hold two, one tagged
        /// "Horizontal" and one tagged "Vertical".
        /// </summary>
        public static Dictionary<(int row, int col), List<(int next_row, int next_col, string direction)>> CameraLimitsNormal = [];
        /// <summary>
        /// Keys run from (5..18, 1..4) and their mirrors (1..4, 5..18), and each maps to exactly
        /// one entry. No key has both sides at 4 or less, so a small grid such as (3, 2) finds
        /// nothing here.
        /// </summary>
        public static Dictionary<(int row, int col), List<(int next_row, int next_col, string direction)>> CameraLimits360deg = [];
        /// <summary>
        /// Covers only keys whose product row * col is at most 6, and has no (1, 1) entry. In every
        /// entry, next_row and next_col both equal that product.
        /// </summary>
        public static Dictionary<(int row, int col), List<(int next_row, int next_col, string direction)>> CameraLimits1by1 = [];
        /// <summary>
        /// Keyed by a single integer from 1 to 6, not by a grid pair. Each list holds exactly one
        /// (camRow, camCol) pair.
        /// </summary>
        public static Dictionary<int, List<(int camRow, int camCol)>> FMPCameraLimitsNormal = [];
        /// <summary>Layout type (ContentsOutlineObject.LayoutType) of the 360-degree setups.</summary>
        public const int LayoutType360deg = 1;
        /// <summary>Layout type of the one-camera-per-unit setups.</summary>
        public const int LayoutType1by1 = 2;

        /// <summary>
        /// Sets nothing, because all tables live in static fields; an instance carries no state of
        /// its own.
        /// </summary>
        public LayoutTypeDictionary()
        {
        }
        /// <summary>
        /// Runs once, before the first use of any static field or the first instance is created.
        /// The field initializers have already created the empty dictionaries, which is why Add can
        /// be called directly. Add throws on a duplicate key. An exception here would make every
        /// later access to the type fail with TypeInitializationException, so each key must appear
        /// only once per table. Reading the two constants does not run this constructor, because
        /// constants are compiled into the code that uses them.
        /// </summary>
        static LayoutTypeDictionary()
        {
            // For grids up to 4 by 4, the next pair follows no single formula and must be read
            // entry by entry. For example, (1, 1), (2, 1) and (2, 2) give (1, 1), but (1, 2) gives
            // the same pair tagged "Vertical".
            CameraLimitsNormal.Add((1, 1), [ (1, 1, "Horizontal") ]);
            CameraLimitsNormal.Add((2, 1), [ (1, 1, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 2), [ (1, 1, "Vertical") ]);
            CameraLimitsNormal.Add((2, 2), [ (1, 1, "Horizontal") ]);
            // (3, 1) and (3, 2) both give (1, 2), one more in next_col than the (1, 1) of the
            // 2-row keys.
            CameraLimitsNormal.Add((3, 1), [ (1, 2, "Horizontal") ]);
            CameraLimitsNormal.Add((3, 2), [ (1, 2, "Horizontal") ]);
            // This is the first key with two entries, so a lookup of (1, 3) returns a list of
            // length 2. Code that reads only the first element would miss the "Vertical" entry.
            CameraLimitsNormal.Add((1, 3), [ (1, 1, "Horizontal"), (2, 2, "Vertical") ]);
            CameraLimitsNormal.Add((2, 3), [ (1, 1, "Horizontal"), (2, 2, "Vertical") ]);
            CameraLimitsNormal.Add((3, 3), [ (1, 2, "Horizontal"), (2, 2, "Vertical") ]);
            // Row 4 with 1 or 2 columns gives (1, 3). Adding columns keeps that "Horizontal" entry
            // and adds a "Vertical" one: (2, 2) at 3 columns and (2, 3) at 4.
            CameraLimitsNormal.Add((4, 1), [ (1, 3, "Horizontal") ]);
            CameraLimitsNormal.Add((4, 2), [ (1, 3, "Horizontal") ]);
            CameraLimitsNormal.Add((4, 3), [ (1, 3, "Horizontal"), (2, 2, "Vertical") ]);
            CameraLimitsNormal.Add((4, 4), [ (1, 3, "Horizontal"), (2, 3, "Vertical") ]);
            CameraLimitsNormal.Add((1, 4), [ (1, 3, "Vertical") ]);
            CameraLimitsNormal.Add((2, 4), [ (1, 3, "Vertical") ]);
            CameraLimitsNormal.Add((3, 4), [ (1, 2, "Horizontal"), (2, 3, "Vertical") ]);
            // From 5 onward, the long side alone decides the value. Rows 5 to 19 with 1 to 4
            // columns share one next pair per row, tagged "Horizontal". Each is mirrored by (col,
            // row), tagged "Vertical", with the same next pair, not swapped. Long sides 5, 6 and 7
            // give (2, 4), (2, 5) and (2, 6).
            CameraLimitsNormal.Add((5, 1), [ (2, 4, "Horizontal") ]);
            CameraLimitsNormal.Add((5, 2), [ (2, 4, "Horizontal") ]);
            CameraLimitsNormal.Add((5, 3), [ (2, 4, "Horizontal") ]);
            CameraLimitsNormal.Add((5, 4), [ (2, 4, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 5), [ (2, 4, "Vertical") ]);
            CameraLimitsNormal.Add((2, 5), [ (2, 4, "Vertical") ]);
            CameraLimitsNormal.Add((3, 5), [ (2, 4, "Vertical") ]);
            CameraLimitsNormal.Add((4, 5), [ (2, 4, "Vertical") ]);
            CameraLimitsNormal.Add((6, 1), [ (2, 5, "Horizontal") ]);
            CameraLimitsNormal.Add((6, 2), [ (2, 5, "Horizontal") ]);
            CameraLimitsNormal.Add((6, 3), [ (2, 5, "Horizontal") ]);
            CameraLimitsNormal.Add((6, 4), [ (2, 5, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 6), [ (2, 5, "Vertical") ]);
            CameraLimitsNormal.Add((2, 6), [ (2, 5, "Vertical") ]);
            CameraLimitsNormal.Add((3, 6), [ (2, 5, "Vertical") ]);
            CameraLimitsNormal.Add((4, 6), [ (2, 5, "Vertical") ]);
            CameraLimitsNormal.Add((7, 1), [ (2, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((7, 2), [ (2, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((7, 3), [ (2, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((7, 4), [ (2, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 7), [ (2, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 7), [ (2, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 7), [ (2, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 7), [ (2, 6, "Vertical") ]);
            // By long side, 8 to 10 give (3, 6), 11 to 13 give (4, 6), and 14 to 16 give (5, 6).
            // So next_col stays at 6 while next_row rises by one every three sizes. For example,
            // (12, 3) falls in 11 to 13 and yields (4, 6, "Horizontal").
            CameraLimitsNormal.Add((8, 1), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((8, 2), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((8, 3), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((8, 4), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 8), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 8), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 8), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 8), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((9, 1), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((9, 2), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((9, 3), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((9, 4), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 9), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 9), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 9), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 9), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((10, 1), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((10, 2), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((10, 3), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((10, 4), [ (3, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 10), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 10), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 10), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 10), [ (3, 6, "Vertical") ]);
            CameraLimitsNormal.Add((11, 1), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((11, 2), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((11, 3), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((11, 4), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 11), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 11), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 11), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 11), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((12, 1), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((12, 2), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((12, 3), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((12, 4), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 12), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 12), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 12), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 12), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((13, 1), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((13, 2), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((13, 3), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((13, 4), [ (4, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 13), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 13), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 13), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 13), [ (4, 6, "Vertical") ]);
            CameraLimitsNormal.Add((14, 1), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((14, 2), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((14, 3), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((14, 4), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 14), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 14), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 14), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 14), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((15, 1), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((15, 2), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((15, 3), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((15, 4), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 15), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 15), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 15), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 15), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((16, 1), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((16, 2), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((16, 3), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((16, 4), [ (5, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 16), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 16), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 16), [ (5, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 16), [ (5, 6, "Vertical") ]);
            // Long sides 17 to 19 reach (6, 6), the largest next pair in this table. 19 is the
            // last long side listed, so (20, 1) has no entry.
            CameraLimitsNormal.Add((17, 1), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((17, 2), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((17, 3), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((17, 4), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 17), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 17), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 17), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 17), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((18, 1), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((18, 2), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((18, 3), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((18, 4), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 18), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 18), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 18), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 18), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((19, 1), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((19, 2), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((19, 3), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((19, 4), [ (6, 6, "Horizontal") ]);
            CameraLimitsNormal.Add((1, 19), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((2, 19), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((3, 19), [ (6, 6, "Vertical") ]);
            CameraLimitsNormal.Add((4, 19), [ (6, 6, "Vertical") ]);

            // Same mirrored layout as the normal table, but the long side starts at 5 and ends at
            // 18. Long side 5 gives (3, 5), and 6 to 9 give (3, 6).
            CameraLimits360deg.Add((5, 1), [ (3, 5, "Horizontal") ]);
            CameraLimits360deg.Add((5, 2), [ (3, 5, "Horizontal") ]);
            CameraLimits360deg.Add((5, 3), [ (3, 5, "Horizontal") ]);
            CameraLimits360deg.Add((5, 4), [ (3, 5, "Horizontal") ]);
            CameraLimits360deg.Add((1, 5), [ (3, 5, "Vertical") ]);
            CameraLimits360deg.Add((2, 5), [ (3, 5, "Vertical") ]);
            CameraLimits360deg.Add((3, 5), [ (3, 5, "Vertical") ]);
            CameraLimits360deg.Add((4, 5), [ (3, 5, "Vertical") ]);
            // For the same long side, this table often gives a larger next pair than the normal
            // one. Here 6 gives (3, 6), while the normal table gives (2, 5).
            CameraLimits360deg.Add((6, 1), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((6, 2), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((6, 3), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((6, 4), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 6), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 6), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 6), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 6), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((7, 1), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((7, 2), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((7, 3), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((7, 4), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 7), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 7), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 7), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 7), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((8, 1), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((8, 2), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((8, 3), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((8, 4), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 8), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 8), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 8), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 8), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((9, 1), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((9, 2), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((9, 3), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((9, 4), [ (3, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 9), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 9), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 9), [ (3, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 9), [ (3, 6, "Vertical") ]);
            // Long sides 10 to 12 give (4, 6) and 13 to 15 give (5, 6). Each band starts one size
            // earlier than in the normal table, whose bands are 11 to 13 and 14 to 16.
            CameraLimits360deg.Add((10, 1), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((10, 2), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((10, 3), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((10, 4), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 10), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 10), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 10), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 10), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((11, 1), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((11, 2), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((11, 3), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((11, 4), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 11), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 11), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 11), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 11), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((12, 1), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((12, 2), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((12, 3), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((12, 4), [ (4, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 12), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 12), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 12), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 12), [ (4, 6, "Vertical") ]);
            CameraLimits360deg.Add((13, 1), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((13, 2), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((13, 3), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((13, 4), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 13), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 13), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 13), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 13), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((14, 1), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((14, 2), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((14, 3), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((14, 4), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 14), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 14), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 14), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 14), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((15, 1), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((15, 2), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((15, 3), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((15, 4), [ (5, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 15), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 15), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 15), [ (5, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 15), [ (5, 6, "Vertical") ]);
            // Long sides 16 to 18 give (6, 6), the largest pair here. No key in this table has a
            // side of 19.
            CameraLimits360deg.Add((16, 1), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((16, 2), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((16, 3), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((16, 4), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 16), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 16), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 16), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 16), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((17, 1), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((17, 2), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((17, 3), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((17, 4), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 17), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 17), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 17), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 17), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((18, 1), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((18, 2), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((18, 3), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((18, 4), [ (6, 6, "Horizontal") ]);
            CameraLimits360deg.Add((1, 18), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((2, 18), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((3, 18), [ (6, 6, "Vertical") ]);
            CameraLimits360deg.Add((4, 18), [ (6, 6, "Vertical") ]);

            // Both next values equal row * col. So (2, 1) becomes (2, 2), and (4, 1) becomes (4,
            // 4).
            CameraLimits1by1.Add((2, 1), [ (2, 2, "Horizontal") ]);
            CameraLimits1by1.Add((1, 2), [ (2, 2, "Vertical") ]);
            // (2, 2) is the only square key and the only key with two entries: the same (4, 4)
            // pair under both "Horizontal" and "Vertical".
            CameraLimits1by1.Add((2, 2), [ (4, 4, "Horizontal"), (4, 4, "Vertical") ]);
            CameraLimits1by1.Add((3, 1), [ (3, 3, "Horizontal") ]);
            // (3, 2) and (2, 3) both give 3 * 2 = 6, the same (6, 6) that (6, 1) and (1, 6) give,
            // so different grids can share one result.
            CameraLimits1by1.Add((3, 2), [ (6, 6, "Horizontal") ]);
            CameraLimits1by1.Add((1, 3), [ (3, 3, "Vertical") ]);
            CameraLimits1by1.Add((2, 3), [ (6, 6, "Vertical") ]);
            CameraLimits1by1.Add((4, 1), [ (4, 4, "Horizontal") ]);
            CameraLimits1by1.Add((1, 4), [ (4, 4, "Vertical") ]);
            CameraLimits1by1.Add((5, 1), [ (5, 5, "Horizontal") ]);
            CameraLimits1by1.Add((1, 5), [ (5, 5, "Vertical") ]);
            CameraLimits1by1.Add((6, 1), [ (6, 6, "Horizontal") ]);
            CameraLimits1by1.Add((1, 6), [ (6, 6, "Vertical") ]);

            // Keys 1 and 2 both give (1, 1). For each key k from 2 upward, the pair is (1, k - 1),
            // so 6 gives (1, 5). Keys 0 and 7 have no entry.
            FMPCameraLimitsNormal.Add(1, [ (1,1) ]);
            FMPCameraLimitsNormal.Add(2, [ (1,1) ]);
            FMPCameraLimitsNormal.Add(3, [ (1,2) ]);
            FMPCameraLimitsNormal.Add(4, [ (1,3) ]);
            FMPCameraLimitsNormal.Add(5, [ (1,4) ]);
            FMPCameraLimitsNormal.Add(6, [ (1,5) ]);
        }
    }
}
