// Stands in for ZXing.Net.Mobile.Forms ZXingScannerPage and ZXingDefaultOverlay, and
// ZXing.Mobile's MobileBarcodeScanningOptions. There is no camera: the phone (the launcher's camera
// command) shows the page a text with ShowToCamera, which ZXing.Net draws as a QR code and reads
// back, and the page reports what it read as the camera scanner would.
using System;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Mobile;

namespace ZXing.Mobile
{
    public class MobileBarcodeScanningOptions
    {
        public bool? AutoRotate { get; set; }

        public bool? UseFrontCameraIfAvailable { get; set; }

        public bool? TryHarder { get; set; }
    }
}

namespace ZXing.Net.Mobile.Forms
{
    public delegate void ScanResultDelegate(Result result);

    public delegate void FlashButtonClickedDelegate(Button sender, EventArgs e);

    public class ZXingScannerPage : ContentPage
    {
        readonly MobileBarcodeScanningOptions options;

        public ZXingScannerPage(MobileBarcodeScanningOptions options = null, View customOverlay = null)
        {
            this.options = options ?? new MobileBarcodeScanningOptions();
            // With no overlay given, the page stays empty here; the ZXing.Net.Mobile page shows
            // its scanner view and, when there is no custom overlay, a ZXingDefaultOverlay.
            Content = customOverlay;
        }

        public event ScanResultDelegate OnScanResult;

        public bool IsScanning { get; set; }

        public bool IsTorchOn { get; set; }

        public bool HasTorch { get; set; }

        public void ToggleTorch() => IsTorchOn = !IsTorchOn;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            IsScanning = true;
        }

        protected override void OnDisappearing()
        {
            IsScanning = false;
            base.OnDisappearing();
        }

        public void ShowToCamera(string text)
        {
            var seen = new BarcodeWriterPixelData { Format = BarcodeFormat.QR_CODE, Options = new EncodingOptions { Width = 300, Height = 300 } }.Write(text);
            var reader = new BarcodeReaderGeneric { AutoRotate = options.AutoRotate ?? false };
            reader.Options.TryHarder = options.TryHarder ?? false;
            var result = reader.Decode(seen.Pixels, seen.Width, seen.Height, RGBLuminanceSource.BitmapFormat.BGRA32);
            // The result is reported even while IsScanning is false; the real scanner reports only
            // while it is scanning.
            if (result != null) OnScanResult?.Invoke(result);
        }
    }

    public class ZXingDefaultOverlay : Grid
    {
        public static readonly BindableProperty TopTextProperty = BindableProperty.Create(nameof(TopText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);
        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(nameof(BottomText), typeof(string), typeof(ZXingDefaultOverlay), string.Empty);

        public ZXingDefaultOverlay()
        {
            var top = new Label();
            top.SetBinding(Label.TextProperty, new Binding(nameof(TopText)));
            var bottom = new Label();
            bottom.SetBinding(Label.TextProperty, new Binding(nameof(BottomText)));
            var flash = new Button { Text = "Flash" };
            flash.Clicked += (s, e) => FlashButtonClicked?.Invoke(flash, e);
            Children.Add(top, 0, 0);
            Children.Add(flash, 0, 1);
            Children.Add(bottom, 0, 2);
        }

        public event FlashButtonClickedDelegate FlashButtonClicked;

        public string TopText { get => (string)GetValue(TopTextProperty); set => SetValue(TopTextProperty, value); }

        public string BottomText { get => (string)GetValue(BottomTextProperty); set => SetValue(BottomTextProperty, value); }
    }
}
