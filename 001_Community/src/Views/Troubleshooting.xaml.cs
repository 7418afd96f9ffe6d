/*
 * A Xamarin.Forms page that loads troubleshooting entries from the server and lets the user view,
 * create, edit and delete entries, add notes, and see who read an entry. Panels on the same page
 * (view, add/edit, notes, read logs, notes logs) are shown and hidden through IsVisible rather
 * than by navigating. mID holds the entry currently in focus. It is set by row selection or
 * swipe-edit and reset to 0 by the add button, and every save, delete, read-mark and log request
 * reads it. Each server call is a POST to InitData.URL plus a path, with the overlay shown while
 * it runs. Every change ends by calling LoadData to refresh the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Linq;

using Newtonsoft.Json;
using ZXing;

using static ZXing.QrCode.Internal.Mode;
using Plugin.Media;
using Image = Xamarin.Forms.Image;
using Community.Controls;
using Xamarin.CommunityToolkit.Extensions;

namespace Community.Views
{
	public partial class Troubleshooting : ContentPage
	{
		/// <summary>
		/// Holds the deserialized GetList response; only its first element is used, and that
		/// element's heading, isadmin and troubleshooting list drive the page.
		/// </summary>
		private ObservableCollection<ModelTrouble> ListViewData;
        /// <summary>
        /// Alternating-row toggle; LoadData resets it to false so striping restarts at the first
        /// row after each reload.
        /// </summary>
        private bool isRowEven = false;

        /// <summary>
        /// Creator of the selected entry, passed to PersonDetails when ImgCreateBy is tapped; it
        /// stays 0 until a row is selected.
        /// </summary>
        private int mPersonid = 0;
        /// <summary>
        /// Id of the entry being viewed or edited; 0 is sent to save when adding a new entry, so it
        /// must be set before a panel that posts it is opened.
        /// </summary>
        private int mID = 0;

        /// <summary>
        /// Reader of the selected entry; a value of 0 hides ReaderInfo in ListDetail_ItemSelected.
        /// </summary>
        private int mReadBy = 0;

        /// <summary>
        /// Kept because the tap handlers blank Title before pushing another page, and _Appering
        /// writes it back when this page shows again.
        /// </summary>
        string mTitle = "";

        /// <summary>
        /// LoadData is async void and is not awaited, so the constructor returns before the list
        /// arrives; the help toolbar item is added only when HelpURL is non-empty.
        /// </summary>
        public Troubleshooting(string PageTitle)
		{
			InitializeComponent();
            mTitle = PageTitle;
            Appearing += _Appering;

            if (InitData.HelpURL != "")
            {
                ToolbarItem toolbarItem = new ToolbarItem();
                toolbarItem.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                toolbarItem.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(toolbarItem);
            }

            var tapGestureRecognizer = new TapGestureRecognizer();
            // Title is blanked before the push and restored from mTitle in _Appering when this
            // page reappears.
            tapGestureRecognizer.Tapped += (s, e) => {
                Title = "";
                Navigation.PushAsync(new PersonDetails(mPersonid, "TROUBLE", true, 0));
            };
            ImgCreateBy.GestureRecognizers.Add(tapGestureRecognizer);


            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, e) => {
                Title = "";
                // Uses mReadBy where the creator tap uses mPersonid, and passes false as the third
                // argument instead of true.
                Navigation.PushAsync(new PersonDetails(mReadBy, "TROUBLE", false,0));
            };
            ImgReadBy.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            // LoadViewLogs returns at its first await, so the panel becomes visible at once with
            // an empty list and fills in when the request completes.
            tapGestureRecognizer.Tapped += (s, et) => {
                LoadViewLogs();
                View_ReadLogs.IsVisible = true;
            };
            StkViewCounts.GestureRecognizers.Add(tapGestureRecognizer);

            tapGestureRecognizer = new TapGestureRecognizer();
            tapGestureRecognizer.Tapped += (s, et) => {
                LoadNotes();
                View_NotesLogs.IsVisible = true;
            };
            STK_NotesCount.GestureRecognizers.Add(tapGestureRecognizer);


            LoadData();
        }
        private void _Appering(object sender, EventArgs e)
        {
            this.Title = mTitle;
        }


        /// <summary>
        /// Prepares the form for a new entry: mID of 0 makes save create rather than update, and
        /// delete is hidden because there is nothing yet to delete.
        /// </summary>
        void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mID = 0;
            troublesubject.Text = ""; trouble.Text = "";

            BtnDeleteMessage.IsVisible = false;

            AddEdit_Troubleshooting.IsVisible = true;
        }
        /// <summary>
        /// Only cells still at Color.Default are painted, so a reappearing cell keeps its first
        /// colour; with isRowEven false the first cell gets ListviewEvenRow, the second
        /// ListviewOddRow, and so on.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                cell.View.BackgroundColor = isRowEven ?
                                            Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) :
                                            Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                isRowEven = !isRowEven;
            }
        }
        /// <summary>
        /// LoadData is async void and yields at its first await, so IsBusy goes back to false
        /// before the request finishes.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        /// <summary>
        /// Fills the view panel from the tapped entry; clearing SelectedItem lets the same row be
        /// tapped again later.
        /// </summary>
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelTroubleShooting selectdata = e.SelectedItem as ModelTroubleShooting;
                ListDetail.SelectedItem = null;

                mID = selectdata.id;
                mPersonid = selectdata.personid;

                lbltrouble.Text = selectdata.trouble;
                // HH gives a 24-hour hour, and tt then appends the AM/PM designator.
                txtLaunchDate.Text = selectdata.createdate.ToString("dd-MMM-yyyy HH:mm tt");
                
                txtCreateBy.Text = selectdata.membername;
                ImgCreateBy.Source = selectdata.imgCreateBy;

                txtReadBy.Text = selectdata.membername_readby;
                ImgReadBy.Source = selectdata.imgCreateBy;

                mReadBy = selectdata.readby;

                lblLastNotes.Text = selectdata.lastnotes ?? "";

                viewcounts.Text = selectdata.viewcounts.ToString() ?? "";
                notescount.Text = selectdata.notescount.ToString() ?? "";
             


                // Resolved entries hide the notes button, so notes can be added only while an
                // entry is open.
                if (selectdata.resolved)
                {
                    btnMyNotes.IsVisible = false;
                }
                else
                {
                    btnMyNotes.IsVisible = true;
                }

                if (mReadBy != 0)
                {
                    ReaderInfo.IsVisible = true;
                }
                else
                {
                    ReaderInfo.IsVisible = false;
                }

                SCR_View.IsVisible = true;



                // A read mark is sent only when the viewer is not the creator and the entry is
                // unresolved; AddReadMark is not awaited.
                if (selectdata.personid != InitData.LoginID && selectdata.resolved == false)
                {
                    AddReadMark(selectdata.id);
                }

            }
        }

        /// <summary>
        /// Posts GetList with the login id and binds the first element's list; if the response is
        /// empty or fails to parse, the exception is swallowed, the overlay hides and the previous
        /// ItemsSource stays.
        /// </summary>
        protected async void LoadData()
        {
            isRowEven = false;

            overlay.IsVisible = true;
            HttpClient client = new HttpClient();
            try
            {
                var uri = InitData.URL + "troubleshooting/GetList?personid="+InitData.LoginID;
                var response = await client.PostAsync(uri, null);
                var data = await response.Content.ReadAsStringAsync();
                List<ModelTrouble> results = JsonConvert.DeserializeObject<List<ModelTrouble>>(data);
                ListViewData = new ObservableCollection<ModelTrouble>(results);

                Heading.Text = ListViewData[0].heading;
                // The add button is shown only in full view for non-admins, and this code never
                // sets it back to hidden.
                if (InitData.fullview  )
                {
                    if (ListViewData[0].isadmin == false)
                    {
                        FloatingActionButton.IsVisible = true;
                    }
                }
                

                ListDetail.ItemsSource = ListViewData[0].troubleshooting;

                // The row count falls back to 0 when the server sends no troubleshooting list.
                if (ListViewData[0].troubleshooting != null)
                    RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData[0].troubleshooting.Count());
                else
                    RowCounts.Text = string.Format("{0} રેકોર્ડ", 0);

            }
            catch (Exception e1) { }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Marks the entry as read by the logged-in user; the response body is read but not used,
        /// and failures are ignored.
        /// </summary>
        protected async void AddReadMark(int id)
        {
            overlay.IsVisible = true;
            HttpClient client = new HttpClient();
            try
            {
                var uri = InitData.URL + "troubleshooting/addreadmark?id=" + mID + "&readby=" + InitData.LoginID;
                var response = await client.PostAsync(uri, null);
                var data = await response.Content.ReadAsStringAsync();
            }
            catch (Exception e1) { }
            overlay.IsVisible = false;
        }
        void BtnCloseMessage_Clicked(object sender, EventArgs e)
        {
            AddEdit_Troubleshooting.IsVisible = false;
        }

        /// <summary>
        /// The subject must exceed 5 characters after trimming and the body 10; for example
        /// "Printer" (7) passes as a subject but "Wifi" (4) does not.
        /// </summary>
        void BtnSendMessage_Clicked(object sender, EventArgs e)
        {
            if ((troublesubject.Text.Trim().Length > 5 &&
                                   trouble.Text.Trim().Length > 10))
            {
                // The form hides straight away because AddEdit is not awaited; AddEdit shows it
                // again if its request throws.
                AddEdit();
                AddEdit_Troubleshooting.IsVisible = false;
            }
            else
            {
                this.DisplayAlert("Error", "Detail information required...!", "Close");
            }
        }

        /// <summary>
        /// Posts the form fields to save, using mID to tell a new entry (0) from an edit. Any
        /// non-empty response body is shown as a message, and the list is then reloaded.
        /// </summary>
        protected async void AddEdit()
        {
            overlay.IsVisible = true;
            try
            {
                var values = new Dictionary<string, string>
                        {
                           { "id", mID.ToString()},
                           { "personid", InitData.LoginID.ToString() },
                           { "troublesubject", troublesubject.Text },
                           { "trouble", trouble.Text },
                    };

                var formContent = new FormUrlEncodedContent(values);

                HttpClient client = new HttpClient();

                var uri = InitData.URL + "Troubleshooting/save";
                string errorMsg = await (await client.PostAsync(uri, formContent)).Content.ReadAsStringAsync();
                if (errorMsg != "")
                {
                    await DisplayAlert("Message", errorMsg, "Ok");
                }

                LoadData();
            }
            catch (Exception e1)
            {
                AddEdit_Troubleshooting.IsVisible = true;
                await DisplayAlert("Error", e1.Message, "Close");
            }

            overlay.IsVisible = false;
        }
        private void btnClose_View_Clicked(object sender, System.EventArgs e)
        {
            SCR_View.IsVisible = false;
        }

        /// <summary>
        /// mID here is the id set by SWP_Edit_Invoked, the only path that shows the delete button.
        /// A non-empty reply is shown to the user before the form closes and the list reloads.
        /// </summary>
        private async void BtnDeleteMessage_Clicked(object sender, EventArgs e)
        {
            overlay.IsVisible = true;
            try
            {

                HttpClient client = new HttpClient();

                var uri = InitData.URL + "troubleshooting/delete?id=" + mID;
                string errorMsg = await (await client.PostAsync(uri, null)).Content.ReadAsStringAsync();
                if (errorMsg != "")
                {
                    await DisplayAlert("Message", errorMsg, "Ok");
                }

                AddEdit_Troubleshooting.IsVisible = false;

                LoadData();
            }
            catch (Exception e1) { }

            overlay.IsVisible = false;
        }

        /// <summary>
        /// The swipe item's BindingContext is the row's model, so the form is filled with that
        /// entry and delete is offered.
        /// </summary>
        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem).BindingContext as ModelTroubleShooting;
            if (item != null)
            {
                mID = item.id;
                BtnDeleteMessage.IsVisible = true;

                AddEdit_Troubleshooting.IsVisible = true;

                troublesubject.Text = item.troublesubject;
                trouble.Text = item.trouble;
         
            }
        }


    #region Logs

        /// <summary>
        /// ItemsSource is cleared first so the previous entry's readers are not shown while the new
        /// ones load.
        /// </summary>
        private async void LoadViewLogs()
        {
            ListReadLogs.ItemsSource = null;
            overlay.IsVisible = true;
            try
            {
                var uri = InitData.URL + "troubleshooting/GetReadLogs?id=" + mID + "&personid=" + InitData.LoginID;
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(uri, null);
                var data = await response.Content.ReadAsStringAsync();
                List<ModelTroubleShootingLogs> results = JsonConvert.DeserializeObject<List<ModelTroubleShootingLogs>>(data);
                ObservableCollection<ModelTroubleShootingLogs> ListViewLogs = new ObservableCollection<ModelTroubleShootingLogs>(results);

                ListReadLogs.ItemsSource = ListViewLogs;

                View_ReadLogs.IsVisible = true;
            }
            catch (Exception e1) { }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Tapping a reader opens that person's details; SelectedItem is cleared so the same row
        /// can be tapped again.
        /// </summary>
        void ListReadLogs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelTroubleShootingLogs selectdata = e.SelectedItem as ModelTroubleShootingLogs;
                ListReadLogs.SelectedItem = null;

                Title = "";
                Navigation.PushAsync(new PersonDetails(selectdata.readby, "", false, 0));
            }
        }

        private void btnViewReadLogs_Close_Clicked(object sender, System.EventArgs e)
        {
            View_ReadLogs.IsVisible = false;
        }


        private void btnMyNotes_Clicked(object sender, EventArgs e)
        {
            AddEdit_Notes.IsVisible = true;
        }
        private void BtnCloseNotes_Clicked(object sender, EventArgs e)
        {
            AddEdit_Notes.IsVisible = false;
        }

        /// <summary>
        /// Notes must exceed 10 characters, with null counted as empty. The resolved checkbox is
        /// sent as bool.ToString(), giving "True" or "False".
        /// </summary>
        private async void BtnSaveNotes_Clicked(object sender, EventArgs e)
        {
            if ((troubleshootingnotes.Text ?? "").Length > 10)
            {

                overlay.IsVisible = true;
                var values = new Dictionary<string, string>
                    {
                       { "troubleid", mID.ToString()},
                       { "notesby", InitData.LoginID.ToString() },
                       { "notes", troubleshootingnotes.Text },
                       { "resolved", chk_resolved.IsChecked.ToString() }
                };

                var formContent = new FormUrlEncodedContent(values);

                try
                {
                HttpClient client = new HttpClient();

                var uri = InitData.URL + "Troubleshooting/savenotes";
                string errorMsg = await (await client.PostAsync(uri, formContent)).Content.ReadAsStringAsync();
                if (errorMsg != "")
                {
                    await DisplayAlert("Message", errorMsg, "Ok");
                }
                }
                catch (Exception e1)
                {
                    overlay.IsVisible = false;
                    await DisplayAlert("Error", e1.Message, "Close");
                    return;
                }

                // After a successful save the list reloads and both the notes form and the view
                // panel close, because the entry's counts and resolved state may have changed.
                LoadData();

                overlay.IsVisible = false;

                AddEdit_Notes.IsVisible = false;
                SCR_View.IsVisible = false;
            }
            else
            {
                await DisplayAlert("Error", "Notes Required....!", "Close");
            }
        }



        #endregion



        #region
        
        /// <summary>
        /// Works like LoadViewLogs but requests GetNotes for mID and binds the result to
        /// ListNotesLogs.
        /// </summary>
        private async  void LoadNotes()
        {
            ListReadLogs.ItemsSource = null;
            overlay.IsVisible = true;
            try
            {
                var uri = InitData.URL + "troubleshooting/GetNotes?id=" + mID + "&personid=" + InitData.LoginID;
                HttpClient client = new HttpClient();
                var response = await client.PostAsync(uri, null);
                var data = await response.Content.ReadAsStringAsync();
                List<ModelTroubleShootingNotes> results = JsonConvert.DeserializeObject<List<ModelTroubleShootingNotes>>(data);
                ObservableCollection<ModelTroubleShootingNotes> ListViewNotes = new ObservableCollection<ModelTroubleShootingNotes>(results);

                ListNotesLogs.ItemsSource = ListViewNotes;

                View_NotesLogs.IsVisible = true;
            }
            catch (Exception e1) { }
            overlay.IsVisible = false;
        }

        /// <summary>
        /// Shows the full text of the tapped note in View_Notes, which sits above the notes list.
        /// </summary>
        void ListNotesLogs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelTroubleShootingNotes selectdata = e.SelectedItem as ModelTroubleShootingNotes;
                ListNotesLogs.SelectedItem = null;

                lblNotes.Text = selectdata.notes;
                View_Notes.IsVisible = true;

            }
        }

        private void btnViewNotesLogs_Close_Clicked(object sender, System.EventArgs e)
        {
            View_NotesLogs.IsVisible = false;
        }

       
        private void BtnCloseNotesView_Clicked(object sender, EventArgs e)
        {
            View_Notes.IsVisible = false;
        }

        #endregion



        /// <summary>
        /// The help page address is HelpURL followed by the troubleshooting path and the app
        /// language as a query value.
        /// </summary>
        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "troubleshooting?language=" + InitData.AppLanguage));
        }
    }
}
