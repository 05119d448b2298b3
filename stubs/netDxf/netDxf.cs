// Stand-in for the netDxf library: the document, layers, and the Line and Face3D entities that
// DXFExporter adds, and Save, which writes them as a plain ASCII DXF (HEADER with $INSUNITS,
// TABLES with the layers, ENTITIES with LINE and 3DFACE records).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using netDxf.Collections;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;

namespace netDxf
{
    public struct Vector3
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public Vector3(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3 Zero => new Vector3(0, 0, 0);
    }

    /// <summary>A colour: an AutoCAD colour index, or a true colour given by RGB.</summary>
    public class AciColor
    {
        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public short Index { get; }
        public bool UseTrueColor { get; }
        /// <summary>
        /// Here Index is always 7, whatever the RGB values. netDxf's RGB constructor sets Index to
        /// the nearest colour index.
        /// </summary>
        public AciColor(byte r, byte g, byte b) { R = r; G = g; B = b; UseTrueColor = true; Index = 7; }
        public AciColor(short index) { Index = index; }
        public static AciColor ByLayer => new AciColor(256);
        public static AciColor Default => new AciColor(7);
        internal int ToTrueColor() => (R << 16) | (G << 8) | B;
    }

    public class DxfDocument
    {
        public HeaderVariables DrawingVariables { get; } = new HeaderVariables();
        public Layers Layers { get; } = new Layers();
        public DrawingEntities Entities { get; }
        public DxfDocument() { Entities = new DrawingEntities(this); }

        public bool Save(string file)
        {
            StringBuilder sb = new StringBuilder();
            void Pair(int code, object value) { sb.Append(code.ToString(CultureInfo.InvariantCulture)).Append('\n').Append(Convert.ToString(value, CultureInfo.InvariantCulture)).Append('\n'); }
            void Point(int code, Vector3 v) { Pair(code, v.X); Pair(code + 10, v.Y); Pair(code + 20, v.Z); }
            void Common(EntityObject e)
            {
                Pair(8, (e.Layer ?? Layer.Default).Name);
                if (e.Color.UseTrueColor) Pair(420, e.Color.ToTrueColor()); else Pair(62, e.Color.Index);
            }
            Pair(0, "SECTION"); Pair(2, "HEADER");
            Pair(9, "$INSUNITS"); Pair(70, (int)DrawingVariables.InsUnits);
            Pair(0, "ENDSEC");
            Pair(0, "SECTION"); Pair(2, "TABLES");
            Pair(0, "TABLE"); Pair(2, "LAYER"); Pair(70, Layers.Count);
            foreach (Layer l in Layers) { Pair(0, "LAYER"); Pair(2, l.Name); Pair(70, 0); Pair(62, l.Color.Index); Pair(6, "Continuous"); }
            Pair(0, "ENDTAB"); Pair(0, "ENDSEC");
            Pair(0, "SECTION"); Pair(2, "ENTITIES");
            foreach (EntityObject e in Entities.All)
            {
                if (e is Line line) { Pair(0, "LINE"); Common(e); Point(10, line.StartPoint); Point(11, line.EndPoint); }
                else if (e is Face3D f) { Pair(0, "3DFACE"); Common(e); Point(10, f.FirstVertex); Point(11, f.SecondVertex); Point(12, f.ThirdVertex); Point(13, f.FourthVertex); }
            }
            Pair(0, "ENDSEC"); Pair(0, "EOF");
            File.WriteAllText(file, sb.ToString());
            return true;
        }
    }
}

namespace netDxf.Units
{
    public enum DrawingUnits { Unitless = 0, Meters = 6 }
}

namespace netDxf.Header
{
    public class HeaderVariables
    {
        public Units.DrawingUnits InsUnits { get; set; } = Units.DrawingUnits.Unitless;
    }
}

namespace netDxf.Tables
{
    public class Layer
    {
        public static Layer Default => new Layer("0");
        public Layer(string name) { Name = name; }
        public string Name { get; }
        public AciColor Color { get; set; } = AciColor.Default;
    }
}

namespace netDxf.Entities
{
    public abstract class EntityObject
    {
        /// <summary>
        /// In this stub a new entity has a null layer, unlike netDxf, where it starts on layer "0".
        /// Save writes a null layer as "0" but never adds that layer to the table.
        /// </summary>
        public Layer Layer { get; set; }
        public AciColor Color { get; set; } = AciColor.ByLayer;
    }

    public class Line : EntityObject
    {
        public Line() { }
        public Vector3 StartPoint { get; set; }
        public Vector3 EndPoint { get; set; }
    }

    /// <summary>A three- or four-sided face; a triangle repeats its third vertex as the fourth.</summary>
    public class Face3D : EntityObject
    {
        public Face3D(Vector3 v1, Vector3 v2, Vector3 v3) : this(v1, v2, v3, v3) { }
        public Face3D(Vector3 v1, Vector3 v2, Vector3 v3, Vector3 v4) { FirstVertex = v1; SecondVertex = v2; ThirdVertex = v3; FourthVertex = v4; }
        public Vector3 FirstVertex { get; set; }
        public Vector3 SecondVertex { get; set; }
        public Vector3 ThirdVertex { get; set; }
        public Vector3 FourthVertex { get; set; }
    }
}

namespace netDxf.Collections
{
    public class Layers : IEnumerable<Layer>
    {
        private readonly List<Layer> m_Layers = new List<Layer>();
        public Layer this[string name] => m_Layers.FirstOrDefault(l => string.Equals(l.Name, name, StringComparison.OrdinalIgnoreCase));
        public int Count => m_Layers.Count;
        public Layer Add(Layer layer) { Layer existing = this[layer.Name]; if (existing != null) return existing; m_Layers.Add(layer); return layer; }
        public IEnumerator<Layer> GetEnumerator() => m_Layers.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class DrawingEntities
    {
        private readonly DxfDocument m_Document;
        private readonly List<EntityObject> m_Entities = new List<EntityObject>();
        internal DrawingEntities(DxfDocument document) { m_Document = document; }
        public IEnumerable<EntityObject> All => m_Entities;
        /// <summary>Adds the entity; its layer joins the document's layers if it is not there yet.</summary>
        public void Add(EntityObject entity)
        {
            if (entity.Layer != null) entity.Layer = m_Document.Layers.Add(entity.Layer);
            m_Entities.Add(entity);
        }
    }
}
