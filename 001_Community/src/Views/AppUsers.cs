/*
 * Lists a community's app users fetched from the server and lets the user change a member's user
 * type, filter the list by text, and act on a member through swipe items. Those actions are
 * calling, WhatsApp, a push notification, single or bulk logout, opening family details, or
 * switching the session's login to that person. The constructor starts two asynchronous loads:
 * LoadData fills the list and LoadPickerData fills the user types. The edit panel converts between
 * type codes and type names through PickerUserType, so it depends on that second load. Fields
 * carry state between handlers: mID from row selection to save, notification_id from the
 * notification swipe to send, and ListViewData as the unfiltered source that the search filters.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppUsers : ContentPage
    {
        /// <summary>
        /// Person id of the member picked in ListDetail_ItemSelected, later posted as personid by
        /// AddUpdateData; it stays 0 until a row is selected.
        /// </summary>
        int mID = 0;
        /// <summary>
        /// Full result of the last successful LoadData; the search builds filtered views over it
        /// instead of replacing it.
        /// </summary>
        ObservableCollection<ModelUserMst> ListViewData;
        /// <summary>
        /// User types used to map a member's usertype code to a picker name (row selection) and a
        /// picker name back to a code (save).
        /// </summary>
        ObservableCollection<ModelUserType> PickerUserType;
        /// <summary>
        /// Row-colour alternation flag, reset to false by each LoadData, so the first cell coloured
        /// after a load gets ListviewOddRow.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Push target of the member chosen by the notification swipe, sent as the "to" parameter
        /// by BtnSend_Clicked; it stays empty until such a swipe.
        /// </summary>
        string notification_id = "";
        public AppUsers()
        {
            InitializeComponent();
            if (Device.RuntimePlatform == Device.Android)
            {
                SearchinListView.HeightRequest = 40;
            }
            // The help toolbar item is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                var mnuHelp = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png", (Assembly)null)
                };
                mnuHelp.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(mnuHelp);
            }

            // Both loads are async void and are not awaited, so the constructor returns before any
            // data arrives. They run side by side, and whichever finishes first hides the overlay.
            LoadData();
            LoadPickerData();
            // Navigation handlers blank Title before pushing a page, so restoring it on every
            // Appearing brings it back when the user returns here.
            Appearing += _Appring;
        }
        void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.Menu08;
        }
        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData is not awaited, so IsBusy turns false right away, before the reload has
            // finished.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only a view still at Color.Default is painted, so a cell that appears again keeps
            // its colour and does not advance the alternation. Colours therefore follow the order
            // in which cells appear, not their data index.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                if (isRowEven)
                {
                    // The resource values are hex colour strings converted with FromHex.
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                }
                else
                {
                    viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }

                isRowEven = !isRowEven;
            }
        }
        void BtnSave_Clicked(object sender, EventArgs e)
        {
            // Saves only when a user type is picked; the panel closes either way, so closing with
            // no selection discards the edit.
            if (usertype.SelectedIndex >= 0)
            {
                AddUpdateData();
            }
            AddEdit_Data.IsVisible = false;
        }
        async protected void LoadData()
        {
            overlay.IsVisible = true;
            isRowEven = false;
            // Any failure (network error or unparsable JSON) is swallowed here: the list keeps its
            // previous contents and the overlay is still hidden afterwards.
            try
            {
                var strres = ("");
                HttpClient httpClient = new HttpClient();
                // The community and login ids travel in the query string with an empty body; the
                // reply is read as a JSON array of ModelUserMst.
                HttpResponseMessage response = await httpClient.PostAsync((InitData.URL + "appusers/GetUsers?communityid=" + InitData.CommunityID.ToString() + "&loginid=" + InitData.LoginID.ToString()), null);
                strres = await response.Content.ReadAsStringAsync();

                var datas = JsonConvert.DeserializeObject<List<ModelUserMst>>(strres);
                ListViewData = new ObservableCollection<ModelUserMst>(datas);
                // An empty result clears ItemsSource with null rather than an empty collection,
                // and the count line still shows 0.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = ListViewData.Count() + " " + AppResources.Resources.NoOfRecords;
            }
            catch (Exception) { }

            overlay.IsVisible = false;
        }
        void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                var Datas = (ModelUserMst)e.SelectedItem;

                mID = (int)Datas.personid;
                membername.Text = Datas.membername;

                // Finds the type whose code equals the member's usertype, takes its name and looks
                // that name up in the picker's items. For example, code 2 mapped to the name at
                // position 1 gives SelectedIndex 1. If there is no match, or the types have not
                // loaded, IndexOf(null) returns -1 and the picker stays unselected, so
                // BtnSave_Clicked will not save.
                usertype.SelectedIndex = usertype.Items.IndexOf(PickerUserType?.Where(x => x.usertype.Equals(Datas.usertype)).FirstOrDefault()?.usertypename?.ToString());

                AddEdit_Data.IsVisible = true;
            }
            // Clearing the selection lets a tap on the same row fire again; the null SelectedItem
            // this causes is skipped by the check above.
            ListDetail.SelectedItem = null;
        }

        private async void LoadPickerData()
        {
            overlay.IsVisible = true;
            try
            {
                var strres = ("");
                HttpClient httpClient = new HttpClient();
                // The query name and the login id share one query-string value, separated by a
                // space.
                HttpResponseMessage response = await httpClient.PostAsync(InitData.URL + "sql/GetJsonResult?query=GetUserTypeMst " + InitData.LoginID.ToString(), null);
                strres = await response.Content.ReadAsStringAsync();
                
                // An empty reply leaves the picker untouched and PickerUserType null.
                if(strres != null && strres !="")
                {
                    var datas = JsonConvert.DeserializeObject<List<ModelUserType>>(strres);
                    PickerUserType = new ObservableCollection<ModelUserType>(datas);
                    if (PickerUserType.Count > 0)
                    {
                        usertype.ItemsSource = PickerUserType;
                    }
                }                
            }
            catch (Exception) { }
            overlay.IsVisible = false;
        }

        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;

                // Reverses the mapping at 116: the selected picker text is matched by name and its
                // usertype code is sent. Any exception here, including one from unloaded types,
                // ends in the catch alert.
                var Chk_type = PickerUserType.Where(x => x.usertypename.Equals(usertype.Items[usertype.SelectedIndex].ToString())).FirstOrDefault().usertype;

                var postData = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("personid", mID.ToString()),
                    new KeyValuePair<string, string>("usertype", Chk_type.ToString())
                });

                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.PostAsync(InitData.URL + "appusers", postData);
                var strresult = await response.Content.ReadAsStringAsync();

                // The reload is not awaited, so the server's reply text can be shown while the
                // list is still refreshing.
                LoadData();
                overlay.IsVisible = false;
                await DisplayAlert("Message", strresult, "Ok");

            }
            catch (Exception err) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Message", err.Message, "Ok"); }
        }
        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            int cnts = 0;
            // Nothing can be filtered before the first successful load.
            if (ListViewData == null) return;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {

                ListDetail.ItemsSource = ListViewData;
                cnts = ListViewData.Count();
            }
            else
            {
                // Case-insensitive substring match on member name or type name, done by
                // upper-casing both sides; "abc" matches "XABCY".
                var list = ListViewData.Where(
                     x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper())
                     || x.usertypename.ToUpper().Contains(e.NewTextValue.ToUpper())
                 );
                ListDetail.ItemsSource = list;
                cnts = list.Count();
            }
            // This count uses a fixed English format, unlike the resource text used by LoadData.
            RowCounts.Text = string.Format("Record(s) {0}", cnts);
        }

        void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        async protected void BtnSend_Clicked(object sender, EventArgs e)
        {
            try
            {
                overlay.IsVisible = true;
                // Title and body are URL-escaped, and a null entry becomes an empty string.
                var title = Uri.EscapeDataString(noti_title.Text ?? "");
                var body = Uri.EscapeDataString(noti_body.Text ?? "");
                var apiData = InitData.URL + "notification/send?title=" + title + "&body=" + body + "&to=" + notification_id;
                // The app command is appended only when the field is not empty; a null text also
                // passes this check and sends an empty appcommand.
                if(appcommand.Text !="")
                {
                    apiData = InitData.URL + "notification/send?title=" + title + "&body=" + body + "&to=" + notification_id + "&appcommand=" + Uri.EscapeDataString(appcommand.Text ?? "");
                }
                HttpClient httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(apiData);
                var strres = await response.Content.ReadAsStringAsync();
                
                overlay.IsVisible = false;
                // Success means the reply contains "SUCCESS" in any letter case, anywhere in the
                // text.
                if (strres.ToUpper().Contains("SUCCESS"))
                {
                    await DisplayAlert("Message", "Send Success", "Ok");
                }
                else
                {
                    await DisplayAlert("Message", strres, "Ok");                    
                }
                
            }
            catch (Exception err) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Message", err.Message, "Ok"); return; }
            // Reached after any completed response, success or not. An exception returns early and
            // leaves the panel open.
            Notification_View.IsVisible = false;
        }

        void BtnClose1_Clicked(object sender, EventArgs e)
        {
            Notification_View.IsVisible = false;
        }

        void OpenPerson_Invoked(object sender, EventArgs e)
        {
            // The swipe view's CommandParameter carries the row's ModelUserMst.
            ModelUserMst p = (ModelUserMst)((SwipeItemView)sender).CommandParameter;
            Title = "";
            Navigation.PushAsync(new FamilyDetails((int)p.communityid, (int)p.familyid, p.membername));
        }

        void Call_Invoked(object sender, EventArgs e)
        {
            ModelUserMst p = (ModelUserMst)((SwipeItemView)sender).CommandParameter;
            Launcher.OpenAsync(new Uri("tel:" + p.fullmobileno));
        }
        void SWP_Call_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            // The SwipeItem's BindingContext is the row item; a non-member context is skipped.
            ModelUserMst p = item.BindingContext as ModelUserMst;
            if (p != null)
            {
                Launcher.OpenAsync(new Uri("tel:" + p.fullmobileno));
            }
        }

        void SWP_Notification_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            var p = item.BindingContext as ModelUserMst;
            if (p != null)
            {
                // Stores the target before showing the panel, so BtnSend_Clicked addresses this
                // member.
                notification_id = p.notification_id;
                // The app-command box is shown only when InitData.UserType is 0, and nothing here
                // hides it again for later openings.
                if(InitData.UserType == 0)
                {
                    STK_AppCommand.IsVisible = true;
                }
                Notification_View.IsVisible = true;
            }
        }

        async void SWP_Logout_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            var p = item.BindingContext as ModelUserMst;
            if (p != null)
            {
                try
                {
                    overlay.IsVisible = true;
                  
                    HttpClient httpClient = new HttpClient();
                    // Logs out one person by personid; on success the list is reloaded to show the
                    // change.
                    HttpResponseMessage response = await httpClient.PostAsync(InitData.URL + "misc/sendlogout?personid=" + p.personid.ToString(), null);
                    var strres = await response.Content.ReadAsStringAsync();

                    overlay.IsVisible = false;
                    if (strres.ToUpper().Contains("SUCCESS"))
                    {
                        LoadData();
                    }
                    else
                    {
                        await DisplayAlert("Message", strres, "Ok");
                    }
                }
                catch (Exception err) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Message", err.Message, "Ok"); }
            }
        }
        async void SWP_BulkLogout_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            var p = item.BindingContext as ModelUserMst;
            if (p != null)
            {
                try
                {
                    overlay.IsVisible = true;
                    
                    HttpClient httpClient = new HttpClient();
                    // logintime is formatted as day, three-letter month and four-digit year with
                    // the invariant culture, so month names do not follow the device language.
                    HttpResponseMessage response = await httpClient.PostAsync(InitData.URL + "misc/sendBulklogout?logintime="+ p.logintime.ToString("dd-MMM-yyyy", System.Globalization.CultureInfo.InvariantCulture) + "&personid=" + p.personid.ToString(), null);                    
                    var strres = await response.Content.ReadAsStringAsync();

                    overlay.IsVisible = false;
                    if (strres.ToUpper().Contains("SUCCESS"))
                    {
                        LoadData();
                    }
                    else
                    {
                        await DisplayAlert("Message", strres, "Ok");
                    }
                }
                catch (Exception err) { IsBusy = false; overlay.IsVisible = false; await DisplayAlert("Message", err.Message, "Ok"); }
            }
        }
        void SWP_family_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            ModelUserMst p = item.BindingContext as ModelUserMst;
            Title = "";
            // Same flow as OpenPerson_Invoked but opens ViewFamilyDetails; unlike the other swipe
            // handlers, there is no null check on the row.
            Navigation.PushAsync(new ViewFamilyDetails((int)p.communityid, (int)p.familyid, p.membername));
        }

        void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            ModelUserMst p = item.BindingContext as ModelUserMst;

            try
            {
                // Opens WhatsApp with the member's number and a pre-filled "Hi" message ending in
                // a newline.
                Launcher.OpenAsync(new Uri($"whatsapp://send?phone=" + p.fullmobileno + "&text=Hi\n"));
            }
            catch (Exception err)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + err.Message, "ok");
            }
        }

        void SWP_Login_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem);
            ModelUserMst p = item.BindingContext as ModelUserMst;
            // Switches the session to the chosen person: the login id becomes theirs and their
            // dashboard opens, with isLoad set beforehand.
            InitData.isLoad = true;
            InitData.LoginID = (int)p.personid;
            InitData.OpenDashboard(InitData.LoginID);
        }

        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page address combines the configured help URL, this page's path and the app
            // language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/AppUsers?language=" + InitData.AppLanguage));
        }
    }
}
