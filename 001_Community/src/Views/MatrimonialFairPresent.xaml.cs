/*
 * Lists one family's members for a single matrimonial fair, grouped by status, and lets the user
 * register a member or pay the fair fee. LoadData posts the fair and family IDs to the server,
 * deserializes the reply and buckets each member into a group keyed by its status string, then
 * binds the groups to ListDetail. Tapping a member whose fairid is 0 fills the AddEdit_Data form;
 * BtnRegister_Clicked validates height and weight, posts them and reloads. Tapping a member with a
 * merchant ID opens PaymentPaytm and sets ReturnFromPayOnline, so the next Appearing reloads the
 * list once.
 */
using Community.AppResources;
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
    public partial class MatrimonialFairPresent : ContentPage
    {        
        /// <summary>
        /// ListViewData holds the flat deserialized list; mListViewData holds the groups built from
        /// it and is what ListDetail shows.
        /// </summary>
        ObservableCollection<ModelMyMatrimonial> ListViewData;
        ObservableCollection<ModelMyMatrimonialGroup> mListViewData = new ObservableCollection<ModelMyMatrimonialGroup>();
        /// <summary>
        /// Flipped each time a default-coloured cell appears, so the two row colours alternate in
        /// the order cells appear.
        /// </summary>
        bool isRowEven;
        public int mFairID;        
        public int mPersonid;        
        /// <summary>
        /// Set just before the payment page is pushed and cleared in _Appring, so only the first
        /// return from payment triggers a reload.
        /// </summary>
        private bool ReturnFromPayOnline = false;
        string OrderID = "";
        public MatrimonialFairPresent(int FairID, string MoreRemarks)
        {
            InitializeComponent();            
            mFairID = FairID;
            Remarks.Text = MoreRemarks;     
            
            Appearing += _Appring;
            // The first Appearing does not load because ReturnFromPayOnline starts false, so the
            // initial load happens here.
            LoadData();
        }
        private void _Appring(object sender, EventArgs e)
        {
            Title = Community.AppResources.Resources.MatrimonialFairRegistrationTitle;
            
            if (ReturnFromPayOnline)
            {
                // Reset before reloading so that later appearances, such as returning from other
                // pages, do not fetch again.
                ReturnFromPayOnline = false;
                this.LoadData();
            }
        }

        void BtnClose_Clicked(System.Object sender, System.EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        void FloatingActionButton_Clicked(System.Object sender, System.EventArgs e)
        {
        }

        void Cell_Appearing(System.Object sender, System.EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // Only cells still at the default background get a colour, so a view that was already
            // coloured keeps it and does not flip isRowEven.
            if ((cell.View != null) && (cell.View.BackgroundColor == Xamarin.Forms.Color.Default))
            {
                if (isRowEven)
                    cell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString());
                else
                    cell.View.BackgroundColor = Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString());
                isRowEven = !isRowEven;
            }
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Cleared first so that reloading does not duplicate groups or members.
                mListViewData.Clear();

                HttpClient client = new HttpClient();
                var url = $"{InitData.URL}Events/GetMyMatrimonialMember?fairid={mFairID}&familyid={InitData.FamilyID}";
                // The request has no body; both parameters travel in the query string.
                var response = await client.PostAsync(url, null);
                var msg = await response.Content.ReadAsStringAsync();

                List<ModelMyMatrimonial> _events = Newtonsoft.Json.JsonConvert.DeserializeObject<List<ModelMyMatrimonial>>(msg);
                ListViewData = new ObservableCollection<ModelMyMatrimonial>(_events);
                foreach (ModelMyMatrimonial details in ListViewData)
                {
                    // Creates a group the first time a status appears; statuses A, B, A give two
                    // groups, A holding two members in list order.
                    if (!mListViewData.Any(Group => Group.Status == details.status))
                    {
                        mListViewData.Add(new ModelMyMatrimonialGroup(details.status));
                    }
                    // At most one group exists per status, and the check above guarantees one, so
                    // Single finds exactly one.
                    mListViewData.Single(Group => Group.Status == details.status)                        
                        .Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            // Reached after both success and a caught error, so the overlay never stays up after a
            // failure.
            overlay.IsVisible = false;
        }

        void ListDetail_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelMyMatrimonial mItem = (ModelMyMatrimonial)e.SelectedItem;

                if (mItem.fairid == 0)
                {
                    // Kept for BtnRegister_Clicked, which sends it as personid.
                    mPersonid = mItem.personid;
                    membername.Text = mItem.membername;
                    nativename.Text = mItem._nativename;
                    maternalhome.Text = mItem._maternalhome;
                    myimg.Source = mItem.photoImg;
                    height.Text = mItem.height.ToString();
                    weight.Text = mItem.weight.ToString();

                    AddEdit_Data.IsVisible = true;
                }
                else if (mItem.merchantid != "")
                {
                    // Profile 12 at fair 3 gives OrderID "12-3".
                    OrderID = mItem.profileid.ToString() + "-" + mItem.fairid.ToString();
                    ReturnFromPayOnline = true;
                    // The six merchant settings are joined with commas into one string for
                    // PaymentPaytm.
                    string asd = $"{mItem.merchantid},{mItem.merchantkey},{mItem.industrytype},{mItem.transactionurl},{mItem.transactionwebsite},{mItem.transactionstatusurl}";
                    Navigation.PushAsync(new PaymentPaytm(mItem.profileid, OrderID, mItem.fairamount.ToString(), asd, InitData.URL + "paytm/MatrimonialCallBack"));
                }
            }
            // Clearing the selection lets the same row be tapped again; the resulting
            // null-selection event is ignored by the check above.
            this.ListDetail.SelectedItem = null;
        }

        private async void BtnRegister_Clicked(object sender, EventArgs e)
        {
            // A failed parse leaves 0, so empty or non-numeric text such as "abc" hits the error
            // alert below.
            double.TryParse(height.Text, out double h);
            double.TryParse(weight.Text, out double w);
            if (w <= 0 || h <= 0)
            {
                await DisplayAlert("Error", "Wrong Height or Weight", "Ok");
            }
            else
            {
                overlay.IsVisible = true;
                try
                {
                    var formContent = new FormUrlEncodedContent(new[]
                    {
                    new KeyValuePair<string, string>("fairid", mFairID.ToString()),
                    new KeyValuePair<string, string>("personid", mPersonid.ToString()),
                    new KeyValuePair<string, string>("height", height.Text),
                    new KeyValuePair<string, string>("weight", weight.Text),
                    new KeyValuePair<string, string>("registerby", InitData.LoginID.ToString())
                });
                    HttpClient client = new HttpClient();
                    var response = await client.PostAsync($"{InitData.URL}Events/RegisterMatrimonialMember", formContent);
                    // The reply body is read but not inspected; the form closes and the list
                    // reloads whatever the server returned.
                    var datatrue = await response.Content.ReadAsStringAsync();

                    AddEdit_Data.IsVisible = false;
                    // Not awaited; LoadData shows its own overlay and reports its own errors.
                    LoadData();
                }
                catch (Exception ex)
                {
                    await DisplayAlert("Error", ex.Message, "Close");
                }
                overlay.IsVisible = false;
            }
        }
    }
}
