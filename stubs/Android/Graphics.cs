// Stand-in for Android.Graphics (Bitmap, Canvas, BitmapFactory, Color), handing on to SkiaSharp.
using System;
using System.IO;
using Android.Content.Res;
using Android.StandIn;
using SkiaSharp;

namespace Android.Graphics
{
    public struct Color
    {
        readonly uint _argb;
        public Color(int argb) { _argb = unchecked((uint)argb); }
        public static Color White => new Color(-1);
        internal SKColor Sk => new SKColor(_argb);
    }

    public class Paint : Java.Lang.Object { }

    public class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Sk;
        internal Bitmap(SKBitmap sk) { Sk = sk; }

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public static Bitmap CreateBitmap(int width, int height, Config config) =>
            new Bitmap(new SKBitmap(width, height, config.Type, SKAlphaType.Opaque));

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using (var image = SKImage.FromBitmap(Sk))
            using (var data = image.Encode(format.Format, quality))
            {
                if (data == null)
                    return false;
                data.SaveTo(stream);
                return true;
            }
        }

        protected override void Dispose(bool disposing) => Sk.Dispose();

        public sealed class Config
        {
            internal readonly SKColorType Type;
            Config(SKColorType type) { Type = type; }
            public static readonly Config Rgb565 = new Config(SKColorType.Rgb565);
        }

        public sealed class CompressFormat
        {
            internal readonly SKEncodedImageFormat Format;
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
            public static readonly CompressFormat Png = new CompressFormat(SKEncodedImageFormat.Png);
        }
    }

    public class Canvas : Java.Lang.Object
    {
        readonly SKCanvas _canvas;
        public Canvas(Bitmap bitmap) { _canvas = new SKCanvas(bitmap.Sk); }

        public void DrawColor(Color color)
        {
            // SkiaSharp's DrawColor uses the Src blend mode and replaces the pixels, while
            // Android's drawColor blends with SRC_OVER; the two differ only for colours that are
            // not opaque.
            _canvas.DrawColor(color.Sk);
            _canvas.Flush();
        }

        /// <summary>
        /// The paint is ignored, unlike Android, which draws with the paint's alpha and transfer
        /// mode.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint)
        {
            _canvas.DrawBitmap(bitmap.Sk, left, top);
            _canvas.Flush();
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length) =>
            Wrap(SKBitmap.Decode(new ReadOnlySpan<byte>(data, offset, length)));

        public static Bitmap DecodeResource(Resources res, int id) => Wrap(SKBitmap.Decode(AppRes.File("drawable", id)));

        static Bitmap Wrap(SKBitmap sk) => sk == null ? null : new Bitmap(sk);
    }
}
