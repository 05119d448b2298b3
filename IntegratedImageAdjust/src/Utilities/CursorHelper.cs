using System;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace LorviZa.Utilities
{
    /// <summary>
    /// Makes the cursor shown while an item is dragged: the item's rendered image, with the pointer
    /// at its top-left corner.
    /// </summary>
    public static class CursorHelper
    {
        /// <summary>Largest side a cursor image may have.</summary>
        private const int MaxSide = 256;

        /// <summary>
        /// Renders the element (measured and arranged by the caller) and returns it as a cursor; null
        /// when there is no element or it has no size, so the drag keeps the default cursors.
        /// </summary>
        public static Cursor CreateCursor(UIElement element)
        {
            if (element == null)
            {
                return null;
            }
            int width = Math.Min(MaxSide, (int)Math.Ceiling(element.RenderSize.Width));
            int height = Math.Min(MaxSide, (int)Math.Ceiling(element.RenderSize.Height));
            if (width <= 0 || height <= 0)
            {
                return null;
            }
            var bitmap = new RenderTargetBitmap(width, height, 96, 96, PixelFormats.Pbgra32);
            bitmap.Render(element);

            var png = new MemoryStream();
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            encoder.Save(png);
            byte[] image = png.ToArray();

            // A .cur file holding one PNG image: the 6-byte header, one 16-byte directory entry
            // (a side of 256 is written as 0, the hot spot in the colour-planes/bit-count fields),
            // then the image.
            var cursor = new MemoryStream();
            var writer = new BinaryWriter(cursor);
            writer.Write((ushort)0);
            writer.Write((ushort)2);
            writer.Write((ushort)1);
            writer.Write((byte)(width == MaxSide ? 0 : width));
            writer.Write((byte)(height == MaxSide ? 0 : height));
            writer.Write((byte)0);
            writer.Write((byte)0);
            writer.Write((ushort)0);
            writer.Write((ushort)0);
            writer.Write(image.Length);
            writer.Write(6 + 16);
            writer.Write(image);
            writer.Flush();
            cursor.Position = 0;
            return new Cursor(cursor);
        }
    }
}
