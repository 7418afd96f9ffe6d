/*
 * Posts the current community ID, login ID and a user-entered email address as form fields to the
 * server's Misc/ExportData endpoint, with an overlay shown while the request runs. The reply body
 * is read as a JSON list of phone-book entries shaped by the nested ClsPhoneBook class. Any
 * exception from the request or parsing is shown in an alert.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExportData : ContentPage
    {
        #region Model
        /// <summary>
        /// Each JSON entry maps onto the plain-named properties, while the underscore-prefixed ones
        /// build display strings from them.
        /// </summary>
        class ClsPhoneBook
        {
            public decimal communityid { get; set; }
            public decimal familyid { get; set; }
            public decimal personid { get; set; }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string _nativename
            {
                get
                {
                    return AppResources.Resources.Native + " : " + nativename;
                }
            }
            public string cityname { get; set; }
            public string _cityname
            {
                get
                {
                    return AppResources.Resources.ResidentTitle + " : " + cityname;
                }
            }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public string _mobileno
            {
                get
                {
                    // Only an exact empty string gives ""; otherwise "+" is followed by the
                    // country code and number, so "91" and "12345" give "+9112345".
                    if (mobileno == "")
                        return "";
                    else
                        return "+" + countrycode + mobileno;
                }
            }
            public string alternateno { get; set; }
            public string _alternateno
            {
                get
                {
                    if (alternateno == "")
                        return "";
                    else
                        return "+" + countrycode + alternateno;
                }
            }
            /// <summary>
            /// True for any alternateno other than the empty string, including null.
            /// </summary>
            public bool _iscontactno { get { if (alternateno == "") { return false; } else { return true; } } }
            public bool fullview { get; set; }
        }
        #endregion

        public ExportData()
        {
            InitializeComponent();

            // The handler runs on every appearance, so the title is set again on each visit.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            this.Title = "Export Data in Email";
        }

        async void BtnSend_Clicked(object sender, EventArgs e)
        {
            // Because the catch handles every exception, execution always reaches the line that
            // hides the overlay again.
            overlay.IsVisible = true;
            try
            {
                var json = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString()),
                    new KeyValuePair<string, string>("emailid",txtEmailID.Text)
                });
                HttpClient httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "Misc/ExportData", json);
                // A body that is not a JSON list of entries throws here and is reported by the
                // catch below.
                var res = JsonConvert.DeserializeObject<List<ClsPhoneBook>>(await response.Content.ReadAsStringAsync());

            }
            catch (Exception ex)
            {
                // The raw exception message is shown to the user.
                await DisplayAlert("Error", ex.Message, "Close");
            }

            overlay.IsVisible = false;
        }
    }
}
