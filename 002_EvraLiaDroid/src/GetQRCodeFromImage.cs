/*
 * Decodes a barcode from an image file on Android and returns its text, or null when nothing is
 * found. The file is decoded into an ARGB_8888 bitmap. GetRgbBytes flattens that bitmap into a
 * packed RGB byte array, and ZXing reads the code from a luminance source built from those bytes.
 * The class is registered with the Xamarin.Forms dependency service, so shared code reaches it
 * through CustomInterface.
 */
using System.Collections.Generic;
using System.Linq;
using Community;

[assembly: Xamarin.Forms.Dependency(typeof(EvraLia.Droid.GetQRCodeFromImage))]

namespace EvraLia.Droid
{
    public class GetQRCodeFromImage: CustomInterface
    {
        string CustomInterface.GetQRCodeFromImage(string filepath)
        {
            var options = new Android.Graphics.BitmapFactory.Options { InPreferredConfig = Android.Graphics.Bitmap.Config.Argb8888 };
            var bitmap = Android.Graphics.BitmapFactory.DecodeFile(filepath,options);
            var rgbLuminanceSource = new ZXing.RGBLuminanceSource(GetRgbBytes(bitmap), bitmap.Width, bitmap.Height);
            var binaryBitmap = new ZXing.Common.HybridBinarizer(rgbLuminanceSource);

            var barcodeReader = new ZXing.BarcodeReader();
            var result = barcodeReader.Decode(rgbLuminanceSource);

            return result?.Text;
        }
        byte[] GetRgbBytes(Android.Graphics.Bitmap image)
        {
            var rgbBytes = new List<byte>();
            // Loop through each pixel and set the pixel value in the image accordingly
            for (var row = 0; row < image.Height; row++)
            {
                for (var col = 0; col < image.Width; col++)
                {
                    // GetPixel returns a packed ARGB int, and Color splits it into channels; the
                    // alpha channel is dropped.
                    Android.Graphics.Color pixelColor = new Android.Graphics.Color(image.GetPixel(col, row));
                    // Each pixel adds three bytes in R, G, B order, row by row, so a 2x2 image
                    // yields 12 bytes, matching the width and height given to RGBLuminanceSource.
                    rgbBytes.AddRange(new byte[] { pixelColor.R, pixelColor.G, pixelColor.B });
                }
            }
            return rgbBytes.ToArray();
        }
    }
}
