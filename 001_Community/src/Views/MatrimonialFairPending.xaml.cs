/*
 * Shows the unpaid entries of one matrimonial fair, fetched by POST with the fair id and the
 * logged-in user's id, and grouped in the list by native name. Tapping a row opens one of two
 * payment paths, depending on whether the entry has payment-gateway settings; otherwise it shows
 * an alert. Per-row context actions vary with the user type, and offer viewing, offline payment,
 * renaming and deletion. Handlers store the chosen person in mID before calling AddUpdateData,
 * UpdateName or DeleteRecord, which read it to build their requests. The overlay is shown while
 * each request runs.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Xamarin.Essentials;
using Community.AppResources;
using Newtonsoft.Json;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFairPending : ContentPage
    {
        /// <summary>
        /// Built by LoadData with one group per distinct native name, and bound as the list's
        /// ItemsSource.
        /// </summary>
        private ObservableCollection<ModelFairPendingGroup> mListViewData = new ObservableCollection<ModelFairPendingGroup>();
        /// <summary>
        /// Person id of the row last acted on; every request method that sends personid reads it,
        /// so handlers must set it before calling them.
        /// </summary>
        int mID = 0;
        int mFairID = 0;

        /// <summary>
        /// Flat list as deserialized from the server; its count, not the number of groups, is what
        /// RowCounts shows.
        /// </summary>
        private ObservableCollection<ModelFairPending> ListViewData;
        /// <summary>
        /// Alternation toggle for Cell_Appearing; LoadData resets it so each reload starts striping
        /// with the odd-row colour.
        /// </summary>
        private bool isRowEven = false;
        /// <summary>
        /// Set when the online payment page is pushed, so that the next Appearing reloads the list
        /// once.
        /// </summary>
        private bool ReturnFromPayOnline = false;
        /// <summary>
        /// Built as profile id, a hyphen, then fair id; for example, profile id P12 and fair id 7
        /// give P12-7.
        /// </summary>
        string OrderID = "";
        public MatrimonialFairPending(int FairID)
        {
            InitializeComponent();
            mFairID = FairID;
            // Appearing fires again whenever a pushed page is popped, which is where the title
            // cleared by the View action is restored.
            this.Appearing += _Appring;
            // LoadData is async void, so the constructor returns before the data arrives.
            LoadData();
        }

        private void _Appring(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.UnpaidMatrimonialFair;
            // The flag is cleared before reloading, so later appearances of the page don't fetch
            // again.
            if (ReturnFromPayOnline)
            {
                ReturnFromPayOnline = false;
                LoadData();
            }
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;
        }

        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only cells still at the default colour are painted, so a cell that appears again
                // keeps its colour and does not flip the toggle; stripes follow the order in which
                // cells appear, not the item index.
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

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                object selectedItem = e.SelectedItem;
                ModelFairPending details = (ModelFairPending)selectedItem;
                // There are three cases: payable with empty merchant id and key opens the offline
                // entry form, payable with gateway settings goes online, and anything else shows
                // an alert.
                if (details.canpay && details.merchantid =="" && details.merchantkey =="")
                {
                    mID = details.personid;
                    refno.Text = details.refno;
                    amount.Text = details.fairamount.ToString();
                    // A non-zero amount means a payment is already recorded, so its date is
                    // prefilled; otherwise the form starts at today.
                    if (details.amount != 0)
                    {
                        paiddate.Date = Convert.ToDateTime(details.paiddate);
                    }
                    else
                    {
                        paiddate.Date = DateTime.Today.Date;
                    }

                    AddEdit_Data.IsVisible = true;
                }
                else if (details.canpay)
                {
                    mID = details.personid;
                    OrderID = details.profileid + "-" + details.fairid.ToString();

                    // Six gateway settings are joined with commas in this fixed order into the
                    // single string that PaymentPaytm receives.
                    string strPaytmParam = details.merchantid + "," + details.merchantkey + "," + details.industrytype + "," + details.transactionurl + "," + details.transactionwebsite + "," + details.transactionstatusurl;
                    ReturnFromPayOnline = true;
                    // The callback URL carries the order id and the paying login id as query
                    // parameters.
                    Navigation.PushAsync(new PaymentPaytm(details.profileid, OrderID, details.fairamount.ToString(),strPaytmParam,InitData.URL +"paytm/MatrimonialCallBack?orderid=" + OrderID + "&paidby="  + InitData.LoginID.ToString()));
                }
                else 
                {
                    DisplayAlert("Message", "Date is over for payment", "Close");
                }
            }
            // Clearing the selection lets the same row be tapped again; this raises ItemSelected
            // with null, which the check above ignores.
            ListDetail.SelectedItem = null;

        }

        protected async void LoadData()
        {
            // The groups are emptied before the request, so if it fails the list shows nothing and
            // RowCounts keeps its previous text.
            mListViewData.Clear();
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient httpClient = new HttpClient();
                // Parameters travel in the query string, and the POST body is null.
                var response = await httpClient.PostAsync(InitData.URL + "events/GETMatrimonialFairPending?fairid=" + mFairID.ToString() + "&personid=" + InitData.LoginID.ToString(), null);

                string data = await response.Content.ReadAsStringAsync();
                List<ModelFairPending> TempData = JsonConvert.DeserializeObject<List<ModelFairPending>>(data);
                ListViewData = new ObservableCollection<ModelFairPending>(TempData);

                if (ListViewData.Count > 0)
                {
                    foreach (ModelFairPending details in ListViewData)
                    {
                        // Groups are found by a linear scan on native name, and Single cannot see
                        // duplicates because a group is added only when none matches; for example,
                        // items named A, B, A yield group A with two items and group B with one.
                        if (mListViewData.Any(datas => datas.Nativename == details.nativename) == false)
                            mListViewData.Add(new ModelFairPendingGroup(details.nativename));
                        mListViewData.Single(datas => datas.Nativename == details.nativename).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    // With no rows, the source is cleared rather than left bound to the emptied
                    // groups.
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception)
            {

            }
            // Reached after both success and a caught exception, so the overlay never stays up.
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Wired per cell; it adds context actions built from the cell's bound item, with the item
        /// itself as CommandParameter.
        /// </summary>
        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();

            var viewCell = (ViewCell)sender;
            if (viewCell != null)
            {
                ModelFairPending EditItem = viewCell.BindingContext as ModelFairPending;
                if (EditItem != null)
                {
                    MenuItem Edit = new MenuItem { Text = "View", IsDestructive = true, CommandParameter = viewCell.BindingContext };
                    Edit.Clicked += MenuItem_View_Clicked;
                    viewCell.ContextActions.Add(Edit);

                    // Every entry gets View; user types 0, 2 and 4 also get Edit Name and Delete,
                    // plus Pay Offline when the entry can still be paid.
                    if ((InitData.UserType == 0) || (InitData.UserType == 2) || (InitData.UserType == 4))
                    {
                        if (EditItem.canpay)
                        {
                            Edit = new MenuItem { Text = "Pay Offline", IsDestructive = true, CommandParameter = viewCell.BindingContext };
                            Edit.Clicked += MenuItem_PayOffLine_Clicked;
                            viewCell.ContextActions.Add(Edit);
                        }
                        Edit = new MenuItem { Text = "Edit Name", IsDestructive = true, CommandParameter = viewCell.BindingContext };
                        Edit.Clicked += MenuItem_EditName_Clicked;
                        viewCell.ContextActions.Add(Edit);
                        Edit = new MenuItem { Text = AppResources.Resources.BTNDelete, IsDestructive = true, CommandParameter = viewCell.BindingContext };
                        Edit.Clicked += MenuItem_Delete_Clicked;
                        viewCell.ContextActions.Add(Edit);
                    }

                }
            }
        }

        private void MenuItem_EditName_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ModelFairPending details = (ModelFairPending)mi.CommandParameter;
            mID = details.personid;
            membername.Text = details.membername;
            AddEdit_Name.IsVisible = true;
        }

        private void MenuItem_View_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ModelFairPending details = (ModelFairPending)mi.CommandParameter;
            // The title is set again by _Appring when this page reappears.
            this.Title = "";  // to avoid title reoccurance
            Navigation.PushAsync(new PersonDetails(details.personid, "MAT", true, 0));
        }

        /// <summary>
        /// Fills the same offline payment form as the tap path, but without the merchant check, so
        /// privileged users can record offline payment for entries that have gateway settings.
        /// </summary>
        private void MenuItem_PayOffLine_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ModelFairPending details = (ModelFairPending)mi.CommandParameter;
            mID = details.personid;
            refno.Text = details.refno;
            amount.Text = details.fairamount.ToString();
            if (details.amount != 0)
            {
                paiddate.Date = Convert.ToDateTime(details.paiddate);
            }
            else
            {
                paiddate.Date = DateTime.Today.Date;
            }

            AddEdit_Data.IsVisible = true;
        }

        private void MenuItem_Delete_Clicked(object sender, EventArgs e)
        {
            var mi = ((MenuItem)sender);
            ModelFairPending details = (ModelFairPending)mi.CommandParameter;
            // Set first because DeleteRecord reads mID when it builds its form.
            mID = details.personid;
            DeleteRecord();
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
                // The paid date is formatted with the invariant culture as two-digit day, English
                // three-letter month and four-digit year, whatever the device culture.
                var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("fairid", mFairID.ToString()),
                            new KeyValuePair<string, string>("personid", mID.ToString()),
                            new KeyValuePair<string, string>("paiddate", paiddate.Date.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture)),
                            new KeyValuePair<string, string>("refno", refno.Text),
                            new KeyValuePair<string, string>("amount", amount.Text),
                            new KeyValuePair<string, string>("remarks", remarks.Text),
                            new KeyValuePair<string, string>("recdby", InitData.LoginID.ToString())

                        });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "Events/SaveMatrimonialFees", formContent);

                string data = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;

                // The reload is not awaited, so the server's reply text, when non-empty, is shown
                // while the list refreshes.
                LoadData();
                if (data != "")
                {
                    await DisplayAlert("Message", data, "Ok");
                }
            }
            catch (Exception x)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", x.Message, "Close");
            }
            // The form closes after both success and error.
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
        /// <summary>
        /// Unlike saving a payment, renaming does not reload the list, so the shown name changes
        /// only on the next load.
        /// </summary>
        protected async void UpdateName()
        {
            try
            {
                overlay.IsVisible = true;
                var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("personid", mID.ToString()),
                            new KeyValuePair<string, string>("membername", membername.Text),
                            new KeyValuePair<string, string>("update_by", InitData.LoginID.ToString())
                        });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "FamilyDetails/UpdateMemberName", formContent);

                string data = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                if (data != "")
                {
                    await DisplayAlert("Message", data, "Ok");
                }
            }
            catch (Exception x)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", x.Message, "Close");
            }
            // The rename form closes whether or not the request succeeded.
            AddEdit_Name.IsVisible = false;
        }

        /// <summary>
        /// Removes the person in mID from the fair in mFairID, then reloads the list and shows any
        /// reply text from the server.
        /// </summary>
        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                var formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("fairid", mFairID.ToString()),
                            new KeyValuePair<string, string>("personid", mID.ToString())
                        });
                var httpClient = new HttpClient();
                var response = await httpClient.PostAsync(InitData.URL + "Events/DeleteMatrimonialFairMember", formContent);

                string data = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;

                LoadData();
                if (data != "")
                {
                    await DisplayAlert("Message", data, "Ok");
                }
            }
            catch (Exception x)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", x.Message, "Close");
            }
        }
    }
}
