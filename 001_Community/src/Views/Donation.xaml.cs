/*
 * Shows the current community's donations and lets the user add one, pay online or record it
 * offline, and fill in or delete unpaid entries. Each time the page appears it fills two pickers
 * (donation kinds and family members) and the list by posting to endpoints under InitData.URL and
 * reading JSON replies. Selecting a row stores mPersonID and, for unpaid rows, mDonationID. The
 * save and delete handlers read those fields later, so a row must be selected first. Panels such
 * as AddEdit_Data, Offline_Data and View_PaidInfo open and close by toggling IsVisible, while
 * overlay covers the page during requests.
 */
using Community.AppResources;
using Community.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class Donation : ContentPage
	{
        /// <summary>
        /// Rows from the latest LoadData; each load replaces the whole collection rather than
        /// updating it in place.
        /// </summary>
        ObservableCollection<ClsDonation> ListViewData;
        /// <summary>
        /// Donation kinds behind PicDonationMst; the payment code maps the picker's selected text
        /// back to an entry here by donationname to get its id and minamount.
        /// </summary>
        ObservableCollection<ClsDonationMst> Picker_DonationMst;
        /// <summary>
        /// Family members behind the personid1 picker; the selected name is matched by membername
        /// to recover personid.
        /// </summary>
        ObservableCollection<ModelMyFamily> PickerMyFamily;
        /// <summary>
        /// Flips on each cell that Cell_Appearing paints and is not reset on reload, so striping
        /// follows the order cells appear rather than the row index.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Person opened by the member image or name tap; set by row selection, by the Offline
        /// Payment menu, and to the logged-in user when adding.
        /// </summary>
        public int mPersonID;
        /// <summary>
        /// Donation that the Offline_Data save and delete act on; 0 while a new donation is being
        /// added, and it is also put into the online payment info.
        /// </summary>
        public int mDonationID;
        /// <summary>
        /// Adds a help toolbar item only when a help URL is set. One tap recognizer serves both the
        /// image and the name, and it reads mPersonID at tap time, so it opens whoever was selected
        /// last.
        /// </summary>
        public Donation ()
		{
			InitializeComponent ();
            if (InitData.HelpURL != "")
            {
                var mnu_Help = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                mnu_Help.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(mnu_Help);
            }
            // Loading on every Appearing means that returning from PersonDetails or the payment
            // page refreshes both pickers and the list.
            this.Appearing += _Appring;
            var tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) =>
            {
                Navigation.PushAsync(new Views.PersonDetails(mPersonID, "DONATION", true, 0));
            };
            ImgMember.GestureRecognizers.Add(tapGestureRecognizer);
            ImgMemberName.GestureRecognizers.Add(tapGestureRecognizer);
        }

        /// <summary>
        /// Both loaders start without being awaited and run at the same time; each one shows and
        /// hides the overlay on its own.
        /// </summary>
        void _Appring(object o, EventArgs e)
        {
            Title = AppResources.Resources.Donation + AppResources.Resources.Verb_s + " " + AppResources.Resources.List;
            LoadPickerData();
            LoadData();
        }
        /// <summary>
        /// IsBusy goes back to false as soon as LoadData has started its request; the reload itself
        /// finishes later.
        /// </summary>
        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        /// <summary>
        /// Only views still at Color.Default are painted, so a cell that already has a color keeps
        /// it. The hex values come from the app resource keys ListviewEvenRow and ListviewOddRow.
        /// </summary>
        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
                isRowEven = !isRowEven;
            }
        }
        /// <summary>
        /// For paid rows, user types 0, 2, 3 and 4 get a read-only receipt panel and everyone else
        /// opens the person's details. For unpaid rows, mDonationID is recorded, and Offline_Data
        /// opens only when the row belongs to the current community and the user is one of those
        /// same types.
        /// </summary>
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsDonation data = (ClsDonation)e.SelectedItem;
                mPersonID = data.personid;
                if (data.ispaid)
                {
                    if(InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 3 || InitData.UserType == 4) { 
                                PaidInfo_MemberName.Text = data.membername;
                                PaidInfo_DonationType.Text = data.donationname;
                                PaidInfo_Amount.Text = data.amount.ToString();
                                PaidInfo_RefNo.Text = data.refno;
                                PaidInfo_Remarks.Text = data.remarks;
                                View_PaidInfo.IsVisible = true;
                            }
                     else
                            {
                            Navigation.PushAsync(new Views.PersonDetails(mPersonID, "DONATION", true,0));
                            }

                }
                else
                {
                    mDonationID = data.donationid;
                    
                    if (InitData.CommunityID == data.communityid)
                    {
                        if (InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 3 || InitData.UserType == 4)
                        {
                            LblMemberName.Text = data.membername;
                            LblDonationType.Text = data.donationname;
                            LblAmount.Text = data.amount.ToString();
                            Offline_Data.IsVisible = true;
                        }
                    }
                }
            }
            // Clearing the selection lets the same row be tapped again. It raises ItemSelected
            // once more with null, which the check above ignores.
            ListDetail.SelectedItem = null;
        }
        /// <summary>
        /// Runs for each cell as it binds. For paid rows in the current community, and only for
        /// user types 0, 2, 3 and 4, it adds an Offline Payment context action that carries the row
        /// as its parameter.
        /// </summary>
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();

            var cell = (ViewCell)sender;
            var context = cell.BindingContext as ClsDonation;

            if (context != null && context.ispaid)
            {
                if (InitData.CommunityID == context.communityid)
                {
                    if (InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 3 || InitData.UserType == 4)
                    {
                        var menuItem_Offline = new MenuItem { Text = "Offline Payment", IsDestructive = true };
                        menuItem_Offline.Clicked += MenuItem_Offline;
                        menuItem_Offline.CommandParameter = cell.BindingContext;
                        cell.ContextActions.Add(menuItem_Offline);
                    }
                }
            }
        }
        /// <summary>
        /// Only records the row's person; no request is sent from here.
        /// </summary>
        void MenuItem_Offline(object sender, EventArgs e)
        {
            ClsDonation data = (ClsDonation)((MenuItem)sender).CommandParameter;
            mPersonID = data.personid;
        }

        /// <summary>
        /// Makes two independent requests, each in its own try block, so a failure loading donation
        /// kinds still lets the family list load. A failure or an empty result leaves that picker's
        /// previous source in place.
        /// </summary>
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient _httpClient = new HttpClient();
                // Community id and language travel in the query string with no body, and the reply
                // is read as a JSON array of donation kinds.
                List<ClsDonationMst> _donationMst = JsonConvert.DeserializeObject<List<ClsDonationMst>>(await (await _httpClient.PostAsync(InitData.URL + "donation/GetDonationMst?communityid=" + InitData.mCommunityID.ToString() + "&lang=" + InitData.AppLanguage, null)).Content.ReadAsStringAsync());
                Picker_DonationMst = new ObservableCollection<ClsDonationMst>(_donationMst);

                if (Picker_DonationMst.Count > 0)
                {
                    PicDonationMst.ItemsSource = Picker_DonationMst;
                }
            }
            catch (Exception)
            {
            }
            try
            {
                FormUrlEncodedContent _FormUrlEncodedContent = new FormUrlEncodedContent(new[]
                    {
              new KeyValuePair<string, string>("familyid", InitData.FamilyID.ToString())
                        });
                HttpClient _httpClient = new HttpClient();
                // The family is fetched by InitData.FamilyID, sent as a form field.
                List<ModelMyFamily> _modelmy = JsonConvert.DeserializeObject<List<ModelMyFamily>>(await (await _httpClient.PostAsync(InitData.URL + "Relation/GETMyFamily", _FormUrlEncodedContent)).Content.ReadAsStringAsync());
                PickerMyFamily = new ObservableCollection<ModelMyFamily>(_modelmy);
                if (PickerMyFamily.Count > 0)
                {
                    personid1.ItemsSource = PickerMyFamily;
                }
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Posts community, logged-in person and language as form fields. On success the list
        /// source and the record count label are both replaced, and an empty result sets the source
        /// to null so old rows disappear. On a failure both stay as they were.
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                FormUrlEncodedContent _FormUrlEncodedContent = new FormUrlEncodedContent(new[]
                    {
               new KeyValuePair<string, string>("communityid",InitData.mCommunityID.ToString()),
               new KeyValuePair<string, string>("personid",InitData.LoginID.ToString()),
               new KeyValuePair<string , string>("lang" , InitData.AppLanguage)
                        });
                HttpClient _httpClient = new HttpClient();
                List<ClsDonation> Data = JsonConvert.DeserializeObject<List<ClsDonation>>(await (await _httpClient.PostAsync(InitData.URL + "Donation/GetDonationList", _FormUrlEncodedContent)).Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ClsDonation>(Data);

                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // For example, 3 rows gives "3 " followed by the localized NoOfRecords text.
                RowCounts.Text = String.Format("{0} {1}", ListViewData.Count(), AppResources.Resources.NoOfRecords);
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Sends the same family request as LoadPickerData but leaves the overlay alone.
        /// </summary>
        protected async void LoadPicker()
        {
            try
            {
                FormUrlEncodedContent _FormUrlEncodedContent = new FormUrlEncodedContent(new[]
                    {
              new KeyValuePair<string, string>("familyid", InitData.FamilyID.ToString())
                        });
                HttpClient _httpClient = new HttpClient();
                List<ModelMyFamily> _modelmy = JsonConvert.DeserializeObject<List<ModelMyFamily>>(await (await _httpClient.PostAsync(InitData.URL + "Relation/GETMyFamily", _FormUrlEncodedContent)).Content.ReadAsStringAsync());
                PickerMyFamily = new ObservableCollection<ModelMyFamily>(_modelmy);
                if (PickerMyFamily.Count > 0)
                {
                    personid1.ItemsSource = PickerMyFamily;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Resets the add form. The donor defaults to the logged-in user, mDonationID 0 marks a new
        /// donation, and the kind picker goes to its first entry.
        /// </summary>
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mPersonID = InitData.LoginID;
            mDonationID = 0;
            PicDonationMst.SelectedIndex = 0;
            Amount.Text = "";
            AddEdit_Data.IsVisible = true;
        }
        private async void BtnPayment_Clicked(object sender, EventArgs e)
        {
            string _msg = "";
            // Each failing check sets valid to true and appends to _msg, so a single alert lists
            // every reason.
            bool valid = false;
            // The kind is found by matching the picker's displayed text against donationname. With
            // no picker data or no selection it stays null, which gives id 0 and a minimum of 0.
            ClsDonationMst selectedDonation = (Picker_DonationMst == null || PicDonationMst.SelectedIndex < 0) ? null : Picker_DonationMst.FirstOrDefault(x => x.donationname.Equals(PicDonationMst.Items[PicDonationMst.SelectedIndex]));
            int selectedDonationFor = selectedDonation == null ? 0 : selectedDonation.id;
            // The donor is found the same way, by membername, and is 0 when nothing is picked.
            int selectedPersonid = personid1.SelectedIndex < 0 ? 0 : PickerMyFamily.FirstOrDefault(x => x.membername.Equals(personid1.Items[personid1.SelectedIndex])).personid;
            decimal mdonamount = selectedDonation == null ? 0 : selectedDonation.minamount;
            decimal enteredAmount;

            if (string.IsNullOrEmpty(Amount.Text) || !decimal.TryParse(Amount.Text, out enteredAmount))
            {
                valid = true;
                _msg += "\n" + "Wrong Amount";
            }
            else
            {
                // Example: with minamount 100, entering 50 adds "Minimum Amount 100" to the
                // message, while 100 passes.
                if (enteredAmount < mdonamount)
                {
                    valid = true;
                    _msg += "Minimum Amount " + mdonamount.ToString();
                }

            }
           
            // The donor is checked only once a kind is chosen, so when the kind is missing the
            // alert does not mention the donor.
            if(selectedDonationFor == 0)
            {
                valid = true;
                _msg += "\n" + "Select Donation For";
            }
            else if (personid1.SelectedIndex < 0)
            {
                valid = true;
                _msg += "\n" + "Select Donner Name";
            }

            if (valid)
            {
                await DisplayAlert("Error", _msg, AppResources.Resources.BTNClose);
            }
            else
            {
                // Online payment is offered only when a merchant id is set. Declining, or having
                // no merchant id, records the donation through Offlinebymembers instead.
                if (InitData.merchantid != "")
                {
                    if (await DisplayAlert("Confirmation", "Do you want to pay online ?", "Yes", "No"))
                    {
                        Title = "";
                        // Joined as person-donation-kind-community. For example, person 12 adding
                        // a new donation of kind 3 in community 5 gives 12-0-3-5, which
                        // PaymentPaytm gets along with the amount text.
                        var CommerceInfo = selectedPersonid + "-" + mDonationID + "-" + selectedDonationFor + "-" + InitData.mCommunityID;
                        // Gateway settings are joined with commas in a fixed order and handed to
                        // PaymentPaytm as one string.
                        var paytminfo = InitData.merchantid + "," + InitData.merchantkey + "," + InitData.industrytype
                            + "," + InitData.transactionurl + "," + InitData.transactionwebsite + "," + InitData.transactionstatusurl;


                        // The callback URL points at the server's paytm/DonationCallBack under
                        // InitData.URL.
                        await Navigation.PushAsync(new PaymentPaytm(InitData.LoginID.ToString(), CommerceInfo, Amount.Text, paytminfo, InitData.URL + "paytm/DonationCallBack"));

                        // The form closes once the payment page has been pushed.
                        AddEdit_Data.IsVisible = false;
                    }
                    else
                    {
                        Offlinebymembers();
                    }
                }
                else
                {
                    Offlinebymembers();
                }

            }
        }
        /// <summary>
        /// Looks up the kind and donor again from the pickers, which BtnPayment_Clicked has already
        /// checked. If either lookup throws, the catch skips the rest and the form stays open.
        /// </summary>
        private async void Offlinebymembers()
        {
            overlay.IsVisible = true;
            try
            {
                int selectedDonationFor = Picker_DonationMst.FirstOrDefault(x => x.donationname.Equals(PicDonationMst.Items[PicDonationMst.SelectedIndex])).id;
                int selectedPersonid = PickerMyFamily.FirstOrDefault(x => x.membername.Equals(personid1.Items[personid1.SelectedIndex])).personid;
                FormUrlEncodedContent _FormUrlEncodedContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair <string, string> ("communityid", InitData.mCommunityID.ToString()),
                    new KeyValuePair <string, string> ("personid", selectedPersonid.ToString()),
                    new KeyValuePair <string, string> ("donationfor", selectedDonationFor.ToString()),
                    new KeyValuePair <string, string> ("amount", Amount.Text)
                });
                HttpClient _httpClient = new HttpClient();
                var _response = await (await (_httpClient.PostAsync(InitData.URL + "Donation/OffLineByMembers", _FormUrlEncodedContent))).Content.ReadAsStringAsync();
                // Any non-empty reply text is shown as an error and an empty body counts as
                // success; the form closes either way.
                if (_response != "")
                {
                    await DisplayAlert("Error", _response, AppResources.Resources.BTNClose);
                }

                AddEdit_Data.IsVisible = false;
            }
            catch (Exception)
            {
            }
            // The list reloads even after a failure, so it shows the server's current state.
            overlay.IsVisible = false;
            LoadData();
        }

        /// <summary>
        /// Stores the reference number and remarks against the unpaid donation chosen in
        /// ItemSelected, identified by mDonationID.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                FormUrlEncodedContent _FormUrlEncodedContent = new FormUrlEncodedContent(new[]
                {
                     new KeyValuePair <string, string> ("id", mDonationID.ToString()),
                     new KeyValuePair <string, string> ("refno", RefNo.Text),
                    new KeyValuePair <string, string> ("remarks", Remarks.Text)
                });
                HttpClient _httpClient = new HttpClient();
                var _response = await (await (_httpClient.PostAsync(InitData.URL + "Donation/OfflineReceipt", _FormUrlEncodedContent))).Content.ReadAsStringAsync();
                // As with the other posts, a non-empty reply is shown as an error, and the panel
                // still closes.
                if (_response != "")
                {
                    await DisplayAlert("Error", _response, AppResources.Resources.BTNClose);
                }

                Offline_Data.IsVisible = false;
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            LoadData();
        }
        private void BtnOfflineClose_Clicked(object sender, EventArgs e)
        {
            Offline_Data.IsVisible = false;
        }
        /// <summary>
        /// Deletes the unpaid donation held in mDonationID, then hides the panel and reloads the
        /// list whether or not the server reported a problem.
        /// </summary>
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {
                FormUrlEncodedContent _FormUrlEncodedContent = new FormUrlEncodedContent(new[]
                {
                     new KeyValuePair <string, string> ("id", mDonationID.ToString())
                });
                HttpClient _httpClient = new HttpClient();
                var _response = await (await (_httpClient.PostAsync(InitData.URL + "Donation/DeleteUnpaid", _FormUrlEncodedContent))).Content.ReadAsStringAsync();
                if (_response != "")
                {
                    await DisplayAlert("Error", _response, AppResources.Resources.BTNClose);
                }

                Offline_Data.IsVisible = false;
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            LoadData();
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private void BtnPaidInfoClose_Clicked(object sender, EventArgs e)
        {
            View_PaidInfo.IsVisible = false;
        }

        /// <summary>
        /// Opens the donation help page on the configured help site, passing the app language.
        /// </summary>
        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "home/donation?language=" + InitData.AppLanguage));
        }

    }
}
