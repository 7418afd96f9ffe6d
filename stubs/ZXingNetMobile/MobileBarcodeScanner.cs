// Stands in for ZXing.Mobile.MobileBarcodeScanner of ZXing.Net.Mobile for Android: Initialize keeps
// the application the camera scanner would open its activity from. The scanning itself is the
// ZXingScannerPage of ZXing.Net.Mobile.Forms.
namespace ZXing.Mobile
{
    public class MobileBarcodeScanner
    {
        public static Android.App.Application Application { get; private set; }
        public static void Initialize(Android.App.Application app) => Application = app;
    }
}
