/*
 * Opens a modal QR scanning screen as soon as it is constructed and reports the decoded code
 * through ResultFromQR as a command and a value. A code comes from the camera, from a gallery
 * photo decoded through the platform CustomInterface service, or not at all when Close sends two
 * empty strings. QRCommands turns the text into that pair, decrypting the payload of app-scheme
 * links, and shows an error alert when the text has no colon. ResultFromQR must be set before a
 * result arrives, since the scanner opens from the constructor.
 */
using System;
using ZXing.Mobile;
using ZXing.Net.Mobile.Forms;
using Xamarin.Forms;
using System.Linq;
using Xamarin.Essentials;

namespace Community.Services
{
    public class QRScanner
    {
        /// <summary>
        /// Page used to show and dismiss the modal scanner and to show alerts.
        /// </summary>
        Page zz;
        bool mGallery;
        /// <summary>
        /// Prefix for embedded resource names of the toolbar icons; it is joined directly to
        /// "Images.", so "Community." gives "Community.Images.icon_toolbar_close.png".
        /// </summary>
        string AppAsemblyName;
        public Action<string, string> ResultFromQR { get; set; }
        //**********************


        public QRScanner(Page x, string AsemblyName, bool Gallery = true)
        {
            zz = x;
            mGallery = Gallery;
            AppAsemblyName = AsemblyName;
            StartScanner();

        }
        async void StartScanner()
        {
            try
            {
                var options = new MobileBarcodeScanningOptions
                {
                    AutoRotate = false,
                    UseFrontCameraIfAvailable = false,
                    TryHarder = true
                };

                //OPEN Scanning Window
                var overlay = new ZXingDefaultOverlay
                {
                    TopText = "Scan QR Code",
                    BottomText = "Place the red line over the barcode you'd like to scan.",
                };
                overlay.BindingContext = overlay;
                ZXingScannerPage scannerPage = new ZXingScannerPage(options, overlay) { IsTorchOn = true, HasTorch = true };
                scannerPage = new ZXingScannerPage(null, overlay);

                overlay.FlashButtonClicked += delegate (Button sender, System.EventArgs e)
                {
                    scannerPage.ToggleTorch();
                };

                //WHEN RESULT FOUND
                scannerPage.OnScanResult += (result) =>
                   Device.BeginInvokeOnMainThread(async () =>
                   {
                       // Scan results are handled here on the main thread: the command is
                       // processed, scanning stops and the modal closes.
                       char[] splitchar = { ':' };
                       if (result.ToString().Split(splitchar).Count() > 0)
                       {
                           QRCommands(result.ToString());
                           scannerPage.IsScanning = false;

                           await zz.Navigation.PopModalAsync();
                       }
                   });

                //_____________GALLERY_____________________
                var Gallery = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource(AppAsemblyName + "Images.icon_toolbar_gallery.png")
                };
                Gallery.Clicked += (s, ex) =>
                {
                    // The scanner is closed before the photo picker opens; a decoded photo then
                    // goes through the same QRCommands path as a camera scan.
                    scannerPage.IsScanning = false;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        await zz.Navigation.PopModalAsync();
                        try
                        {
                            // Any exception while picking or decoding is swallowed by the catch
                            // below, so no result and no alert follow.
                            var photo = await MediaPicker.PickPhotoAsync(new MediaPickerOptions { Title = "Pick QR Code" });

                            if(photo.FullPath==null)
                            {
                                return;
                            }
                            
                            // Reading a QR code from a still image goes through the platform
                            // implementation registered for CustomInterface.
                            string resultqrcode = DependencyService.Get<CustomInterface>().GetQRCodeFromImage(photo.FullPath);
                            QRCommands(resultqrcode.ToString());
                        }
                        catch (System.Exception)
                        {

                        }
                    });
                };
                //_____________CLOSE_____________________
                var Close = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource(AppAsemblyName + "Images.icon_toolbar_close.png")
                };
                Close.Clicked += (s, ex) =>
                {
                    scannerPage.IsScanning = false;

                    Device.BeginInvokeOnMainThread(async () =>
                    {
                        // Close reports two empty strings so the caller can tell the scan was
                        // dismissed.
                        ResultFromQR("", "");
                        await zz.Navigation.PopModalAsync();
                    });
                };
                //_____________BULB_____________________
                var Tourch = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource(AppAsemblyName + "Images.icon_toolbar_tourch.png")
                };
                Tourch.Clicked += (s, ex) =>
                {
                    scannerPage.ToggleTorch();
                };
                // OPEN
                var nav = new NavigationPage(scannerPage);
                // The Gallery button is added only when the constructor's Gallery flag is true;
                // torch and close are always present.
                if (mGallery)
                {
                    nav.ToolbarItems.Add(Gallery);
                }
                nav.ToolbarItems.Add(Tourch);
                nav.ToolbarItems.Add(Close);
                // Pushed modally inside a NavigationPage so the toolbar items have a bar to appear
                // on.
                await zz.Navigation.PushModalAsync(nav);
            }
            catch (Exception)
            {

            }
        }
        //*************************
        void QRCommands(string commandlist)
        {
            char[] splitchar = { ':' };
            string[] arr = commandlist.Split(splitchar);
            // App-scheme links are matched, ignoring case, against InitData.DataScheme or the
            // literal INDIANCOMMUNITY, then parsed as an absolute URI.
            if (arr[0].ToUpper() == InitData.DataScheme.ToUpper() || arr[0].ToUpper() == "INDIANCOMMUNITY")
            {
                var uri = new Uri(commandlist.ToString(), UriKind.Absolute);
                var lastpath = uri.PathAndQuery.Trim('/');

                // Each recognised host renames the command to ProfileID, Invitation or
                // EventPresent; any other host keeps the raw split parts.
                if (uri.Host.ToUpper() == "PROFILE")
                {
                    arr[0] = "ProfileID";
                    arr[1] = InitData.Decrypt(lastpath);
                }

                if (uri.Host.ToLower() == "invitation")
                {
                    arr[0] = "Invitation";
                    arr[1] = InitData.Decrypt(lastpath);
                }

                if (uri.Host.ToLower() == "eventpresent")
                {
                    arr[0] = "EventPresent";
                    arr[1] = InitData.Decrypt(lastpath);
                }

            }

            // Text with at least one colon yields its first two parts, so "ABC:123:9" reports
            // ("ABC", "123") and drops the rest; text without a colon gives the error alert.
            if (arr.Count() > 1)
            {
                ResultFromQR(arr[0], arr[1]);
            }
            else
            {
                zz.DisplayAlert("Error", "Wrong QR Code", "Close");
            }
        }
    }
}
