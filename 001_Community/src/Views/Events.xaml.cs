/*
 * Lists a community's events from a web service, lets some user types add or edit an event in an
 * inline form, and records attendance by scanning member QR codes. LoadData runs each time the
 * page appears and after each save or delete, and it replaces the list with a fresh server result.
 * The shared field mID carries the event id from the add button, a swipe edit or a tapped row into
 * the save, delete and scan requests. A value of 0 means a new event. A scanned profile code is
 * posted with the current event, and the returned member name and remaining dishes are shown in a
 * popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
using System.Net.Http;
using Newtonsoft.Json;

using Xamarin.Essentials;
using Plugin.Screenshot;
using Newtonsoft.Json.Linq;
using Community.Services;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]

    public partial class Events : ContentPage
    {
        /// <summary>
        /// Event id used by the save, delete and scan requests. The add button sets it to 0, and
        /// swipe edit or row selection sets it from the row's eventid.
        /// </summary>
        int mID;
        ObservableCollection<ModelEventMst> ListViewData;
        /// <summary>
        /// Flips each time a cell is colored. LoadData resets it to false, so the striping always
        /// starts with the same color.
        /// </summary>
        bool isRowEven;

        public Events()
        {
            InitializeComponent();
            QRCode.BarcodeValue = "EventID:";

            // The help toolbar item is only added when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem _MnuHelp = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png"),
                };
                _MnuHelp.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(_MnuHelp);

            }

            // The floating add button is shown only for user types 0, 2 and 4.
            if (InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType==4)
            {
                FloatingActionButton.IsVisible = true;
            }
            else
            {
                FloatingActionButton.IsVisible = false;
            }

            // Handling Appearing rather than loading once in the constructor reloads the list
            // whenever the page comes back into view, for example after returning from the details
            // or pending pages.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            LoadData();
        }

        #region "Conteol Events"


        /// <summary>
        /// LoadData is async void and is not awaited, so IsBusy goes false almost at once. The
        /// overlay that LoadData shows is what covers the actual wait.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only cells that still have the default background are colored. A cell that appears
            // again keeps its first color and does not flip the toggle a second time. For example,
            // the first new cell gets ListviewEvenRow, because isRowEven is false, and the second
            // gets ListviewOddRow.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(App.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(App.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // An eventid of 0 tells the server that this save creates a new event.
            mID = 0;

            eventdate.Date = DateTime.Today.Date;
            startdate.Date = DateTime.Today.Date;
            notes.Text = "";

            enddate.Date = DateTime.Today.Date;
            amountperpax.Text = "";

            AddEdit_Data.IsVisible = true;
        }
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private void BtnDelete_Clicked(object sender, EventArgs e)
        {
            DeleteRecord();
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {

            // is_valid becomes true when an error is found, so the save only runs while it stays
            // false. Both checks always run, so the message lists every missing field. Empty notes
            // and amount give "\nNote Required\nWrong Amount". The amount is only checked for
            // emptiness, not for being a number.
            bool is_valid = false;

            string err_msg = "";

            if (String.IsNullOrEmpty(notes.Text))
            {
                is_valid = true;
                err_msg += "\n" + "Note Required";
            }



            if (String.IsNullOrEmpty(amountperpax.Text))
            {
                is_valid = true;
                err_msg += "\n" + "Wrong Amount";
            }

            if (!is_valid)
            {
                AddUpdateData();
            }
            else
            {
                DisplayAlert("Error(s)", err_msg, Community.AppResources.Resources.BTNClose);
            }
        }

        #endregion

        #region "Methods"


        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelEventMst No = (ModelEventMst)e.SelectedItem;
                // Only events whose startpresent is true open the scanner. The selection is
                // cleared in every case so the same row can be tapped again.
                if (No.startpresent==true)
                {
                    mID = (int)No.eventid;
                    QRScan_Clicked();
                }
            }
            ListDetail.SelectedItem = null;

        }
        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {

                var client = new HttpClient();
                // Community and person ids go in the query string, and the POST has no body.
                var response = await client.PostAsync(InitData.URL +"events/GetAll?communityid=" + InitData.CommunityID.ToString() + "&personid=" + InitData.LoginID.ToString(), null);

                var result = await response.Content.ReadAsStringAsync();
                var _RowData = JsonConvert.DeserializeObject<List<ModelEventMst>>(result);

                // If the service returns JSON null, the collection constructor throws. The empty
                // catch then leaves the previous items and count on screen.
                ListViewData = new ObservableCollection<ModelEventMst>(_RowData);
                // An empty result sets ItemsSource to null instead of an empty collection, while
                // the count label still shows 0.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                this.RowCounts.Text = $"{Community.AppResources.Resources.NoOfRecords} {ListViewData.Count()}";

            }
            catch (Exception ex)
            {
            }
            // The overlay is hidden after both success and failure.
            overlay.IsVisible = false;
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // Form fields are sent URL-encoded. The dates use the pattern two-digit day,
                // abbreviated month name, four-digit year, and the month name follows the current
                // culture.
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("eventid", mID.ToString()),
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),

                    new KeyValuePair<string, string>("eventdate", eventdate.Date.ToString("dd-MMM-yyyy")),
                    new KeyValuePair<string, string>("startdate", startdate.Date.ToString("dd-MMM-yyyy")),
                    new KeyValuePair<string, string>("notes", notes.Text),

                    new KeyValuePair<string, string>("enddate", enddate.Date.ToString("dd-MMM-yyyy")),
                    new KeyValuePair<string, string>("amountperpax", amountperpax.Text),
                };

                var client = new HttpClient();
                // The same endpoint handles add and edit; the server tells them apart by eventid.
                var response = await client.PostAsync(InitData.URL + "Events", new FormUrlEncodedContent(keyValues));

                var result = await response.Content.ReadAsStringAsync();

                overlay.IsVisible = false;

                // The reload is not awaited, so the server message can appear while the list is
                // still refreshing.
                LoadData();

                // Any non-empty response body is shown to the user as is.
                if (result != "")
                {
                    await DisplayAlert("Message", result, "Ok");
                }

            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }

            // The form closes after both success and failure.
            AddEdit_Data.IsVisible = false;

        }
        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                var client = new HttpClient();
                // Deletes the event whose id is in mID. That is the one last loaded into the form
                // by a swipe edit, or 0 after the add button.
                var response = await client.PostAsync(InitData.URL + "events/delete?tID=" + mID.ToString(), null);

                var result = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;

                await DisplayAlert("", result, "Ok");

                AddEdit_Data.IsVisible = false;

            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }


        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the help page at the admin events path, passing the app language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL+"admin/Events?language=" + InitData.AppLanguage));
        }

        #endregion

        #region "QR Code Functions"

        private void BtnQRClose_Clicked(object sender, EventArgs e)
        {
            SCR_ViewQR.IsVisible = false;
        }

        private async void BtnQRShare_Clicked(object sender, EventArgs e)
        {
            // The buttons and navigation bar are hidden and the app name is shown, so the
            // screenshot holds only the QR card and the app name. BTNBar is restored after the
            // catch in every case, while the navigation bar and app name are restored only on the
            // success path.
            BTNBar.IsVisible = false;

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                AppName.IsVisible = true;
                var stream = await CrossScreenshot.Current.CaptureAndSaveAsync();

                await Share.RequestAsync(new ShareFileRequest
                {
                    File = new ShareFile(stream)
                });

                AppName.IsVisible = false;

                NavigationPage.SetHasNavigationBar(this, true);


            }
            catch (Exception ex)
            {
                await Xamarin.Forms.Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok"); ;
            }


            BTNBar.IsVisible = true;
        }

        #endregion

        #region "Toolbar Functions"

        private void SWP_Confirmation_Invoked(object sender, EventArgs e)
        {
            // Each swipe handler reads its event from the swiped row's binding context.
            SwipeItem menuItem = sender as SwipeItem; ;
            ModelEventMst selectedCourse = menuItem.BindingContext as ModelEventMst;

            // Opens the details page for the swiped event's id.
            Navigation.PushAsync(new EventsDetails((int)selectedCourse.eventid));
        }

        private void SWP_Pending_Invoked(object sender, EventArgs e)
        {
            SwipeItem menuItem = sender as SwipeItem; ;
            ModelEventMst selectedCourse = menuItem.BindingContext as ModelEventMst;

            // Opens the pending page for the swiped event's id.
            Navigation.PushAsync(new EventPending((int)selectedCourse.eventid));
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            SwipeItem menuItem = sender as SwipeItem; ;
            ModelEventMst selectedCourse = menuItem.BindingContext as ModelEventMst;

            mID = (int)selectedCourse.eventid;

            // Stored date strings are parsed with Convert.ToDateTime under the current culture.
            eventdate.Date = Convert.ToDateTime(selectedCourse.eventdate);

            startdate.Date = Convert.ToDateTime(selectedCourse.startdate);
            notes.Text = selectedCourse.notes;


            enddate.Date = Convert.ToDateTime(selectedCourse.enddate);
            // The amount is shown as the model value's default string form.
            amountperpax.Text = selectedCourse.amountperpax.ToString();

            AddEdit_Data.IsVisible = true;
        }

        #endregion

        #region "Scaning"

        void QRScan_Clicked()
        {
            // The scanner receives this page and the assembly name, and it reports results through
            // ResultFromQR as a type and a code. Results with an empty type are ignored, and
            // exceptions inside the callback are swallowed.
            QRScanner scanner = new QRScanner(this, InitData.AppAsemblyName);

            scanner.ResultFromQR += (qrtype, qrcode)=>
            {
                try
                {
                    if  (qrtype != "")
                    {
                        QRCommands(qrtype, qrcode);
                    }
                }
                catch (Exception ex)
                {
                }
            };


        }

        async void QRCommands(string qrtype, string qrcode)
        {
            try
            {
                string ret = "";

                // Only PROFILEID codes are handled, and upper-casing makes the match
                // case-insensitive. Any other type does nothing.
                if (qrtype.ToUpper() == "PROFILEID")
                {
                    // A non-numeric code makes int.Parse throw before the overlay is shown. The
                    // outer empty catch swallows that exception.
                    int memberid = int.Parse(qrcode.ToString());
                    overlay.IsVisible = true;

                    try
                    {

                        var keyValues = new List<KeyValuePair<string, string>>
                        {
                            new KeyValuePair<string, string>("personid", memberid.ToString()),
                            new KeyValuePair<string, string>("eventid", mID.ToString()),
                           
                        };

                        var client = new HttpClient();
                        // Links the scanned person to the event held in mID, which was set when
                        // the row was tapped.
                        var response = await client.PostAsync(InitData.URL + "events/AddEventPerson", new FormUrlEncodedContent(keyValues));

                        var result = await response.Content.ReadAsStringAsync();
                        ret = result;
                        // A non-empty reply is parsed as a list of EventPerson, and its first
                        // entry fills the greeting. An empty reply is reported as no dishes left.
                        if (ret != "")
                        {
                            var _resultarr = JsonConvert.DeserializeObject<List<EventPerson>>(ret); ;

                            lblMName.Text = "Hello, " + _resultarr[0].membername;
                            LeftPax.Text = "Now you have " + _resultarr[0].leftpax.ToString() + " dishes left";
                            SCR_Presented.IsVisible = true;
                        }
                        else
                        {
                            await DisplayAlert("Error", "No more dishes available for you", "Close");
                        }
                    }
                    catch (Exception ex)
                    {
                        overlay.IsVisible = false;
                        await DisplayAlert("Error", ex.Message, "Close");
                    }

                    // Hidden again on both the success and error paths.
                    overlay.IsVisible = false;
                }

            }
            catch (Exception)
            {
            }

        }

        private void btnClosePresented_Tapped(object sender, EventArgs e)
        {
            // Closes the greeting popup shown after a successful scan.
            SCR_Presented.IsVisible = false;
        }
        #endregion


    }

}
