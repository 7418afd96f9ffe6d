using System;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class AdvertismentViewV2 : ContentPage
    {
        /// <summary>
        /// Base64 text of the advertisement image, decoded in LoadAdvt.
        /// </summary>
        private string advtimage;
        private int mSec;

        public AdvertismentViewV2(string imagestr,int sec)
        {
            InitializeComponent();
            advtimage = imagestr;
            mSec = sec;
            NavigationPage.SetHasNavigationBar(this, false);
            LoadAdvt();
        }

         void LoadAdvt()
        {
            // The lambda decodes the base64 text into a fresh stream each time the image source
            // asks for one.
            AdvtImage.Source = ImageSource.FromStream((() => { return new System.IO.MemoryStream(System.Convert.FromBase64String(advtimage)); }));

            int sec = 0;
            bool retValue = true;
            // Ticks once a second and keeps running while retValue stays true.
            Device.StartTimer(new TimeSpan(0, 0, 1), () =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    // Shows the count before incrementing: with mSec 3, ticks show 3, 2, 1, and
                    // the page exits on the third tick.
                    TimeCounter.Text = (mSec - sec).ToString();
                    // The retValue check keeps exitPage from running more than once.
                    if (retValue && ++sec >= mSec)
                    {
                        sec = 0;
                        exitPage();
                        retValue = false;

                    }
                });
                return retValue;
            });
        }

        private async void exitPage()
        {
            // Clears the shared advertisement data before leaving the page.
            InitData.modelAdvertisment.seconds = 0;
            InitData.modelAdvertisment.StringImage = "";
            await Navigation.PopAsync();
        }
    }
}
