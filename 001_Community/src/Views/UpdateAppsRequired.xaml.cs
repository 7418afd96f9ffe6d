/*
 * Shows a page announcing a newer store version, and on button press opens the platform's store
 * listing from InitData identifiers, exiting the process afterward on Android only.
 */
using System;
using Community.Views;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UpdateAppsRequired : ContentPage
    {
        public UpdateAppsRequired(decimal version)
        {
            InitializeComponent();
            // For version 2.5m the text reads "New Version 2.5 is available on Store", with the
            // update prompt on a second line.
            txtVer.Text = $"New Version {version} is available on Store\nPlease Update it";
        }

        private void BtnUpdate_Clicked(object sender, EventArgs e)
        {
            if (Device.RuntimePlatform == Device.iOS)
            {
                Launcher.OpenAsync(new Uri("https://itunes.apple.com/us/app/apple-store/id" + InitData.iosappstoreid + "?mt=8"));
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                Launcher.OpenAsync(new Uri($"https://play.google.com/store/apps/details?id=" + InitData.AppsIdentityName));
                // Exit runs right after OpenAsync is started, without awaiting it; the iOS branch
                // has no exit, so the app stays open there.
                System.Environment.Exit(0);
            }
        }
    }
}
