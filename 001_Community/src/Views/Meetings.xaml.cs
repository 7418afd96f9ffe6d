/*
 * Lists a community's meetings from the server and lets the user view, add, edit or delete a
 * meeting, share its QR code, and see its attendance. The constructor starts two loads without
 * awaiting them: one fills the meeting-type picker and one fills the list. Selecting a row opens
 * one of three overlays, chosen by the add permission and the row's edit and live flags. The mID
 * field carries the chosen meeting between the row handlers and the save, delete, QR and
 * attendance requests; an empty mID means a new meeting. After a save or delete the whole list is
 * fetched again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using System.Collections.ObjectModel;
using Community.Controls;
using Community.AppResources;
using Plugin.Screenshot;
using Newtonsoft.Json;
using Community.Services;
using System.Globalization;
using System.Net.Http;

namespace Community.Views
{
    public partial class Meetings : ContentPage
    {
        /// <summary>
        /// Meetings from the last successful LoadData; ShowQRCode looks up the selected meeting
        /// here by mID.
        /// </summary>
        ObservableCollection<ModelMeetings> ListViewData;
        ObservableCollection<ModelPresent> ListViewPresent;
        /// <summary>
        /// Meeting types from the server. Save and delete map the picker's selected name back to a
        /// numeric meetingtype through this list.
        /// </summary>
        ObservableCollection<ModelMeetingType> PickerDatas_MeetingType;

        /// <summary>
        /// Attendance records grouped by nativename. PresentView rebuilds it on each call.
        /// </summary>
        private ObservableCollection<Meetings.PresentRecordGroup> mListViewData = new ObservableCollection<Meetings.PresentRecordGroup>();

        /// <summary>
        /// Shared by every row, so row colours alternate in the order cells appear, not by their
        /// position in the list.
        /// </summary>
        bool isRowEven;

        /// <summary>
        /// Id of the meeting being edited, viewed, scanned or shown. FloatingActionButton_Clicked
        /// sets it to an empty string so the save posts a new meeting.
        /// </summary>
        private string mID = "";

        private readonly Geocoder _geocoder = new Geocoder();
        /// <summary>
        /// Coordinates posted with a save. BtnSave_Clicked treats a longitude of 0 as "no location
        /// set".
        /// </summary>
        double mLatitude, mLongitude;
        public Meetings()
        {
            InitializeComponent();
            // Templates are set in code before LoadData can assign ItemsSource.
            ListPresents.GroupHeaderTemplate = CreateGroupHeaderTemplate();
            ListPresents.ItemTemplate = new DataTemplate(new MeetingCellTemplate { root = this }.LoadDataTemplate);
            // Neither load is awaited, so they run at the same time. The meeting-type list may not
            // be filled yet when the first row is selected.
            LoadPickerData();
            LoadData();

            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                var Helpbtn = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                Helpbtn.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(Helpbtn);
            }
            Appearing += Appring;
            // Starts with a placeholder value; ShowQRCode appends the real meeting id before the
            // QR code is shown.
            QRCode.BarcodeValue = $"MeetingID:";

            // One recognizer serves both attendance labels, so tapping either one opens the same
            // attendance view for the current mID.
            var TGPresent = new TapGestureRecognizer();
            TGPresent.Tapped += (s, e) => { PresentView(); };
            Stk_Present01.GestureRecognizers.Add(TGPresent);
            Stk_Present02.GestureRecognizers.Add(TGPresent);
        }

        void Appring(object sender, EventArgs e)
        {
            // Sets the title again each time the page appears.
            this.Title = "Meetings";
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;
            if (cell.View != null)
            {
                // Only cells that still have the default background are coloured. A cell already
                // coloured keeps its colour and does not advance the toggle.
                if (cell.View.BackgroundColor == Color.Default)
                {
                    cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        void ListDetail_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var items = (ModelMeetings)e.SelectedItem;
                // Users with add rights (shown by the floating button) get the edit form if they
                // can change the agenda or the minutes. The minutes can be editable while the
                // agenda, place, time and type stay locked.
                if (FloatingAction.IsVisible && (items.agendaedit || items.minutesinfoedit))
                {
                    // The minimum date is lowered to the meeting's own date before Date is set. A
                    // DatePicker clamps Date to MinimumDate, so a later minimum left over from a
                    // previous add would move a past meeting's date.
                    startdate.MinimumDate = items.startdate;

                    mID = items.meetingid;
                    // Maps the row's numeric meetingtype to its name, then finds that name among
                    // the picker items. If nothing matches, IndexOf returns -1 and the picker
                    // shows no selection.
                    PicMeetingType.SelectedIndex = PicMeetingType.Items.IndexOf(PickerDatas_MeetingType?.FirstOrDefault(x => x.meetingtype.Equals(items.meetingtype))?.meetingname?.ToString());
                    startdate.Date = items.startdate;
                    starttime.Time = items.startdate.TimeOfDay;
                    // enddate is a time picker. The end is always saved on the same day as
                    // startdate.
                    enddate.Time = items.enddate.TimeOfDay;
                    txtAgenda.Text = items.agenda;
                    txtAgenda.IsReadOnly = !items.agendaedit;
                    txtMinutesInfo.Text = items.minutesinfo;
                    txtMinutesInfo.IsReadOnly = !items.minutesinfoedit;
                    txtMinutesInfo.IsEnabled = true;
                    txtPlace.Text = items.place;
                    txtPlace.IsReadOnly = !items.agendaedit;

                    PicMeetingType.IsEnabled = items.agendaedit;
                    startdate.IsEnabled = items.agendaedit;
                    starttime.IsEnabled = items.agendaedit;
                    enddate.IsEnabled = items.agendaedit;
                    txtRangeinMtr.Text = items.rangeinmtr.ToString();
                    txtRangeinMtr.IsEnabled = items.agendaedit;

                    BtnDelete.IsVisible = items.agendaedit;
                    BtnSave.IsVisible = true;
                    mLatitude = items.latitude;
                    mLongitude = items.longitude;
                    LBLLatiLong.Text = $"{AppResources.Resources.Latitude}: {mLatitude}, {AppResources.Resources.Longitude}: {mLongitude}";
                    // Editing defaults to no notification; a new meeting defaults to sending one.
                    sendnotification.IsChecked = false;
                    sendnotification.IsEnabled = items.agendaedit;
                    AddEdit_Data.IsVisible = true;
                }
                else if (FloatingAction.IsVisible && items.ismeetinglive)
                {
                    mID = items.meetingid;
                    ShowQRCode();
                }
                else
                {
                    // Every other case opens the read-only detail view.
                    mID = items.meetingid;
                    lblMeetingType.Text = items.meetingname;
                    lblmeetingdate.Text = $"{items.startdate:dd-MMM-yyyy hh:mm tt} to {items.enddate:hh:mm tt}";
                    lblPlace.Text = items.place;
                    lblAgenda.Text = items.agenda;
                    lblMinutesInfo.Text = items.minutesinfo;
                    lblPresent.Text = items.present.ToString();
                    Cont_ViewData.IsVisible = true;
                }

            }
            // Clearing the selection lets the same row be tapped again. The handler fires once
            // more with null, which the null check ignores.
            ListDetail.SelectedItem = null;
        }

        void AddPresent(object sender, EventArgs e)
        {
            // The context-menu item passes its meeting as CommandParameter. Scanning then records
            // attendance against that meeting's id.
            var item = ((MenuItem)sender).CommandParameter as ModelMeetings;
            mID = item.meetingid;
            QRScan_Clicked();
        }

        void ShowQRCode()
        {
            var item = ListViewData.FirstOrDefault(x => x.meetingid == mID);
            // For a meeting id of 42, the code holds "MeetingID:42".
            QRCode.BarcodeValue = "MeetingID:" + item.meetingid;
            AppName.Text = InitData.AppName;
            MeetingType.Text = item.meetingname;
            MeetingDate.Text = $"{item.startdate:dd-MMM-yyyy}";
            MeetingTime.Text = $"{item.startdate:hh:mm tt} to {item.enddate:hh:mm tt}";
            lblBarPresent.Text = item.present.ToString();
            SCR_ViewQR.IsVisible = true;
        }

        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                // The meeting list is fetched with a POST; the ids go in the query string and the
                // body is empty.
                var response = await client.PostAsync(InitData.URL + $"Meeting/getmeetings?communityid={InitData.CommunityID}&personid={InitData.LoginID}", null);
                var responseContent = await response.Content.ReadAsStringAsync();
                if (responseContent != "" && responseContent != null)
                {
                    // The server returns an array, and only its first element is used. It holds
                    // the add permission and the meetings. An empty array throws, and the catch
                    // shows a count of 0.
                    ModelMeetingsMaster model = JsonConvert.DeserializeObject<System.Collections.Generic.List<ModelMeetingsMaster>>(responseContent)[0];
                    // The add button doubles as the permission flag that ListDetail_ItemSelected
                    // checks.
                    FloatingAction.IsVisible = model.addmeetings;
                    ListViewData = new ObservableCollection<ModelMeetings>(model.meetings);
                    ListDetail.ItemsSource = ListViewData;
                    RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
            }
            catch (Exception)
            {
                RowCounts.Text = $"0 {AppResources.Resources.NoOfRecords}";
            }
            // Runs after both the success path and the catch, so the overlay is hidden either way.
            overlay.IsVisible = false;
        }

        //******PickerData Load Start************
        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                var client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + $"meeting/meetingtype");
                var responseContent = await response.Content.ReadAsStringAsync();
                // The picker is bound only when at least one type comes back; otherwise it keeps
                // its previous source.
                List<ModelMeetingType> model = JsonConvert.DeserializeObject<List<ModelMeetingType>>(responseContent);
                PickerDatas_MeetingType = new ObservableCollection<ModelMeetingType>(model);
                if (PickerDatas_MeetingType.Count > 0)
                {
                    PicMeetingType.ItemsSource = PickerDatas_MeetingType;
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }
        //*********PickerData Load End******************

        private void FloatingActionButton_Clicked(System.Object sender, System.EventArgs e)
        {
            // An empty id tells the server this is a new meeting.
            mID = "";
            PicMeetingType.IsEnabled = true;
            startdate.IsEnabled = true;
            starttime.IsEnabled = true;
            enddate.IsEnabled = true;
            txtPlace.Text = "";
            txtPlace.IsReadOnly = false;
            txtMinutesInfo.Text = "";
            txtAgenda.Text = "";
            txtAgenda.IsReadOnly = false;
            txtMinutesInfo.IsEnabled = false;
            sendnotification.IsChecked = true;
            sendnotification.IsEnabled = true;
            startdate.Date = DateTime.Today;
            // User types 0 and 4 may schedule a meeting for today. Everyone else must pick
            // tomorrow or later.
            if (InitData.UserType == 0 || InitData.UserType == 4)
            {
                startdate.MinimumDate = DateTime.Today;
            }
            else
            {
                startdate.MinimumDate = DateTime.Today.AddDays(1);
            }

            // Today's TimeOfDay is midnight, so the end time starts at 00:00. The save check needs
            // it to be later than the start time, so the user must set it.
            enddate.Time = DateTime.Today.TimeOfDay;
            // A new meeting starts at the device's stored location.
            mLatitude = InitData.modelLocation.location.Latitude;
            mLongitude = InitData.modelLocation.location.Longitude;
            LBLLatiLong.Text = $"{AppResources.Resources.Latitude}: {mLatitude}, {AppResources.Resources.Longitude}: {mLongitude}";
            txtRangeinMtr.Text = "10";
            AddEdit_Data.IsVisible = true;
            BtnSave.IsVisible = true;
        }

        //********Add Update Function******************
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;

                // Dates are formatted in en-US so the month abbreviation in "dd-MMM-yyyy" is
                // English whatever the device language.
                var cultureInfo = new CultureInfo("en-US");
                // Converts the selected picker name back to its numeric type code.
                int posttype = PickerDatas_MeetingType.FirstOrDefault(x => x.meetingname.Equals(PicMeetingType.Items[PicMeetingType.SelectedIndex])).meetingtype;

                FormUrlEncodedContent content = new FormUrlEncodedContent(new[]
               {
                    new KeyValuePair<string, string>("meetingid", mID),
                    new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString()),
                    new KeyValuePair<string, string>("meetingtype", posttype.ToString()),
                    new KeyValuePair<string, string>("startdate", $"{startdate.Date.ToString("dd-MMM-yyyy",cultureInfo)}" +" "+ $"{starttime.Time}"),
                    new KeyValuePair<string, string>("enddate", $"{startdate.Date.ToString("dd-MMM-yyyy",cultureInfo)}" +" "+ $"{enddate.Time}"),
                    new KeyValuePair<string, string>("place", txtPlace.Text),
                    new KeyValuePair<string, string>("minutesinfo", txtMinutesInfo.Text),
                    new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
                    new KeyValuePair<string, string>("agenda", txtAgenda.Text),
                    new KeyValuePair<string, string>("latitude", mLatitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("longitude", mLongitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
                    new KeyValuePair<string, string>("rangeinmtr", txtRangeinMtr.Text),
                    new KeyValuePair<string, string>("sendnotification", sendnotification.IsChecked.ToString())

                });
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Meeting/Save", content);
                var responseContent = await response.Content.ReadAsStringAsync();
                // The list reload is started but not awaited before the server's reply is shown.
                LoadData();
                overlay.IsVisible = false;
                if (responseContent != "")
                    await DisplayAlert("Message", responseContent, "Ok");
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                // The form is reopened on failure so the entered values are not lost.
                AddEdit_Data.IsVisible = true;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            string msg = "";
            if (PicMeetingType.SelectedIndex < 0)
            {
                msg = msg + "\nSelect Meeting Type";
            }
            // The start must be strictly before the end, so equal times are rejected.
            if (starttime.Time >= enddate.Time)
            {
                msg = msg + "\nMismatch start time and end time";
            }
            // Place and agenda each need more than 10 characters: 10 characters is rejected, 11 is
            // accepted.
            if (txtPlace.Text.Length <= 10)
            {
                msg = msg + "\nMeeting Place requied....!";
            }
            if (txtAgenda.Text.Length <= 10)
            {
                msg = msg + "\nMeeting Agenda requied....!";
            }
            // A blank range is sent as 0 instead of failing validation.
            if (string.IsNullOrEmpty(txtRangeinMtr.Text))
            {
                txtRangeinMtr.Text = "0";
            }
            // With no location set, the user is sent to pick one and nothing is saved. Validation
            // messages gathered so far are not shown.
            if (mLongitude == 0)
            {
                msg = msg + AppResources.Resources.HomeLocationError + "\n";
                SetLocation(true);
                return;
            }
            if (msg == "")
            {
                // AddUpdateData runs only until its first await, then the form is hidden while the
                // request continues.
                AddUpdateData();
                AddEdit_Data.IsVisible = false;
            }
            else
            {
                DisplayAlert("Error", msg, "Close");
            }

        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }

        private async void BtnQRShare_Clicked(object sender, EventArgs e)
        {
            // Buttons and the navigation bar are hidden and the app name is shown, so the
            // screenshot holds only the QR card.
            BTNBar.IsVisible = false;
            try
            {
                NavigationPage.SetHasNavigationBar(this, false);
                AppName.IsVisible = true;
                string filePath = await CrossScreenshot.Current.CaptureAndSaveAsync();
                await Share.RequestAsync(new ShareFileRequest { File = new ShareFile(filePath) });
            }
            catch (Exception ex)
            {
                await Application.Current.MainPage.DisplayAlert("Error", ex.Message, "ok");
            }
            // The buttons, navigation bar and hidden app name are restored even on failure.
            AppName.IsVisible = false;
            NavigationPage.SetHasNavigationBar(this, true);
            BTNBar.IsVisible = true;
        }

        private void BtnQRClose_Clicked(object sender, EventArgs e)
        {
            SCR_ViewQR.IsVisible = false;
        }

        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                AddEdit_Data.IsVisible = false;
                overlay.IsVisible = true;

                int posttype = PickerDatas_MeetingType.FirstOrDefault(x => x.meetingname.Equals(PicMeetingType.Items[PicMeetingType.SelectedIndex])).meetingtype;
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "Meeting/DeleteMeeting?meetingid=" + mID, null);
                var responseContent = await response.Content.ReadAsStringAsync();
                LoadData();
                overlay.IsVisible = false;
                // ToUpper makes the match case-insensitive. Any reply without "SUCCESS" is shown
                // to the user.
                if (!responseContent.ToUpper().Contains("SUCCESS"))
                {
                    await DisplayAlert("Message", responseContent, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Ok");
            }
        }

        private void BtnCloseView_Clicked(object sender, EventArgs e)
        {
            Cont_ViewData.IsVisible = false;
        }

        private async void PresentView()
        {
            overlay.IsVisible = true;
            try
            {
                // Groups from a previous meeting are cleared before the new request.
                mListViewData.Clear();
                var client = new HttpClient();
                // Attendance is for the meeting in mID, the one last selected.
                var response = await client.PostAsync(InitData.URL + $"Meeting/GetMeetingsPresent?meetingid={mID}", null);
                var responseContent = await response.Content.ReadAsStringAsync();
                if (responseContent != "" && responseContent != null)
                {
                    System.Collections.Generic.List<ModelPresent> model = JsonConvert.DeserializeObject<System.Collections.Generic.List<ModelPresent>>(responseContent);
                    ListViewPresent = new ObservableCollection<ModelPresent>(model);

                    foreach (ModelPresent details in ListViewPresent)
                    {
                        // Each new nativename creates a group, using the count carried by its
                        // first record. Records with the same name are added to that group, so
                        // Single always finds exactly one.
                        if (!mListViewData.Any(x => x.NativeName == details.nativename))
                        {
                            mListViewData.Add(new Meetings.PresentRecordGroup(details.nativecount, details.nativename));
                        }
                        mListViewData.Single(x => x.NativeName == details.nativename).Add(details);
                    }

                    ListPresents.ItemsSource = mListViewData;
                    // Shows the number of groups followed by the total number of records.
                    PresentCounts.Text = $"{mListViewData.Count()} {AppResources.Resources.Native}, {ListViewPresent.Count()} {AppResources.Resources.NoOfRecords}";
                }
                else
                {
                    ListPresents.ItemsSource = null;
                    PresentCounts.Text = $"{0} રેકોર્ડ";
                }
            }
            catch (Exception)
            {
            }
            overlay.IsVisible = false;
            View_Presents.IsVisible = true;
        }

        private void btnViewLogs_Close_Clicked(object sender, EventArgs e)
        {
            View_Presents.IsVisible = false;
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page is opened with the app's current language as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + $"admin/meetings?language={InitData.AppLanguage}"));
        }

        private void QRScan_Clicked()
        {
            // The handler is attached right after the scanner is created. Each call creates a new
            // scanner and a new subscription.
            var qRScanner = new Community.Services.QRScanner(this, InitData.AppAsemblyName, true);
            qRScanner.ResultFromQR += (qrtype, qrcode) =>
            {
                try
                {
                    // A result with an empty type is ignored, and errors while handling a code are
                    // swallowed so the scan callback never throws.
                    if (qrtype != "")
                    {
                        QRCommands(qrtype, qrcode);
                    }
                }
                catch (Exception)
                {
                }
            };
        }
    }
}
