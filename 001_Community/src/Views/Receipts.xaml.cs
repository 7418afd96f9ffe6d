/*
 * Code-behind for a receipts page that lists a community's receipts from a web service and lets
 * some user types add, edit or delete them in an inline form. Each time the page appears, LoadData
 * posts the community id and rebinds the list. The two pickers are filled once at construction
 * from their own endpoints. Selecting a row copies its values and id into the form. Save and
 * delete post to the service and then reload the list, with mID shared between row selection, the
 * add button and the save and delete calls.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Community.AppResources;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Receipts : ContentPage
    {
        /// <summary>
        /// Rebuilt on every load from the service reply and bound to ListDetail only when it holds
        /// at least one receipt.
        /// </summary>
        ObservableCollection<ModelReceipts> ListViewData;
        /// <summary>
        /// Kept after loading so AddUpdateData can turn the picker's selected text back into the
        /// numeric id the service expects.
        /// </summary>
        ObservableCollection<ModelReceiptFor> PickerDatas_ReceiptFor;
        ObservableCollection<ModelTranType> PickerDatas_RecType;

        /// <summary>
        /// Alternates as cells appear to pick the row background, and is reset to false at the
        /// start of each load.
        /// </summary>
        bool isRowEven = false;
        /// <summary>
        /// Id of the record in the form: 0 after the add button is pressed, otherwise the id of the
        /// last selected row, and sent as-is by both save and delete.
        /// </summary>
        int mID = 0;

        public Receipts()
        {
            InitializeComponent();
            // Only user types 0 and 5 get the add button, and ListDetail_ItemSelected checks the
            // same button's visibility, so other users can only view the list.
            if (InitData.UserType == 0 || InitData.UserType == 5)
            {
                FloatingActionButton.IsVisible = true;
            }
            else
            {
                FloatingActionButton.IsVisible = false;
            }
            LoadPickerData();
            this.Appearing += _Appring;
        }

        /// <summary>
        /// Runs on every appearance, so the list is fetched again whenever the user returns to the
        /// page and the title cleared by row selection comes back.
        /// </summary>
        private void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.ReceiptTitle;
            LoadData();
        }

        #region Common Functions ...
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // Resetting the id to 0 makes the next save create a record. The pickers are not reset
            // and keep whatever was selected last.
            mID = 0;
            recfrom.Text = "";
            recremarks.Text = "";
            recamount.Text = "";
            AddEdit_Data.IsVisible = true;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // Only cells still at the default color are painted, so a cell that appears again
            // keeps its color and does not shift the alternation. For example, after a load the
            // first painted cell gets the odd-row color and the second the even-row color.
            if (cell.View != null)
                if (cell.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven == true)
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());

                    isRowEven = !isRowEven;

                }
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            bool err = false;
            // Both checks run, so when both fields are empty the amount field ends up with focus.
            // Remarks may stay empty.
            if (string.IsNullOrEmpty(recfrom.Text))
            {
                err = true;
                recfrom.Focus();
            }
            if (string.IsNullOrEmpty(recamount.Text))
            {
                err = true;
                recamount.Focus();
            }
            if (err == false)
            {
                // AddUpdateData returns at its first await, so the form is hidden before the save
                // finishes. Its catch block makes the form visible again on failure.
                AddUpdateData();
                AddEdit_Data.IsVisible = false;
            }
        }
        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (FloatingActionButton.IsVisible == true)
            {
                if (e.SelectedItem != null)
                {
                    Title = "";
                    ModelReceipts receipt = (ModelReceipts)e.SelectedItem;

                    mID = (int)receipt.id;
                    recremarks.Text = receipt.recremarks;
                    recfrom.Text = receipt.recfrom;
                    recamount.Text = receipt.recamount.ToString();
                    // IndexOf matches the picker's displayed text against the row's names. A name
                    // not in the picker gives -1, which leaves that picker without a selection.
                    picRecFor.SelectedIndex = picRecFor.Items.IndexOf(receipt.recfor_name);
                    picRecType.SelectedIndex = picRecType.Items.IndexOf(receipt.trantype_name);

                    AddEdit_Data.IsVisible = true;
                }
                // Clearing the selection lets the same row be tapped again. The event that this
                // raises carries a null item and is skipped by the check above.
                ListDetail.SelectedItem = null;
            }
        }

        #endregion

        #region Events ...

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            try
            {
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("communityid" , InitData.mCommunityID.ToString()),
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "recexp/Receipts", formContent);
                string userJson = await response.Content.ReadAsStringAsync();

                var obj = JsonConvert.DeserializeObject<List<ModelReceipts>>(userJson);
                ListViewData = new ObservableCollection<ModelReceipts>(obj);
                // An empty reply list unbinds the list instead of binding an empty collection. The
                // count text below is still updated and shows 0.
                if (ListViewData.Count > 0)
                    ListDetail.ItemsSource = ListViewData;
                else
                    ListDetail.ItemsSource = null;

                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());


            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "recexp/receiptfor");
                string userJson = await response.Content.ReadAsStringAsync();
                var obj = JsonConvert.DeserializeObject<List<ModelReceiptFor>>(userJson);
                PickerDatas_ReceiptFor = new ObservableCollection<ModelReceiptFor>(obj);
                picRecFor.ItemsSource = PickerDatas_ReceiptFor;
            }
            catch (Exception) { }

            // Kept in a separate try block so a failure loading receipt-for options does not stop
            // the transaction types from loading.
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "recexp/rectype");
                string userJson = await response.Content.ReadAsStringAsync();
                var obj = JsonConvert.DeserializeObject<List<ModelTranType>>(userJson);
                PickerDatas_RecType = new ObservableCollection<ModelTranType>(obj);
                picRecType.ItemsSource = PickerDatas_RecType;
            }
            catch (Exception) { }
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // Both pickers must already have a selection; with SelectedIndex at -1 the Items
                // lookup throws, and the catch shows the error and then opens the form again.
                int recid = (int)PickerDatas_ReceiptFor.FirstOrDefault(x => x.recfor.Equals(picRecFor.Items[picRecFor.SelectedIndex])).id;
                // If no option matches the selected text, FirstOrDefault yields null and reading
                // id throws, which ends in the catch like the unselected case.
                int tranid = (int)PickerDatas_RecType.FirstOrDefault(x => x.trantype.Equals(picRecType.Items[picRecType.SelectedIndex])).id;
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", mID.ToString()),
                    new KeyValuePair<string, string>("communityid", InitData.mCommunityID.ToString()),
                    new KeyValuePair<string, string>("recfor", recid.ToString()),
                    new KeyValuePair<string, string>("trantype", tranid.ToString()),
                    new KeyValuePair<string, string>("recfrom", recfrom.Text),
                    new KeyValuePair<string, string>("recremarks", recremarks.Text),
                    new KeyValuePair<string, string>("recamount", recamount.Text),
                    new KeyValuePair<string, string>("recby",InitData.UserName),

                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "recexp/recsave", formContent);
                string userJson = await response.Content.ReadAsStringAsync();

                // Not awaited, so the reply message can be shown while the list is still
                // reloading.
                LoadData();

                overlay.IsVisible = false;
                // The service's reply body is shown as the message text whenever it is not empty.
                if (userJson != "")
                    await DisplayAlert("Message", userJson, "Ok");
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Ok");
                AddEdit_Data.IsVisible = true;
            }
        }
        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                // Sends only mID, so the record deleted is the last selected row, or id 0 if the
                // add button was pressed since then.
                var formContent = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("id", mID.ToString()),
                });
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "recexp/recdelete", formContent);
                string userJson = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                if (userJson != "")
                    await DisplayAlert("", userJson, "Ok");
                // The form is hidden only after a successful request. On an exception the form
                // stays open and no message is shown.
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception)
            {
                IsBusy = false;
                overlay.IsVisible = false;
            }
        }
        #endregion
    }
}
