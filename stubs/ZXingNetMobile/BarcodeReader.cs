// Stands in for ZXing.BarcodeReader of zxing.portable for Android: the served ZXing.Net reader over
// Android bitmaps (their pixels as 32-bit ARGB).
using System;

namespace ZXing
{
    public class BarcodeReader : BarcodeReader<Android.Graphics.Bitmap>
    {
        public BarcodeReader() : base(null, FromBitmap, null) { }

        static LuminanceSource FromBitmap(Android.Graphics.Bitmap bitmap)
        {
            var pixels = new byte[bitmap.Width * bitmap.Height * 4];
            for (int y = 0, i = 0; y < bitmap.Height; y++)
                for (int x = 0; x < bitmap.Width; x++, i += 4)
                    BitConverter.GetBytes(bitmap.GetPixel(x, y)).CopyTo(pixels, i);
            return new RGBLuminanceSource(pixels, bitmap.Width, bitmap.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
        }
    }
}
