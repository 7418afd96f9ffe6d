/*
 * Lists a community's events from the server and lets admins add, edit and delete them, show event
 * and invitation QR codes, and record attendance by scanning members' QR codes. Each appearance of
 * the page runs LoadData, which rebuilds the list and shows or hides the add button from the
 * returned isadmin flag. The add/edit panel, the QR panels and the attendance panel are overlays
 * on this one page, toggled through IsVisible. The fields mID, mPersonID and MaxPersons carry
 * state between handlers: a tap or swipe sets mID, a scan sets mPersonID and MaxPersons, and later
 * server calls read them.
 */
using Community.Models;
using System;
using System.Linq;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Controls;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using Community.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Controls;
using Xamarin.Essentials;
using Community.Services;
using Plugin.Screenshot;

namespace Community.Views.Events
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Events : ContentPage
    {
        /// <summary>
        /// Event id used by save, delete and attendance calls: 0 after the add button, the row's
        /// eventid after Edit or after tapping a row that has startpresent set.
        /// </summary>
        int mID;
        /// <summary>
        /// Parsed GetAll response; only its first element is read.
        /// </summary>
        private ObservableCollection<ModelHeaders> Headers;
        private ObservableCollection<ModelEventMst> ListViewData;
        /// <summary>
        /// Alternates row colours in Cell_Appearing; LoadData resets it so each reload starts on
        /// the same colour.
        /// </summary>
        bool isRowEven = false;
        /// <summary>
        /// Person id from the last PROFILEID scan, sent with the attendance save.
        /// </summary>
        int mPersonID;
        /// <summary>
        /// Remaining places (leftpax) for the scanned person; caps the count accepted in
        /// BtnPresentSave_Clicked.
        /// </summary>
        int MaxPersons;

        public Events()
        {
            InitializeComponent();
            ListDetail.ItemTemplate = new DataTemplate(CreateEventCell);

            // Placeholder values; SW_ShowQRCode_Invoked and ListDetail_ItemSelected set the real
            // codes before either panel is shown.
            QRCode.BarcodeValue = "EventID:";
            Invitation_QRCode.BarcodeValue = "InvitationEventID:";

            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem btn = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                btn.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(btn);
            }

            // Reloading on Appearing refreshes the list whenever the user comes back to this page,
            // not only the first time.
            this.Appearing += _Appring;
        }

        private void _Appring(object sender, EventArgs e)
        {
            LoadData();
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is async void and returns at its first await, so IsBusy goes back to false
            // before the reload has finished.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            // Only cells still on the default colour are painted, so a cell that appears again
            // keeps its colour and does not flip the toggle. The first painted row gets
            // ListviewEvenRow (isRowEven is false), the second ListviewOddRow, and so on.
            if (cell.View != null)
                if (cell.View.BackgroundColor == Color.Default)
                {
                    cell.View.BackgroundColor = isRowEven ?
                                 Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) :
                                 Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
        }

        private void FloatingActionButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // A zero mID is what this page sends for a new event; the form is reset to today's
            // date and empty text.
            mID = 0;
            eventdate.Date = DateTime.Today.Date;
            startdate.Date = DateTime.Today.Date;
            title.Text = "";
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
            //Validation
            bool isLin = false;
            string isLiTxt = "";
            if (string.IsNullOrEmpty(notes.Text))
            {
                isLin = true;
                isLiTxt += "\nNote Required";
            }
            if (string.IsNullOrEmpty(amountperpax.Text))
            {
                isLin = true;
                isLiTxt += "\nWrong Amount";
            }
            if (string.IsNullOrEmpty(title.Text))
            {
                isLin = true;
                isLiTxt += "\nTitle Required";
            }

            if (!isLin)
                AddUpdateData();
            else
                DisplayAlert("Error(s)", isLiTxt, Community.AppResources.Resources.BTNClose);

        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelEventMst item = (ModelEventMst)e.SelectedItem;
                // startpresent takes priority: such a row opens the attendance scanner for that
                // event. Otherwise a row with showinvitation shows its invitation QR. A row with
                // neither flag does nothing.
                if (item.startpresent)
                {
                    mID = (int)item.eventid;
                    QRScan_Clicked();
                }
                else if (item.showinvitation)
                {
                    // The invitation code is the app's URL scheme, the path Invitation and the
                    // event id passed through InitData.Encrypt.
                    Invitation_QRCode.BarcodeValue = InitData.DataScheme + "://Invitation/" + InitData.Encrypt(item.eventid.ToString());
                    Invitation_Title.Text = item.title + "\n" + item.communityname + ", " + item.communityalias;
                    Invitation_StartDate.Text = Community.AppResources.Resources.EventDate + " : "
                  + item.eventdate.ToString("dd-MMM-yyyy");
                    InvitationScanInstruction.Text = Community.AppResources.Resources.EventInvitationScanInstruction.Replace("{0}", InitData.AppName);
                    SCR_InvitationQR.IsVisible = true;
                }
            }
            // Clearing the selection lets the same row be tapped again, because ItemSelected fires
            // only when the selection changes.
            ListDetail.SelectedItem = null;
        }

        protected async void LoadData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                // Sends the community and login ids as query parameters with an empty POST body.
                HttpClient client = new HttpClient();

                var response = await client.PostAsync(InitData.URL + "events/GetAll?communityid=" + InitData.CommunityID.ToString()
                                               + "&personid=" + InitData.LoginID.ToString(), null);
                var responseStreamString = await response.Content.ReadAsStringAsync();

                var m_mHeaders = JsonConvert.DeserializeObject<List<ModelHeaders>>(responseStreamString);

                Headers = new ObservableCollection<ModelHeaders>(m_mHeaders);
                // Admin rights come from the first header record and decide whether the add button
                // is shown.
                FloatingActionButton.IsVisible = Headers[0].isadmin;

                ListViewData = new ObservableCollection<ModelEventMst>(Headers[0].eventsmst);
                // An empty event list clears ItemsSource rather than binding an empty collection;
                // the record-count label is updated in both cases.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }

                RowCounts.Text = string.Format("{0} {1}", Community.AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception) { }

            overlay.IsVisible = false;
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;

                if (amountperpax.Text == "")
                {
                    amountperpax.Text = "0.00";
                }

                // Fixed en-US culture makes the dd-MMM-yyyy dates use English month abbreviations
                // whatever the device language.
                System.Globalization.CultureInfo culInfo = new System.Globalization.CultureInfo("en-US");
                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                {
                        new KeyValuePair<string, string>("eventid", mID.ToString()),
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string, string>("eventdate", eventdate.Date.ToString("dd-MMM-yyyy", culInfo)),
                    new KeyValuePair<string, string>("startdate", startdate.Date.ToString("dd-MMM-yyyy", culInfo)),
                    new KeyValuePair<string, string>("title", title.Text),
                    new KeyValuePair<string, string>("notes", notes.Text),
                    new KeyValuePair<string, string>("enddate", enddate.Date.ToString("dd-MMM-yyyy", culInfo)),
                    new KeyValuePair<string, string>("amountperpax", amountperpax.Text),
                    new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                });

                HttpClient client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Events/AddUpdateEvent", formContent);
                var responseStreamString = await response.Content.ReadAsStringAsync();
                overlay.IsVisible = false;
                // LoadData is not awaited, so the server's message can appear while the list
                // reloads; the message is shown only when the response text is non-empty.
                LoadData();
                if (responseStreamString != "")
                {
                    await this.DisplayAlert("Message", responseStreamString, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await this.DisplayAlert("Error", ex.Message, "Close");
            }
            // The form is closed after both success and error.
            AddEdit_Data.IsVisible = false;
        }

        protected async void DeleteRecord()
        {
            try
            {
                overlay.IsVisible = true;
                HttpClient client = new HttpClient();
                // Deletes the event held in mID, which the Edit swipe sets, and shows the server's
                // reply text as the message.
                var response = await client.PostAsync(InitData.URL + "events/delete?tID=" + mID.ToString(), null);
                var responseStreamString = await response.Content.ReadAsStringAsync();
                LoadData();

                overlay.IsVisible = false;
                await this.DisplayAlert("", responseStreamString, "Ok");
                AddEdit_Data.IsVisible = false;
            }
            catch (Exception ex) { IsBusy = false; overlay.IsVisible = false; await this.DisplayAlert("Error", ex.Message, "Close"); }
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the events help page in the current app language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/Events?language=" + InitData.AppLanguage));
        }

        #region QR Code for viiew Invitation
        private void BtnQRClose_Clicked(object sender, System.EventArgs e)
        {
            SCR_ViewQR.IsVisible = false;
        }

        private async void BtnQRShare_Clicked(object sender, EventArgs e)
        {
            // Hiding the button bar and navigation bar and showing the app name makes the
            // screenshot contain only the QR code, its text and the app name.
            BTNBar.IsVisible = false;

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                this.AppName.IsVisible = true;

                // Captures the current screen to a file and passes that file to the platform share
                // sheet.
                string filename = await CrossScreenshot.Current.CaptureAndSaveAsync();
                await Share.RequestAsync(new ShareFileRequest
                {
                    File = new ShareFile(filename)
                });

                this.AppName.IsVisible = false;
                NavigationPage.SetHasNavigationBar(this, true);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }
            // The buttons are shown again after both a successful share and an error.
            BTNBar.IsVisible = true;
        }

        private void SWP_Open_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem).BindingContext as ModelEventMst;
            // The id is stored globally as well as passed to EventDetails.
            InitData.mEventID = (int)item.eventid;
            Navigation.PushAsync(new EventDetails((int)item.eventid));
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem).BindingContext as ModelEventMst;
            mID = (int)item.eventid;
            // Each stored date is converted back to DateTime to fill the pickers; the panel is
            // then the same one used for adding, with mID set to this event.
            eventdate.Date = Convert.ToDateTime(item.eventdate);
            startdate.Date = Convert.ToDateTime(item.startdate);
            title.Text = item.title;
            notes.Text = item.notes;
            enddate.Date = Convert.ToDateTime(item.enddate);
            amountperpax.Text = item.amountperpax.ToString();
            AddEdit_Data.IsVisible = true;
        }

        #endregion

        #region QR Code
        private void QRScan_Clicked()
        {
            // Clears the previous person's data before each new scan, so a stale person or limit
            // cannot be reused.
            MaxPersons = 0;
            mPersonID = 0;
            var scanner = new QRScanner(this, InitData.AppAsemblyName, true);
            // Scan results come back through this callback; a result with an empty type is
            // ignored.
            scanner.ResultFromQR += (qrtype, qrcode) =>
            {
                try
                {
                    if (qrtype != "")
                    {
                        QRCommands(qrtype, qrcode);
                    }
                }
                catch (Exception) { }
            };
        }

        private async void QRCommands(string qrtype, string qrcode)
        {
            try
            {
                string responseStreamString = "";
                // Only PROFILEID codes are handled, matched case-insensitively. A code that is not
                // an integer makes Int32.Parse throw before the overlay is shown, and the outer
                // catch ends the call.
                if (qrtype.ToUpper() == "PROFILEID")
                {
                    mPersonID = Int32.Parse(qrcode.ToString());
                    overlay.IsVisible = true;
                    try
                    {
                        FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                        {
                            new KeyValuePair<string, string>("personid", mPersonID.ToString()),
                            new KeyValuePair<string, string>("eventid", mID.ToString())
                        });

                        HttpClient client = new HttpClient();

                        var response = await client.PostAsync(InitData.URL + "events/GetEventPerson", formContent);
                        responseStreamString = await response.Content.ReadAsStringAsync();
                        // An empty reply means the person has nothing left to claim and gets the
                        // nomoredishes message; otherwise the first record fills the attendance
                        // panel.
                        if (responseStreamString != "")
                        {
                            var m_mHeaders = JsonConvert.DeserializeObject<List<EventPerson>>(responseStreamString);
                            lblMName.Text = m_mHeaders[0].membername + "( " + m_mHeaders[0].nativename + " )";
                            var leftmsg = Community.AppResources.Resources.availabledishes;
                            // The availabledishes text takes {0} as the person's total pax and {1}
                            // as what is left; for example noofpax 4 and leftpax 1 fill in 4 and
                            // 1.
                            leftmsg = leftmsg.Replace("{0}", m_mHeaders[0].noofpax.ToString());
                            leftmsg = leftmsg.Replace("{1}", m_mHeaders[0].leftpax.ToString());
                            LeftPax.Text = leftmsg;
                            MaxPersons = m_mHeaders[0].leftpax;
                            SCR_Presented.IsVisible = true;
                            // Defaults the count to 1 and focuses the entry so the operator can
                            // confirm quickly.
                            txtNoOfPax.Text = "1";
                            txtNoOfPax.Focus();
                        }
                        else
                        {
                            await this.DisplayAlert("Error", Community.AppResources.Resources.nomoredishes, Community.AppResources.Resources.BTNClose);
                        }
                    }
                    catch (Exception) { }
                    overlay.IsVisible = false;
                }
            }
            catch (Exception) { }
        }

        private void btnClosePresented_Tapped(object sender, EventArgs e)
        {
            SCR_Presented.IsVisible = false;
            // Closing the attendance panel with this control starts a new scan right away, so
            // people can be checked in one after another.
            QRScan_Clicked();
        }

        private async void BtnPresentSave_Clicked(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(txtNoOfPax.Text))
            {
                // Text that is not a whole number, or is 0 or less, is ignored without a message.
                if (int.TryParse(txtNoOfPax.Text, out int noOfPax) && noOfPax > 0)
                {
                    // With MaxPersons 3, entering 3 is posted and entering 4 shows the error
                    // alert.
                    if (noOfPax <= MaxPersons)
                    {
                        overlay.IsVisible = true;
                        try
                        {
                            string responseStreamString = "";
                            FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                            {
									new KeyValuePair<string, string>("personid", mPersonID.ToString()),
									new KeyValuePair<string, string>("eventid", mID.ToString()),
									new KeyValuePair<string, string>("noofperson", txtNoOfPax.Text)
								});
                            HttpClient client = new HttpClient();

                            var response = await client.PostAsync(InitData.URL + "events/AddEventPerson_V2", formContent);
                            responseStreamString = await response.Content.ReadAsStringAsync();
                            // Success is detected by the reply containing SUCCESS in any letter
                            // case; the panel then closes and the scanner reopens for the next
                            // person, while any other reply is shown as an error.
                            if (responseStreamString.ToUpper().Contains("SUCCESS"))
                            {
                                SCR_Presented.IsVisible = false;
                                QRScan_Clicked();
                            }
                            else
                            {
                                await this.DisplayAlert("Error", responseStreamString, Community.AppResources.Resources.BTNClose);
                            }
                        }
                        catch (Exception) { }
                        overlay.IsVisible = false;
                    }
                    else
                    {
                        await this.DisplayAlert("Error", "Please check no of Dishes", "Close");
                    }

                }
            }
        }

        /// <summary>
        /// Unlike btnClosePresented_Tapped, this closes the panel without starting another scan.
        /// </summary>
        private void BtnPresentClose_Clicked(object sender, EventArgs e)
        {
            SCR_Presented.IsVisible = false;

        }

        #endregion


        #region QR Code for Invitation

        private void SW_ShowQRCode_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem).BindingContext as ModelEventMst;
            // The event-present code is the app's URL scheme, the path EventPresent and the
            // encrypted event id, shown for attendees to scan.
            QRCode.BarcodeValue = InitData.DataScheme + "://EventPresent/" + InitData.Encrypt(item.eventid.ToString());
            StartDate.Text = Community.AppResources.Resources.EventDate + " : "
                          + item.eventdate.ToString("dd-MMM-yyyy");
            // {0} in the instruction text is replaced with the app name.
            ScanInstruction.Text = Community.AppResources.Resources.EventPresentScanInstruction.Replace("{0}", InitData.AppName);
            SCR_ViewQR.IsVisible = true;
        }
        private void Invitation_BtnQRClose_Clicked(object sender, System.EventArgs e)
        {
            SCR_InvitationQR.IsVisible = false;
        }

        private async void Invitation_BtnQRShare_Clicked(object sender, EventArgs e)
        {
            // Same screenshot-and-share flow as BtnQRShare_Clicked, without showing the app name
            // label and with an Invitation title on the share request.
            Invitation_BTNBar.IsVisible = false;

            try
            {
                NavigationPage.SetHasNavigationBar(this, false);

                string filename = await CrossScreenshot.Current.CaptureAndSaveAsync();

                var request = new ShareFileRequest
                {
                    File = new ShareFile(filename),
                    Title = "Invitation"
                };

                await Share.RequestAsync(request);

                NavigationPage.SetHasNavigationBar(this, true);
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }
            // The invitation buttons are restored after both a successful share and an error.
            Invitation_BTNBar.IsVisible = true;
        }

        #endregion

    }
}
