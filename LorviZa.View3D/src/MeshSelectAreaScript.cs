/*
 * Holds mesh data as plain containers. MLInfo gathers lists of meshes, textures and materials.
 * Each MLMesh has lists of vertices, faces, texture coordinates, normals and colours, and each
 * MLFace is a list of indices. Materials hold raw properties and colour lists. None of these types
 * does more than get and set fields, so all filling and reading is done by outside code. Every
 * string starts empty and every list starts as a new empty list.
 */
using System.Collections.Generic;
using LorviZa.Model;

public class MaterialProperty
{
    private string _key = string.Empty;
    public string key { get { return _key; } set { _key = value; } }

    private uint _semantic;
    public uint semantic { get { return _semantic; } set { _semantic = value; } }

    private uint _index;
    public uint index { get { return _index; } set { _index = value; } }

    private uint _mType;
    public uint mType { get { return _mType; } set { _mType = value; } }

    /// <summary>
    /// This is stored apart from data, and nothing here sets it from data.Count, so the two agree
    /// only if the filling code keeps them so.
    /// </summary>
    private uint _dataLength;
    public uint dataLength { get { return _dataLength; } set { _dataLength = value; } }

    private List<byte> _data = new List<byte>();
    /// <summary>
    /// This list has a setter, unlike most lists here, so a caller may replace the whole byte list
    /// rather than add to it.
    /// </summary>
    public List<byte> data { get { return _data; } set { _data = value; } }
}

public class MaterialColor
{
    private List<MLVec3D> _color = new List<MLVec3D>();
    /// <summary>
    /// The list is get-only, so colours are added to this instance rather than swapped in.
    /// </summary>
    public List<MLVec3D> color { get { return _color; } }
}

public class MLMaterial
{
    /// <summary>
    /// numProperties and numAllocated are plain counters; nothing here ties them to property.Count.
    /// </summary>
    private uint _numProperties;
    public uint numProperties { get { return _numProperties; } set { _numProperties = value; } }

    private uint _numAllocated;
    public uint numAllocated { get { return _numAllocated; } set { _numAllocated = value; } }

    private string _texturePath = string.Empty;
    public string texturePath { get { return _texturePath; } set { _texturePath = value; } }

    private List<MaterialProperty> _property = new List<MaterialProperty>();
    public List<MaterialProperty> property { get { return _property; } }

    private List<MaterialColor> _colors = new List<MaterialColor>();
    public List<MaterialColor> colors { get { return _colors; } }
}

public class MLFace
{
    private List<uint> _indices = new List<uint>();
    /// <summary>
    /// The list is get-only, so a face is built by adding indices to this list.
    /// </summary>
    public List<uint> indices { get { return _indices; } }
}

public class MLMesh
{
    private string _name = string.Empty;
    public string name { get { return _name; } set { _name = value; } }

    private int _materialIndex;
    public int materialIndex { get { return _materialIndex; } set { _materialIndex = value; } }

    private int _primitiveTypes;
    public int primitiveTypes { get { return _primitiveTypes; } set { _primitiveTypes = value; } }

    private List<MLVec3D> _vertices = new List<MLVec3D>();
    public List<MLVec3D> vertices { get { return _vertices; } }

    private List<MLFace> _faces = new List<MLFace>();
    public List<MLFace> faces { get { return _faces; } }

    /// <summary>
    /// Texture coordinates use three-component vectors, and nothing here links entries of
    /// numUVComponents to this list.
    /// </summary>
    private List<MLVec3D> _textureUVCoords = new List<MLVec3D>();
    public List<MLVec3D> textureUVCoords { get { return _textureUVCoords; } }

    private List<MLVec3D> _normals = new List<MLVec3D>();
    public List<MLVec3D> normals { get { return _normals; } }

    private List<MLColor4D> _colors = new List<MLColor4D>();
    public List<MLColor4D> colors { get { return _colors; } }

    private List<uint> _numUVComponents = new List<uint>();
    public List<uint> numUVComponents { get { return _numUVComponents; } }
}

public class MLInfo
{
    private string _name = string.Empty;
    public string name { get { return _name; } set { _name = value; } }

    /// <summary>
    /// All three lists are get-only, so an MLInfo keeps the same instances for its whole life and
    /// is filled by adding to them.
    /// </summary>
    private List<MLMesh> _mesh = new List<MLMesh>();
    public List<MLMesh> mesh { get { return _mesh; } }

    private List<MLTexture> _texture = new List<MLTexture>();
    public List<MLTexture> texture { get { return _texture; } }

    private List<MLMaterial> _material = new List<MLMaterial>();
    public List<MLMaterial> material { get { return _material; } }
}

public class MLTexture
{
    private string _filename = string.Empty;
    public string filename { get { return _filename; } set { _filename = value; } }

    /// <summary>
    /// The member name is spelled heigth, and callers must use that spelling.
    /// </summary>
    private uint _heigth;
    public uint heigth { get { return _heigth; } set { _heigth = value; } }

    private uint _width;
    public uint width { get { return _width; } set { _width = value; } }

    private string _format = string.Empty;
    public string format { get { return _format; } set { _format = value; } }

    private List<byte> _data = new List<byte>();
    /// <summary>
    /// Unlike MaterialProperty.data, this list has no setter, so texture bytes must be added to the
    /// existing list.
    /// </summary>
    public List<byte> data { get { return _data; } }
}
