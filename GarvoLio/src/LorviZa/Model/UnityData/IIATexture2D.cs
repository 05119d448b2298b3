/*
 * Describes a texture as plain properties with no checks: an identifier, a native pointer, size,
 * flip, pixel format, a PBO flag and optional raw bytes. The defaults mark a texture as unset:
 * GUID −1, a zero pointer, RGBA32 format and null raw data.
 */
using LorviZa.Model;
using System;
namespace LorviZa.Model.UnityData
{
    [Serializable]
    public class IIATexture2D
    {
        // Unity Texture2D.GetNativeTexturePtr
        private int _guid = -1;
        private IntPtr _nativePtr = IntPtr.Zero;
        private bool _usePBO;
        private int _width;
        private int _height;
        private FlipTypes _flipTypes;

        /// <summary>
        /// TextureFormatTypes starts at 1, so this initializer avoids an undefined zero format.
        /// </summary>
        private TextureFormatTypes _textureFormat = TextureFormatTypes.RGBA32;

        /// <summary>
        /// The length is not tied to Width and Height here; an RGBA32 texture 4 × 2 pixels would
        /// need 4 × 2 × 4 = 32 bytes.
        /// </summary>
        private byte[] _rawData;

        public int GUID
        {
            get => this._guid;
            set => this._guid = value;
        }
        public IntPtr NativePtr
        {
            get => this._nativePtr;
            set => this._nativePtr = value;
        }
        public int Width
        {
            get => this._width;
            set => this._width = value;
        }
        public int Height
        {
            get => this._height;
            set => this._height = value;
        }

        /// <summary>
        /// テクスチャー PBO使用フラグ
        /// </summary>
        public bool UsePBO
        {
            get => this._usePBO;
            set => this._usePBO = value;
        }
        public FlipTypes FlipTypes
        {
            get => this._flipTypes;
            set => this._flipTypes = value;
        }
        /// <summary>
        /// テクスチャーフォーマット
        /// </summary>
        public TextureFormatTypes TextureFormat
        {
            get => this._textureFormat;
            set => this._textureFormat = value;
        }

        /// <summary>
        /// テクスチャw
        /// </summary>
        public byte[] RawData
        {
            // Returns the stored array itself, so a caller's edits change this texture's bytes.
            get => this._rawData;
            set => this._rawData = value;
        }
    }
}
