/*
 * Holds a named mesh shape: vertex positions, texture-map coordinates, an int buffer, a texture, a
 * render method and an alpha value. The three lists are get-only and created at construction, so
 * callers fill them in place, and this class does not keep their lengths in step.
 */
using LorviZa.Model.UnityData;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace LorviZa.Model
{
    [Serializable]
    public class ShapeInformation
    {
        private string _name = string.Empty;
        /// <summary>
        /// The vertex, map and buffer lists have no setters, so callers fill and clear these same
        /// instances and never replace them.
        /// </summary>
        private List<IIAVector3> _vertexList = new List<IIAVector3>();
        /// <summary>
        /// The texture stays null until assigned.
        /// </summary>
        private IIATexture2D _textureImage;
        private List<IIAVector2> _vertexMapList = new List<IIAVector2>();
        private List<int> _vertexBuffer = new List<int>();
        RenderMethodTypes _renderType;
        /// <summary>
        /// Alpha starts at 0f, not 1f, and the setter accepts any float without clamping.
        /// </summary>
        float _alpha;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }
        public List<IIAVector3> VertexList
        {
            get { return _vertexList; }
        }
        public IIATexture2D TextureImage
        {
            get { return _textureImage; }
            set { _textureImage = value; }
        }
        public List<IIAVector2> VertexMapList
        {
            get { return _vertexMapList; }
        }
        public List<int> VertexBuffer
        {
            get { return _vertexBuffer; }
        }
        public RenderMethodTypes RenderType
        {
            get { return _renderType; }
            set { _renderType = value; }
        }
        public float Alpha
        {
            get { return _alpha; }
            set { _alpha = value; }
        }
    }
}
