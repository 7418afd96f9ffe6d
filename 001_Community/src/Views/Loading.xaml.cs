/*
 * Runs the splash page. It loads the theme through InitData, fills the splash image and label from
 * the first theme entry, and reports any failure in an alert. For a logged-in user it then starts
 * a repeating advert refresh and asks InitData for the current location. GetAdvtImage posts the
 * community id and copies the first advert's duration and image into the shared
 * InitData.modelAdvertisment.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Loading : ContentPage
    {
        public Loading()
        {
            InitializeComponent();
            // GetTheme is async void, so the constructor does not wait for it, and everything
            // after its first await finishes after the page is built.
            GetTheme();
            Appearing += Loading_Appearing;
            Disappearing += Loading_Disappearing;
            // Reloads the theme data whenever the system theme changes, but does not refresh this
            // page's image or label.
            Application.Current.RequestedThemeChanged += async (s, a) =>
            {
               await InitData.GetTheme();
            };
        }
        void Loading_Disappearing(object sender, EventArgs e)
        {
            // Detaches the appearing handler on the first disappearance, so later appearances no
            // longer call it.
            Appearing -= Loading_Appearing;
        }

        void Loading_Appearing(object sender, EventArgs e)
        {
        }


        async void GetTheme()
        {
            PowerBy.WidthRequest = 100;
            PowerBy.Source = ImageSource.FromResource("Community.Images.hplogo.png");
            try
            {
                await InitData.GetTheme();
                if (InitData.themeClass != null)
                {
                    // If themeClass is empty, this is null and the next line throws, which ends in
                    // the alert below.
                    ThemeClass _themeClass = InitData.themeClass.FirstOrDefault();
                    SplashImage.Source = _themeClass._iconfile;
                    SplashImage.WidthRequest = 256;
                    SplashImage.HeightRequest = 256;
                    splashlabel.Text = _themeClass.splashlabel;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error at Theme Loading", ex.Message, "Ok");
            }

            if (InitData.LoginID > 0)
            {
                // Returning true keeps the timer firing every five minutes, and nothing here stops
                // it.
                Device.StartTimer(TimeSpan.FromMinutes(5), () =>
                {
                    GetAdvtImage();
                    return true;
                });
                await InitData.GetCurrentLocation();
            }
        }

        public static async void GetAdvtImage()
        {
            if (InitData.AddsOnThisPage)
            {
                try
                {
                    FormUrlEncodedContent data = new FormUrlEncodedContent(new[] { new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()) });
                    HttpClient clientapi = new HttpClient();
                    HttpResponseMessage apiresponse = await clientapi.PostAsync(InitData.URL + "Advertisment/GETAdvt_V3", data);
                    string response = await apiresponse.Content.ReadAsStringAsync();

                    // An empty body means there is no advert, and the shared model is left
                    // unchanged.
                    if (response != "")
                    {
                        ObservableCollection<ModelAdvertisment> _Advtimage = new ObservableCollection<ModelAdvertisment>(JsonConvert.DeserializeObject<List<ModelAdvertisment>>(response));
                        ModelAdvertisment modelAdv = _Advtimage.FirstOrDefault();
                        // An empty list leaves modelAdv null, and the resulting exception is
                        // swallowed by the catch, which keeps the previous advert.
                        if (modelAdv.advtimage != null)
                        {
                            InitData.modelAdvertisment.seconds = modelAdv.seconds;
                            InitData.modelAdvertisment.StringImage = modelAdv.advtimage;
                        }
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
