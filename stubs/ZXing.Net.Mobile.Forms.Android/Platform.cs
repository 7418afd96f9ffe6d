// Stands in for ZXing.Net.Mobile.Forms.Android.Platform: Init registers the scanner's and barcode
// image's Android renderers, and there are no renderers here, so there is nothing to register.
namespace ZXing.Net.Mobile.Forms.Android
{
    public static class Platform
    {
        public static void Init() { }
    }
}
