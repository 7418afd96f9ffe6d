// Stands in for ZXing.Net.Mobile.Forms ZXingBarcodeImageView: the platform renderer drew the code
// into the view; here ZXing.Net writes it and the view's Source is that picture (a BMP file).
using System.IO;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Rendering;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Regenerate);
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), string.Empty, propertyChanged: Regenerate);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), new EncodingOptions(), propertyChanged: Regenerate);

        public BarcodeFormat BarcodeFormat { get => (BarcodeFormat)GetValue(BarcodeFormatProperty); set => SetValue(BarcodeFormatProperty, value); }

        public string BarcodeValue { get => (string)GetValue(BarcodeValueProperty); set => SetValue(BarcodeValueProperty, value); }

        public EncodingOptions BarcodeOptions { get => (EncodingOptions)GetValue(BarcodeOptionsProperty); set => SetValue(BarcodeOptionsProperty, value); }

        static void Regenerate(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
            {
                view.Source = null;
                return;
            }
            var pixels = new BarcodeWriterPixelData { Format = view.BarcodeFormat, Options = view.BarcodeOptions ?? new EncodingOptions() }.Write(view.BarcodeValue);
            var bmp = Bmp(pixels);
            view.Source = ImageSource.FromStream(() => new MemoryStream(bmp));
        }

        // A 32-bit top-down BMP: a 54-byte header, then the BGRA32 pixels as ZXing.Net gives them.
        static byte[] Bmp(PixelData pixels)
        {
            var file = new MemoryStream();
            using (var w = new BinaryWriter(file))
            {
                w.Write((byte)'B'); w.Write((byte)'M');
                w.Write(54 + pixels.Pixels.Length); w.Write(0); w.Write(54);
                w.Write(40); w.Write(pixels.Width); w.Write(-pixels.Height);
                w.Write((short)1); w.Write((short)32); w.Write(0); w.Write(pixels.Pixels.Length);
                w.Write(2835); w.Write(2835); w.Write(0); w.Write(0);
                w.Write(pixels.Pixels);
            }
            return file.ToArray();
        }
    }
}
