/*
 * Shows the signed-in user's OTP log records, fetched by posting their login id to the server's
 * OTP-logs endpoint. The records are listed with alternating row colours and a record count. A
 * swipe action opens the device SMS composer prefilled with a record's message and full number.
 * LoadData runs once from the constructor and again on every pull-to-refresh, replacing the list
 * each time.
 */
using Community.AppResources;
using Community.Helpers;
using Xamarin.Essentials;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTPLogs : ContentPage
    {
        #region Variables Declaration
        ObservableCollection<ModelOTPLogs> ListViewData;
        /// <summary>
        /// Flips each time an uncoloured cell is painted and is never reset, so the colour of the
        /// first row after a reload depends on earlier loads.
        /// </summary>
        private bool isRowEven;
        #endregion Variables Declaration

        #region Constructor
        public OTPLogs()
        {
            InitializeComponent();
            LoadData();
            Appearing += _Appring;
        }
        #endregion Constructor

        #region Methods
        private void _Appring(object sender, EventArgs e)
        {
            Title = "OTP(s) Logs";
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;

            if (cell.View != null)
            {
                // Only cells still at the default colour are painted, so a cell that is already
                // coloured keeps its colour and does not flip the toggle.
                if (cell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                        cell.View.BackgroundColor = Color.FromHex((Application.Current.Resources["ListviewEvenRow"].ToString()));
                    else
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());

                    isRowEven = !isRowEven;
                }
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection straight away keeps rows from staying highlighted.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            // The overlay is hidden again whether the load succeeds or fails. Any exception from
            // the request or the JSON parsing is swallowed, leaving the previous list in place.
            overlay.IsVisible = true;
            try
            {
                var param = new FormUrlEncodedContent(new[]
                 {
                    new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString())
                });

                var client = new System.Net.Http.HttpClient();
                var response = await client.PostAsync(InitData.URL + "misc/GETOTPLogs", param);
                var loadData = JsonConvert.DeserializeObject<List<ModelOTPLogs>>(await response.Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ModelOTPLogs>(loadData);
                // An empty result clears the list by setting the source to null instead of binding
                // an empty collection.
                if (ListViewData.Count > 0)
                    ListDetail.ItemsSource = ListViewData;
                else
                    ListDetail.ItemsSource = null;
                // For example, three records give "3 " followed by the localized record-count
                // text.
                RowCounts.Text = String.Format("{0} {1}", ListViewData.Count(), Community.AppResources.Resources.NoOfRecords);
            }
            catch
            { }
            overlay.IsVisible = false;
        }
        private async void SWP_SendSMS_Invoked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the record of the row that was swiped.
            ModelOTPLogs othSelectedApproval = (sender as SwipeItem).BindingContext as ModelOTPLogs;
            await SendSms(othSelectedApproval.txtmessage, othSelectedApproval._mobileno);

        }
        public async Task SendSms(string messageText, string recipient)
        {
            try
            {
                await Sms.ComposeAsync(
                    new SmsMessage(messageText, recipient)
                    );
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                await DisplayAlert("Failed", "Sms is not supported on this device.\n" + fbsEx.Message, "OK");
            }
            catch (Exception ex)
            {
                await DisplayAlert("Failed", ex.Message, "OK");
            }
        }
        #endregion Methods


        #region Model
        private class ModelOTPLogs
        {
            public int smsid { get; set; }

            public DateTime senton { get; set; }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public string txtmessage { get; set; }

            /// <summary>
            /// With countrycode "44" and mobileno "7000123456", this gives "+447000123456".
            /// </summary>
            public string _mobileno { get { return "+" + countrycode + mobileno; } }
            public string mobileno_view
            {
                get
                {
                    // Keeps the first two and last four digits, giving "+4470****3456" for the
                    // example above. Substring throws if mobileno is shorter than four characters.
                    return "+" + countrycode + mobileno.Substring(0, 2) + "****" + mobileno.Substring(mobileno.Length - 4, 4);
                }
            }

        }
        #endregion Model


    }
}
