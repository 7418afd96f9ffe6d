/*
 * Validates five entry fields against minimum lengths, marking any short or empty one red, and
 * only when all pass posts the form to the server's community/NewSignUp endpoint. The server's
 * reply text is shown in an alert, and a reply containing "Successfully" replaces the app's main
 * page with Login. Editing an entry clears its red marking, and the save button follows the
 * agreement switch.
 */
using System;
using System.Net.Http;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpCommunity : ContentPage
    {
        string mCountryCode = "";
        /// <summary>
        /// Both arguments default to empty; mno prefills the customer care number, which works only
        /// because InitializeComponent has already created the controls.
        /// </summary>
        public SignUpCommunity (string countrycode="",string mno="")
		{
			InitializeComponent ();
            mCountryCode = countrycode;
            custcareno.Text = mno;
		}
        /// <summary>
        /// Every check runs even after one fails, so all invalid fields are marked at once; a
        /// 14-character community name fails the 15 minimum.
        /// </summary>
        private void BtnSave_Clicked(object sender, EventArgs e) {
            bool mError = false;
            if (string.IsNullOrEmpty(communityname.Text) || communityname.Text.Length<15) {
                mError = true;
                communityname.BackgroundColor = Color.Red;
            }
            
            if (string.IsNullOrEmpty(emailid.Text) || emailid.Text.Length<12) {
                mError = true;
                emailid.BackgroundColor = Color.Red;
            }
            if (string.IsNullOrEmpty(custcareno.Text) || custcareno.Text.Length<8) {
                mError = true;
                custcareno.BackgroundColor = Color.Red;
            }

            if (string.IsNullOrEmpty(nativename.Text) || nativename.Text.Length < 3) {
                mError = true;
                nativename.BackgroundColor = Color.Red;
            }
            if (string.IsNullOrEmpty(cityname.Text) || cityname.Text.Length < 3) {
                mError = true;
                cityname.BackgroundColor = Color.Red;
            }
            if (!mError) {
                AddUpdateData();
            }
        }
        /// <summary>
        /// The caller does not wait on this async void method; any exception, including a failed
        /// request, only hides the overlay and shows no message.
        /// </summary>
        private async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // communityid is always sent as "0", and estddate is today's date formatted by the
                // device culture.
                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]{new KeyValuePair<string, string>("communityid", "0"),
                        new KeyValuePair<string, string>("communityname",communityname.Text ),
                        new KeyValuePair<string, string>("contactperson", contactperson.Text),
                        new KeyValuePair<string, string>("appsid", InitData.AppsIdentityName),
                        new KeyValuePair<string, string>("adminemail", emailid.Text),
                        new KeyValuePair<string, string>("custcareno", custcareno.Text),
                        new KeyValuePair<string, string>("nativename", nativename.Text),
                        new KeyValuePair<string, string>("cityname", cityname.Text),
                        new KeyValuePair<string, string>("estddate", DateTime.Today.ToString()),
                });
                var responseMessage = await new HttpClient().PostAsync(InitData.URL + "community/NewSignUp", content);
                string json = await responseMessage.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                // An empty reply shows no alert, and success is judged only by the substring
                // "Successfully".
                if (json != "") { await DisplayAlert("Message", json, "Ok"); }
                if (json.Contains("Successfully")) {
                    Application.Current.MainPage = new Login();
                }
            }
            catch (Exception ) {
                overlay.IsVisible = false;
            }
        }
        private void SW_Agree_IsCheckedChanged(object sender, TappedEventArgs e)
        {
            BtnSave.IsEnabled = SW_Agree.IsChecked;
        }
        /// <summary>
        /// Resets whichever Entry raised the event, so the cast needs it attached only to Entry
        /// controls.
        /// </summary>
        private void entry_TextChanged(object sender, TextChangedEventArgs e) {
            var entry = (Entry)sender;
            entry.BackgroundColor = Color.Transparent;
            entry.TextColor = Color.Black;
        }
    }
}
