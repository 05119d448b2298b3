/*
 * Holds one polygon record read from JSON: a screen area id, point lists nested three deep and an
 * integer value array.
 */
using System.Collections.Generic;

namespace LorviZa.Model
{
    public class AutoBlackPolygon
    {
        public int screen_area_id { get; set; }
        public List<List<List<double>>> polygon_point { get; set; }
        public int[] polygon_value { get; set; }
    }
}
