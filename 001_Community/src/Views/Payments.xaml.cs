/*
 * Lists a community's payments fetched from a web service and lets users of type 0 or 5 add, edit
 * and delete them in the AddEdit_Data panel. The constructor decides whether the add button is
 * shown and loads the transaction types for the picker, and the list is reloaded each time the
 * page appears. Selecting a row fills the panel and stores the record's id in mID, which save and
 * delete then send to the server. After a save or delete the list is fetched again, and the
 * overlay is shown while server calls run.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Payments : ContentPage
    {
        ObservableCollection<ModelPayments> ListViewData;
        ObservableCollection<ModelTranType> PickerDatas_TranType;

        /// <summary>
        /// Alternates between true and false as rows are coloured, and LoadData resets it so the
        /// first row after a reload gets the odd-row colour.
        /// </summary>
        bool isRowEven = false;
        /// <summary>
        /// Id of the record open in the panel; 0 marks a new record, which
        /// FloatingActionButton_Clicked sets and ListDetail_ItemSelected replaces with the selected
        /// row's id.
        /// </summary>
        int mID = 0;
        public Payments()
        {
            InitializeComponent();
            // Only user types 0 and 5 see the add button, and ListDetail_ItemSelected checks this
            // same visibility before it opens a row for editing.
            if (InitData.UserType == 0 || InitData.UserType == 5)
                FloatingActionButton.IsVisible = true;
            else
                FloatingActionButton.IsVisible = false;
            LoadPickerData();

            // Appearing fires each time the page is shown, so the list is fetched on first display
            // and again whenever the user comes back to the page.
            Appearing += _Appring;
        }

        void _Appring(object sender, EventArgs e)
        {
            Title = Community.AppResources.Resources.PaymentTitle;
            LoadData();
        }
        #region  Main Page

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mID = 0;
            payto.Text = "";
            payremarks.Text = "";
            payamount.Text = "";
            AddEdit_Data.IsVisible = true;
        }
        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // A cell is coloured only while its background is still Default, so a cell that
            // appears again keeps its colour and does not flip the even/odd sequence.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                else
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                // Colours follow the order in which cells appear, not their index, so the pattern
                // is odd, even, odd and so on down the rows as they scroll into view.
                isRowEven = !isRowEven;
            }
        }
        #endregion

        #region  Popup Detail Page


        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            // True here means a required field is empty; with both Pay To and Amount empty, focus
            // ends on the amount field because it is checked last.
            bool isValid = false;
            if (string.IsNullOrEmpty(payto.Text))
            {
                isValid = true;
                payto.Focus();
            }
            if (string.IsNullOrEmpty(payamount.Text))
            {
                isValid = true;
                payamount.Focus();
            }

            // The panel is hidden as soon as the save request starts, while AddUpdateData runs on
            // and reloads the list when the server answers.
            if (!isValid)
            {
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
            if (FloatingActionButton.IsVisible)
            {
                // SelectedItem is null when the line below clears the selection, which raises this
                // event a second time.
                if (e.SelectedItem != null)
                {
                    Title = "";
                    ModelPayments modelPayments = (ModelPayments)e.SelectedItem;
                    // Keeps the id so that a later save updates this record and a delete removes
                    // it.
                    mID = (int)modelPayments.id;
                    payremarks.Text = modelPayments.payremarks;
                    payto.Text = modelPayments.payto;
                    payamount.Text = modelPayments.payamount.ToString();
                    // Matches the record's type name against the picker's item texts; if no text
                    // matches, IndexOf returns -1 and the picker has no selection.
                    picTranType.SelectedIndex = picTranType.Items.IndexOf(modelPayments.trantype_name);
                    AddEdit_Data.IsVisible = true;
                }
                // Clearing the selection lets the same row be tapped again to reopen it.
                ListDetail.SelectedItem = null;
            }
        }
        #endregion

        #region "DATABASE CALL  -- LOAD DATA FROM TABLE"
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;

             try
            {
                var nvc = new FormUrlEncodedContent(new[]
                {
                     new KeyValuePair<string, string>("communityid", InitData.mCommunityID.ToString())
                });

                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "recexp/Payments", nvc);
                var dataString = await response.Content.ReadAsStringAsync();
                // The JSON is read as a list of ModelPayments; an empty list sets ItemsSource to
                // null and the label shows 0, while any exception is ignored and the previous list
                // stays in place.
                var Datas = JsonConvert.DeserializeObject<List<ModelPayments>>(dataString);
                ListViewData = new ObservableCollection<ModelPayments>(Datas);
                if(ListViewData.Count>0)
                    ListDetail.ItemsSource = ListViewData;
                else
                    ListDetail.ItemsSource = null;
                RowCounts.Text = $"{ListViewData.Count()} રેકોર્ડ";
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
        }

        async void LoadPickerData()
        {
            overlay.IsVisible = true;          
            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(InitData.URL  + "recexp/rectype");
                var dataString = await response.Content.ReadAsStringAsync();
                var TranTypes = JsonConvert.DeserializeObject<List<ModelTranType>>(dataString);
                // The type list is kept so AddUpdateData can turn the chosen picker text back into
                // a type id.
                PickerDatas_TranType = new ObservableCollection<ModelTranType>(TranTypes);
                picTranType.ItemsSource = PickerDatas_TranType;
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Message", ex.Message, "Ok");
            }
        }
        #endregion

        #region "DATABASE CALL -- UPDATE DATA TO TABLE"
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // Finds the loaded type whose trantype equals the picker's selected text and sends
                // that type's id, not the picker index.
                int trantype = (int)PickerDatas_TranType.FirstOrDefault(x => x.trantype.Equals(picTranType.Items[picTranType.SelectedIndex])).id;
                // mID is sent together with the form values: 0 for a record added from the add
                // button, or the id of the row opened for editing.
                var content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string,string>("id", mID.ToString()),
                    new KeyValuePair<string,string>("communityid", InitData.mCommunityID.ToString()),
                    new KeyValuePair<string,string>("trantype", trantype.ToString()),
                    new KeyValuePair<string,string>("payto", payto.Text),
                    new KeyValuePair<string,string>("payremarks", payremarks.Text),
                    new KeyValuePair<string,string>("payamount", payamount.Text),
                    new KeyValuePair<string,string>("payby", InitData.UserName),
                });
                var client = new HttpClient();
                var message = await client.PostAsync(InitData.URL + "recexp/paysave", content);
                var returnValue = await message.Content.ReadAsStringAsync();
                // Reloads the list so it shows the saved record; LoadData sets the overlay itself,
                // so the server's reply text may be shown while that reload is still running.
                LoadData();

                overlay.IsVisible = false;
                // The server's reply body is shown as the message, and an empty reply shows
                // nothing.
                if (returnValue != "")
                    await DisplayAlert("Message", returnValue, "Ok");
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Message", ex.Message, "Ok");
            }
        }

        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
               
                var content = new FormUrlEncodedContent(new[] {
                    new KeyValuePair<string, string>("id", mID.ToString())
                });
                var client = new HttpClient();
                var message = await client.PostAsync(InitData.URL  + "recexp/paydelete", content);
                var returnValue = await message.Content.ReadAsStringAsync();
                // Reloads the list after the delete; if the panel was opened from the add button,
                // mID is 0 and that id is what gets sent.
                LoadData();

                overlay.IsVisible = false;
                if (returnValue != "")
                    await DisplayAlert("", returnValue, "Ok");
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("", ex.Message, "Ok");
            }
        }
        #endregion
    }
}
