/*
 * Shows the people recorded as paid for one matrimonial fair, grouped by native name in a list
 * with alternating row colors. LoadData fetches the list as JSON from the web service and fills
 * the grouped collection bound to the list. Tapping a row opens that person's details, and the
 * swipe actions remove a payment or open a form to edit the member's name. Saves and removals post
 * to the service, and most of them call LoadData again afterwards. The edit swipe stores the
 * chosen person in mID, which both save methods send, and the overlay view is shown while each
 * request runs.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFairPaid : ContentPage
    {
        /// <summary>
        /// Person id taken from the row last edited by swipe and sent as personid by AddUpdateData
        /// and UpdateName; it stays 0 until a swipe sets it.
        /// </summary>
        private int mID;
        /// <summary>
        /// Fair whose payments are listed; set once in the constructor and sent with every request.
        /// </summary>
        readonly int mFairID;
        /// <summary>
        /// Groups bound as the list's ItemsSource; each load clears and refills this same instance.
        /// </summary>
        readonly ObservableCollection<ModelFairPaidGroup> mListViewData = new ObservableCollection<ModelFairPaidGroup>();
        /// <summary>
        /// Flat rows from the last response; its count feeds the record-count label.
        /// </summary>
        private ObservableCollection<ModelFairPaid> ListViewData;
        /// <summary>
        /// Flipped for each cell that gets painted, so neighbouring rows alternate; LoadData resets
        /// it so striping restarts with the odd-row color.
        /// </summary>
        private bool isRowEven;
        public MatrimonialFairPaid(int FairID)
        {
            InitializeComponent();
            mFairID = FairID;
            // The title is set on every appearance, which restores it after
            // ListDetail_ItemSelected blanks it before navigating away.
            this.Appearing += _Appring;
            LoadData();
        }
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.PaidMatrimonialFair;
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default color are painted, so a cell that appears again
                // keeps its color and does not flip the toggle a second time.
                if (viewCell.View.BackgroundColor == Xamarin.Forms.Color.Default)
                  {
                    if (isRowEven)
                    {
                        // Row colors are hex strings stored under these keys in the application
                        // resources.
                        viewCell.View.BackgroundColor = Xamarin.Forms.Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        viewCell.View.BackgroundColor = Xamarin.Forms.Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    //Like zebra
                    isRowEven = !isRowEven;
                }
     
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var item = e.SelectedItem;
                ModelFairPaid Datas = (ModelFairPaid)e.SelectedItem;
                // Cleared before the push; _Appring sets it again when this page reappears.
                Title = "";
                Navigation.PushAsync(new PersonDetails(Datas.personid, "MAT", true,0));
            }
            // Clearing the selection lets the same row be tapped again; the null selection this
            // raises is skipped by the check above.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient ws_obj = new HttpClient();
                // POST with no body; the fair id and the logged-in user's id travel in the query
                // string.
                HttpResponseMessage response = await ws_obj.PostAsync(InitData.URL + "events/GETMatrimonialFairPaid?fairid=" + mFairID.ToString()+ "&personid=" + InitData.LoginID.ToString(), null);
                string jsonResult = await response.Content.ReadAsStringAsync();
                List<ModelFairPaid> Datas = JsonConvert.DeserializeObject<List<ModelFairPaid>>(jsonResult);
                ListViewData = new ObservableCollection<ModelFairPaid>(Datas);
                if (ListViewData.Count > 0)
                {
                    foreach (ModelFairPaid details in ListViewData)
                    {
                        // Groups are built in arrival order, so rows with native names A, B, A
                        // produce two groups, A holding two rows and B holding one.
                        if (!mListViewData.Any(datas => datas.Nativename == details.nativename))
                        {
                            mListViewData.Add(new ModelFairPaidGroup(details.nativename));
                        }
                        // Single finds the group that the step above ensured exists.
                        mListViewData.Single(datas => datas.Nativename == details.nativename).Add(details);
                    }

                    ListDetail.ItemsSource = mListViewData;

                }
                else
                {
                    // With an empty result the list is unbound instead of showing empty groups.
                    ListDetail.ItemsSource = null;
                }
                 // Counts people rather than groups, so the A, B, A example shows 3.
                 RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception)
            {
                
            }
            // Reached after success and after any exception, because the catch is empty, so the
            // overlay never stays up after a load.
            overlay.IsVisible = false;
        }
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            AddUpdateData();
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                HttpClient Client = new HttpClient();
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("fairid", mFairID.ToString()),
                    new KeyValuePair<string, string>("personid", mID.ToString()),
                    new KeyValuePair<string, string>("paiddate", paiddate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("refno", refno.Text),
                    new KeyValuePair<string, string>("amount", amount.Text),
                };
                HttpContent content1 = new FormUrlEncodedContent(keyValues);
                HttpResponseMessage response = await Client.PostAsync(InitData.URL + "Events/SaveMatrimonialFees", content1);
                string jsonResult = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                // The list is reloaded before the server's reply is shown.
                LoadData(); 
                // Any non-empty reply body is shown as the message text.
                if (jsonResult != "")
                {
                    await DisplayAlert("Message", jsonResult, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
            // The payment form closes whether the save succeeded or failed.
            AddEdit_Data.IsVisible = false;
        }
        private void BtnCloseName_Clicked(object sender, EventArgs e)
        {
            AddEdit_Name.IsVisible = false;
        }
        private void BtnSaveName_Clicked(object sender, EventArgs e)
        {
            UpdateName();
        }
        protected async void UpdateName()
        {
            try
            {
                overlay.IsVisible = true;
                HttpClient Client = new HttpClient();
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("personid", mID.ToString()),
                    new KeyValuePair<string, string>("membername", membername.Text),
                    new KeyValuePair<string, string>("update_by", InitData.LoginID.ToString()),
                };
                HttpContent content1 = new FormUrlEncodedContent(keyValues);
                HttpResponseMessage response = await Client.PostAsync(InitData.URL + "FamilyDetails/UpdateMemberName", content1);
                string jsonResult = await response.Content.ReadAsStringAsync(); 
                overlay.IsVisible = false;
                // Unlike a payment save, a name update does not reload the list.
                if (jsonResult != "")
                {
                    await DisplayAlert("Message", jsonResult, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
            AddEdit_Name.IsVisible = false;
        }

     
        private async void SWP_RemovePayment_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            var Model = swipeItem.BindingContext as ModelFairPaid;
            // Nothing is sent unless the user answers Yes.
            bool answer = await DisplayAlert("Are You Sure", "", "Yes", "No");
            if (answer)
            {
                overlay.IsVisible = true;
                try
                {
                    HttpClient ws_obj = new HttpClient();
                    // The payment to remove is chosen by the swiped row's person id, not by mID.
                    HttpResponseMessage response = await ws_obj.PostAsync(InitData.URL + "Events/MatrimonialFairFeesRemove?fairid=" + mFairID.ToString()+"&personid=" + Model.personid.ToString(), null);
                    string jsonResult = await response.Content.ReadAsStringAsync();
                    AddEdit_Data.IsVisible = false;
                    // The reloaded list shows the result; the reply text is not shown to the user.
                    LoadData();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Close");
                }
                overlay.IsVisible = false;
            }
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var swipeItem = sender as SwipeItem;
            var Model = swipeItem.BindingContext as ModelFairPaid;
            // Kept for the save methods, which read the person from this field rather than from
            // the form.
            mID = Model.personid;
            // The name form starts filled with the current name.
            membername.Text = Model.membername;
            this.AddEdit_Name.IsVisible = true;
        }
    }
}
