/*
 * A Xamarin.Forms page that lists members with pending fees for the current community, fetched
 * from memberfees/GetPending, and filters the list by member name from a search box. Each time the
 * page appears it reloads the list and the receipt-type picker. Selecting a row opens a Paytm
 * payment page. Each row's context actions offer Call, which dials directly or shows a panel of
 * contact numbers, and, for some user types, Pay Offline. Pay Offline fills an entry panel, stores
 * the row's ids in mCommunityID, mFamilyID and mYearID, and its Save posts them to memberfees and
 * reloads the list.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;

using Newtonsoft.Json;
using Community.AppResources;
using Xamarin.Essentials;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PendingMemberFees : ContentPage
    {
        /// <summary>
        /// Flips each time a cell with the default background is coloured, so colours alternate in
        /// the order cells appear; it is not reset when the list reloads.
        /// </summary>
        private bool isRowEven;
        /// <summary>
        /// Full list from the last successful load; the search filters from it and checks it for
        /// null before the first load finishes.
        /// </summary>
        private ObservableCollection<ClsPendingFees> ListViewData;
        private ObservableCollection<ClsRecTypeMst> PickerDatas_Rectype;
        /// <summary>
        /// Stay zero until Pay Offline copies them from a row; AddUpdateData sends whatever they
        /// hold.
        /// </summary>
        int mCommunityID = 0, mFamilyID = 0, mYearID = 0;

        public PendingMemberFees()
        {
            InitializeComponent();
            ListDetail.ItemTemplate = LoadDataTemplate();
            // Runs on every appearance, including coming back from the payment page, so the
            // pending list is fetched again each time.
            this.Appearing += _Appring;
            if (Device.RuntimePlatform == "Android")
                SearchinListView.HeightRequest = 40;
        }

        /// <summary>
        /// Both loads are async void and start without waiting for each other; each shows and hides
        /// the overlay itself.
        /// </summary>
        private void _Appring(object sender, EventArgs e)
        {
            Title = "Pending Member(s) Fees";
            LoadData();
            LoadPickerData();

          }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ListViewData == null) { return; }
            // Matching uppercases both sides, so "ram" matches "Ramesh"; the filtered result is a
            // LINQ query, not the ObservableCollection.
            if (string.IsNullOrEmpty(e.NewTextValue))
                ListDetail.ItemsSource = ListViewData;
            else
                ListDetail.ItemsSource = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()));
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var data = (ClsPendingFees)e.SelectedItem;
                Title = "";
                // Joins family and year ids with a hyphen, e.g. family 12 and year 3 give "12-3".
                string key = data.familyid.ToString() + "-" + data.yearid.ToString();
                // The merchant settings are passed as one comma-joined string in this fixed order.
                string supportingparameters = InitData.merchantid + "," + InitData.merchantkey + "," + InitData.industrytype + "," + InitData.transactionurl
                    + "," + InitData.transactionwebsite + "," + InitData.transactionstatusurl;
                Navigation.PushAsync(new PaymentPaytm(data.familyid.ToString(), key, data.feesamount.ToString(), supportingparameters, InitData.URL + "paytm/MemberFeesCallBack"));

            }
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData returns at its first await, so IsBusy goes back to false right away rather
            // than when the data arrives.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }


        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still on the default colour are painted, so a cell that appears again
                // keeps the colour it was first given.
                if (viewCell.View.BackgroundColor == Color.Default)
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

        }

        /// <summary>
        /// Load Data from API
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;

            string jsondata = "";
            // Any failure, from the request or the parsing, is shown as an alert with the
            // exception message; the overlay is hidden on both paths.
            try
            {var request = new FormUrlEncodedContent(new[]
                  {
                       new KeyValuePair<string,string>("communityid", Convert.ToString(InitData.CommunityID) ),
                  });
                HttpClient Client = new HttpClient();
                var response = await Client.PostAsync(InitData.URL + "memberfees/GetPending", request);
                jsondata = await response.Content.ReadAsStringAsync();

                // A body of "null" gives a null model, and the ObservableCollection constructor
                // then throws, which the catch reports.
                var model = JsonConvert.DeserializeObject<List<ClsPendingFees>>(jsondata);
                ListViewData = new ObservableCollection<ClsPendingFees>(model);
                ListDetail.ItemsSource = ListViewData;
                // The count shows the size of the full list, not of a search result.
                RecordCount.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, Community.AppResources.Resources.BTNClose);
            }
            overlay.IsVisible = false;
        }

        private async void LoadPickerData()
        {

            overlay.IsVisible = true;
            // Errors are swallowed, so the picker keeps whatever items it had.
            try
            {
                HttpClient Client = new HttpClient();

                var response = await Client.PostAsync(InitData.URL + "memberfees/GetRecType", null);
                var mode = await response.Content.ReadAsStringAsync();
                var model = JsonConvert.DeserializeObject<List<ClsRecTypeMst>>(mode);
                PickerDatas_Rectype = new ObservableCollection<ClsRecTypeMst>(model);
                // An empty result leaves the picker's previous source in place.
                if (PickerDatas_Rectype.Count > 0)
                {
                    rectype.ItemsSource = PickerDatas_Rectype;
                }

            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;

        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            // Hides the offline entry panel without sending anything.
            AddEdit_Data.IsVisible = false;

        }

        private void BtnViewContact_Close_Clicked(object sender, EventArgs e)
        {
            View_ContactNos.IsVisible = false;
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            int SaveBool = 0;
            string errMsg = "";
            if (SaveBool == 0)
                AddUpdateData();
            else
                DisplayAlert("Error", errMsg, Community.AppResources.Resources.Ok);
        }

        /// <summary>
        /// Add Update Data
        /// </summary>
        protected async void AddUpdateData()
        {
            try
            {

                overlay.IsVisible = true;

                // Finds the id by matching the picker's selected text to each type's rectype; with
                // no match FirstOrDefault gives null and reading rectypeid throws, which the catch
                // reports.
                var rectypeid = PickerDatas_Rectype.FirstOrDefault(x => x.rectype.Equals(rectype.Items[rectype.SelectedIndex])).rectypeid;


                var request = new FormUrlEncodedContent(new[]
                    {
                        new KeyValuePair<string, string>("communityid",mCommunityID.ToString()),
                        new KeyValuePair<string, string>("familyid",mFamilyID.ToString()),
                        new KeyValuePair<string, string>("yearid",mYearID.ToString()),
                        new KeyValuePair<string, string>("refno",refno.Text),
                        new KeyValuePair<string, string>("recdate", recdate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)),
                        new KeyValuePair<string, string>("rectype",rectypeid.ToString()),
                        new KeyValuePair<string, string>("remarks",remarks.Text),
                        new KeyValuePair<string, string>("recby",InitData.LoginID.ToString()),
                        new KeyValuePair<string,string>("amount", amount.Text),

                    });

                HttpClient Client = new HttpClient();

                var response = await Client.PostAsync(InitData.URL + "memberfees", request);
                var resData = await response.Content.ReadAsStringAsync();
                // The list reload starts without being awaited, so the reply message can show
                // before the refreshed rows.
                LoadData();
                AddEdit_Data.IsVisible = false;

                overlay.IsVisible = false;
                // Any non-empty text the server returns is shown as it stands.
                if (resData != "")
                {
                    await DisplayAlert("Message", resData, "Ok");

                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, Community.AppResources.Resources.Ok);
                overlay.IsVisible = false;
            }
        }


        /// <summary>
        /// This function called when binding context is changed. Based upon the buttons click event 
        /// will get fired.
        /// Context Menu for each row
        /// </summary>
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            var item = (ViewCell)sender;
            // Only rows bound to ClsPendingFees get actions; each action carries the row model in
            // CommandParameter for its handler.
            if (item.BindingContext is ClsPendingFees)
            {
                MenuItem menucall = new MenuItem();
                menucall.Clicked += MenuItem_Call_Clicked;
                menucall.Text = "Call";
                menucall.IsDestructive = true;
                menucall.CommandParameter = item.BindingContext;
                item.ContextActions.Add(menucall);

                // Pay Offline is added only for user types 0, 2, 4 and 5; every row gets Call.
                if (InitData.UserType == 0 || InitData.UserType==2 || InitData.UserType == 4 || InitData.UserType == 5)
                {
                    menucall = new MenuItem();
                    menucall.Clicked += MenuItem_PayOffLine_Clicked;
                    menucall.Text = "Pay Offline";
                    menucall.IsDestructive = true;
                    menucall.CommandParameter = item.BindingContext;
                    item.ContextActions.Add(menucall);
                }

            }
        }


        private void MenuItem_Call_Clicked(object sender, EventArgs e)
        {
            var menu = (MenuItem)sender;
            var Model = (ClsPendingFees)menu.CommandParameter;
            // Only an exactly empty alternateno dials directly; any other value, null included,
            // opens the panel with both numbers.
            if (Model.alternateno == "")
            {
                Launcher.OpenAsync(new System.Uri("tel:" + Model._mobileno));
            }
            else
            {
                lblMobileNo.Text = Model._mobileno;
                lblalternateno.Text = Model._alternateno;

                // Each label dials its own number when tapped, using the model captured from the
                // row.
                var _safeDialTap1 = new TapGestureRecognizer();
                _safeDialTap1.Tapped += (s, ef) => {
                    Launcher.OpenAsync(new System.Uri("tel:" + Model._mobileno));
                };
                // Each Call replaces the tap recognizer on the labels, so only the current
                // member's numbers are dialled.
                lblMobileNo.GestureRecognizers.Clear();
                lblMobileNo.GestureRecognizers.Add(_safeDialTap1);

                // The alternate label gets its own recognizer, dialling _alternateno.
                var _safeDialTap = new TapGestureRecognizer();
                _safeDialTap.Tapped += (s, ef) => {
                    Launcher.OpenAsync(new System.Uri("tel:" + Model._alternateno));
                };
                lblalternateno.GestureRecognizers.Clear();
                lblalternateno.GestureRecognizers.Add(_safeDialTap);



                // The panel stays visible until its close button runs
                // BtnViewContact_Close_Clicked.
                View_ContactNos.IsVisible = true;
            }
        }


        private void MenuItem_PayOffLine_Clicked(object sender, EventArgs e)
        {
            var menu = (MenuItem)sender;
            var Model = (ClsPendingFees)menu.CommandParameter;

            // These ids are what Save sends, so they must come from the row before AddUpdateData
            // runs.
            mYearID = Model.yearid;
            mCommunityID = Model .communityid;
            mFamilyID = Model.familyid;
            familyid.Text = Model.familyid.ToString();
            membername.Text = Model.membername;
            nativename.Text = Model.nativename;
            duration.Text = Model.FromTo;
            // The reference number is cleared and the amount is prefilled with the row's fee, both
            // editable before Save.
            refno.Text = "";
            amount.Text = Model.feesamount.ToString();
            // The panel is closed either by Close or by a Save that completes without an
            // exception.
            AddEdit_Data.IsVisible = true;

        }

    }

}
