/*
 * Shows one community alert (its text and start and end dates) fetched from the server and posts
 * edits back. The constructor adds a help toolbar item and starts LoadData, which fills the fields
 * and sets mID. Saving posts the fields plus mID, reloads, shows any reply text and then replaces
 * the main page. The overlay is shown during each request.
 */
using Community.Controls;
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Alerts : ContentPage
    {
        /// <summary>
        /// Id of the alert being edited, taken from the first server result or set to 0 when none
        /// is returned, and sent as "id" on every save.
        /// </summary>
        int mID;

        public Alerts()
        {
            InitializeComponent();

            // The help toolbar item is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                var MnuAddEntry = new ToolbarItem()
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png", (System.Reflection.Assembly)null)
                };

                MnuAddEntry.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(MnuAddEntry);
            }

            this.Appearing += _Appring;
            // LoadData is async void and not awaited, so the constructor finishes before the
            // fields are filled from the server.
            LoadData();

            AddEdit_Data.IsVisible = true;
        }
        private void _Appring(object sender, EventArgs e)
        {
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;

            try
            {
                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                {
                new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                });

                HttpClient client = new HttpClient();
                HttpResponseMessage response = await client.PostAsync(InitData.URL + "alert/Edit", formContent);
                var result = await response.Content.ReadAsStringAsync();
                var ModelAlerts = new ObservableCollection<ModelAlert>(JsonConvert.DeserializeObject<List<ModelAlert>>(result));


                if (ModelAlerts.Count > 0)
                {

                    // Only the first alert in the returned list is used, even if the server sends
                    // several.
                    ModelAlert ab = ModelAlerts.FirstOrDefault();
                    mID = (int)ab.id;
                    alert.Text = ab.alert;

                    startdate.Date = ab.startdate;
                    enddate.Date = ab.enddate;
                }
                else
                {
                    // With no alert on the server, the fields reset to blank text and today's date
                    // for both ends.
                    mID = 0;
                    alert.Text = "";

                    startdate.Date = DateTime.Today;
                    enddate.Date = DateTime.Today;
                }
            }
            catch (Exception)
            {
            }

            overlay.IsVisible = false;
        }
        protected async Task AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // Fixed en-US culture keeps the MMM month abbreviation in English whatever the
                // device language is.
                CultureInfo provider = new CultureInfo("en-US");

                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                    {
                    new KeyValuePair<string, string>("id",mID.ToString()),
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string, string>("startdate", startdate.Date.ToString("dd-MMM-yyyy", provider)),
                    new KeyValuePair<string, string>("alert", alert.Text),
                   new KeyValuePair<string, string>("enddate",  enddate.Date.ToString("dd-MMM-yyyy", provider)),
                });

                HttpClient add = new HttpClient();
                HttpResponseMessage response = await add.PostAsync(InitData.URL + "alert", formContent);
                var result = await response.Content.ReadAsStringAsync();

                overlay.IsVisible = false;
                // The reload is not awaited, so the reply dialog below can appear while the fields
                // are still refreshing.
                LoadData();

                // Any non-empty response body is shown to the user as-is.
                if (result != "")
                {
                    await DisplayAlert("Message", result, "Ok");
                }

            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }

        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            // The save and its message or error dialog finish on this page before it is replaced.
            await AddUpdateData();
            Application.Current.MainPage = new MainPage();
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            Application.Current.MainPage = new MainPage();
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page address is the help base URL plus a fixed path, with the current app
            // language as a query parameter.
            var href = InitData.HelpURL + "admin/Alert?language=" + InitData.AppLanguage;
            Navigation.PushAsync(new OpenWebView(href));
        }
    }
}
