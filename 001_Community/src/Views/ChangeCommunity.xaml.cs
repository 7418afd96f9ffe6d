/*
 * Fetches the communities for the current app and login, groups them by group title into a grouped
 * list, and on selection copies the chosen community's settings into the static InitData before
 * popping back. The same page hosts an add/edit form that is posted as URL-encoded form data, plus
 * swipe actions that show community info, read notification counters and send a notification. The
 * fields carry state between handlers: mID holds the community being edited or notified, and the
 * picker collections filled by LoadData are needed by AddUpdateData and SWP_Edit_Invoked to map
 * picker text back to codes. LoadData runs on every Appearing, after every save and on
 * pull-to-refresh.
 */
using Community.Controls;
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class ChangeCommunity : ContentPage
    {
        /// <summary>
        /// Grouped source bound to ListDetail; LoadData clears and refills this same instance
        /// rather than replacing it, so the bound list follows its changes.
        /// </summary>
        ObservableCollection<CommunityGroup> mListViewData = new ObservableCollection<CommunityGroup>();
        /// <summary>
        /// Flat copy of the last fetched list, used only for grouping and the record count.
        /// </summary>
        ObservableCollection<ModelCommunity> ListViewData;
        /// <summary>
        /// Both picker collections stay null until the first LoadData succeeds, and AddUpdateData
        /// and SWP_Edit_Invoked dereference them.
        /// </summary>
        ObservableCollection<Languages> pickerLanguages;
        ObservableCollection<AppsIDs> pickerAppsID;

        /// <summary>
        /// Sent as communityid when saving, where 0 stands for a new community; the edit and
        /// notification swipes set it, and the add button resets it.
        /// </summary>
        int mID = 0;
        string mTitle = "";

        /// <summary>
        /// The title is kept in a field and reapplied on each Appearing because selecting an item
        /// blanks Title before navigating away.
        /// </summary>
        public ChangeCommunity(string PageTitle) : this()
        {
            this.mTitle = PageTitle;
            this.Appearing += new EventHandler(_Appring);

            if (InitData.UserType == 0) // Usertype=0 is for SuperAdmin
            {
                FloatingActionButton.IsVisible = true;
            }
            // SuperAdmin and BtnDelete are tied to the button's visibility, so they follow the
            // user-type check above.
            if (FloatingActionButton.IsVisible == true)
            {
                SuperAdmin.IsVisible = true;
                BtnDelete.IsVisible = true;
            }
        }
        private void _Appring(object sender, EventArgs e)
        {
            this.Title = mTitle;
            LoadData();
        }
        /// <summary>
        /// LoadData is async void and returns at its first await, so IsBusy is cleared before the
        /// fetch finishes.
        /// </summary>
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;
        }
        /// <summary>
        /// mCommunityID is set for every selection, but the active CommunityID and transaction
        /// settings are copied only when changecommunity is true; ReloadDashboard is raised in both
        /// cases.
        /// </summary>
        private async void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                Title = "";
                ModelCommunity details = (ModelCommunity)e.SelectedItem;
                InitData.mCommunityID = (int)details.communityid;

                if (details.changecommunity == true)
                {
                    InitData.CommunityID = InitData.mCommunityID;
                    InitData.transactionurl = details.transactionurl;
                    InitData.transactionstatusurl = details.transactionstatusurl;
                    InitData.transactionwebsite = details.transactionwebsite;
                    InitData.membershipfees = details.membershipfees;
                    InitData.income_expense = details.income_expense;
                    InitData.isgotra = details.isgotra;
                }
                InitData.ReloadDashboard = true;

                await Navigation.PopAsync();
            }
            // Clearing the selection lets the same row be chosen again; the re-raised event
            // carries a null item and is skipped by the check above.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Cleared first so a reload does not append duplicates; because ItemsSource is
                // this same collection, the list empties on screen at once.
                mListViewData.Clear();

                HttpClient client = new HttpClient();
                var restUrl = InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=" + InitData.LoginID;
                var response = await client.GetAsync(restUrl);

                // If the response holds an empty list, itemsList[0] throws, the catch absorbs it,
                // and the list stays cleared while RowCounts keeps its old text.
                var itemsList = JsonConvert.DeserializeObject<List<ModelCommunity>>(await response.Content.ReadAsStringAsync());
                // Languages and app ids come only from the first community, whose nested value is
                // turned back into text and parsed again as its own list.
                pickerLanguages = new ObservableCollection<Languages>(JsonConvert.DeserializeObject<List<Languages>>(itemsList[0].languages.ToString()));
                if (pickerLanguages.Count > 0) { PicLanguage.ItemsSource = pickerLanguages; }

                pickerAppsID = new ObservableCollection<AppsIDs>(JsonConvert.DeserializeObject<List<AppsIDs>>(itemsList[0].appsids.ToString()));
                if (pickerAppsID.Count > 0) { appsid.ItemsSource = pickerAppsID; }

                ListViewData = new ObservableCollection<ModelCommunity>(itemsList);
                if (ListViewData.Count > 0)
                {
                    // Example: items A and C titled "X" and B titled "Y" give two groups, X
                    // holding A then C and Y holding B; each group's alias is taken from the first
                    // item seen with that title.
                    foreach (var details in ListViewData)
                    {
                        if (!(mListViewData.Any(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle)))
                        {
                            mListViewData.Add(new CommunityGroup(details.communityalias, details.communitygrouptitle));
                        }
                        // The Any check above ensures exactly one group per title, so Single finds
                        // one match instead of throwing on zero or several.
                        mListViewData.Single(CommunityGroup => CommunityGroup.CommunityGroupTitle == details.communitygrouptitle).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception)
            {
            }
            // Runs after both success and a caught exception, so the overlay never stays up.
            overlay.IsVisible = false;
        }
        /// <summary>
        /// Runs for each bound cell, but SuperAdmin and BtnDelete are page-level controls, so each
        /// cell's binding can change them for the whole page.
        /// </summary>
        void OnBindingContextChanged(object sender, EventArgs e)
        {
            base.OnBindingContextChanged();
            var MyModel = ((ViewCell)sender).BindingContext as ModelCommunity;
            if (MyModel != null)
            {
                if (FloatingActionButton.IsVisible == true)
                {
                    SuperAdmin.IsVisible = true;
                    BtnDelete.IsVisible = true;
                }
                else
                {
                    // For UserType 2 they are hidden when a cell bound to the active community
                    // appears; cells for other communities leave them as they are.
                    if (InitData.UserType == 2)
                    {
                        if ((decimal)InitData.CommunityID == MyModel.communityid)
                        {
                            SuperAdmin.IsVisible = false;
                            BtnDelete.IsVisible = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Prepares the form for a new community; only these fields are reset, so the others keep
        /// whatever the last edit put in them.
        /// </summary>
        private void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            mID = 0;
            communityalias.Text = "";
            communitygroup.Text = "0";
            adminemail.Text = "";
            custcareno.Text = "";
            merchantid.Text = "";
            merchantkey.Text = "";
            AddEdit_Data.IsVisible = true;
        }
        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            AddEdit_Data.IsVisible = false;
        }
        private void BtnSave_Clicked(object sender, EventArgs e)
        {
            AddUpdateData();
            // The form is hidden as soon as AddUpdateData reaches its first await; on failure its
            // catch shows the form again.
            AddEdit_Data.IsVisible = false;
        }
        protected async void AddUpdateData()
        {
            try
            {
                overlay.IsVisible = true;
                // Maps the displayed picker text back to its code; with no selection,
                // SelectedIndex is -1 and Items[-1] throws, which lands in the catch with the form
                // reopened.
                var _defaultlang = pickerLanguages.FirstOrDefault(x => x.lang.Equals(PicLanguage.Items[PicLanguage.SelectedIndex])).langcode;
                var _appsid = pickerAppsID.FirstOrDefault(x => x.appsid.Equals(appsid.Items[appsid.SelectedIndex])).appsid;

                // Checkbox values are sent as bool.ToString(), which gives "True" or "False".
                var keyValues = new List<KeyValuePair<string, string>>
                {
                    new KeyValuePair<string, string>("communityid", mID.ToString()),
                    new KeyValuePair<string, string>("communitygrouparea", communitygrouparea.Text),
                    new KeyValuePair<string, string>("communitygroupname", communitygroupname.Text),
                    new KeyValuePair<string, string>("communityname", communityname.Text),
                    new KeyValuePair<string, string>("communityalias", communityalias.Text),
                    new KeyValuePair<string, string>("appsid", _appsid),
                    new KeyValuePair<string, string>("communitygroup", communitygroup.Text),
                    new KeyValuePair<string, string>("communitygrouptitle", communitygrouptitle.Text),
                    new KeyValuePair<string, string>("adminemail", adminemail.Text),
                    new KeyValuePair<string, string>("custcareno", custcareno.Text),
                    new KeyValuePair<string, string>("notificationgroup", notificationgroup.Text),
                    new KeyValuePair<string, string>("storeurl", storeurl.Text),
                    new KeyValuePair<string, string>("isactive", isactive.IsChecked.ToString()),
                    new KeyValuePair<string, string>("sharelinktitle", sharelinktitle.Text),
                    new KeyValuePair<string, string>("merchantid", merchantid.Text),
                    new KeyValuePair<string, string>("merchantkey", merchantkey.Text),
                    new KeyValuePair<string, string>("transactionwebsite", transactionwebsite.Text),
                    new KeyValuePair<string, string>("industrytype", industrytype.Text),
                    new KeyValuePair<string, string>("communityarea", communityarea.Text),

                    new KeyValuePair<string, string>("issignup", issignup.IsChecked.ToString()),
                    new KeyValuePair<string, string>("usegroupcity", usegroupcity.IsChecked.ToString()),
                    new KeyValuePair<string, string>("defaultlang", _defaultlang),
                    new KeyValuePair<string, string>("abouturl",abouturl.Text),
                    new KeyValuePair<string, string>("aboutappurl", aboutappurl.Text),
                    new KeyValuePair<string, string>("isgotra", isgotra.IsChecked.ToString()),
                };
                var formData = new FormUrlEncodedContent(keyValues);
                HttpClient postclient = new HttpClient();
                var postdata = postclient.PostAsync(InitData.URL + "community", formData);
                // Awaits the POST task first, then reads its body as text.
                var responsestring = await (await postdata).Content.ReadAsStringAsync();

                // LoadData is not awaited, so the reply alert can appear while the list is still
                // reloading.
                LoadData();
                overlay.IsVisible = false;
                if (responsestring != "")
                {
                    await this.DisplayAlert("Message", responsestring, "Ok");
                }
            }
            catch (Exception ex)
            {
                overlay.IsVisible = false;
                // Reopens the form that BtnSave_Clicked already hid, keeping the user's entries
                // for another attempt.
                AddEdit_Data.IsVisible = true;
                await this.DisplayAlert("Message", ex.Message, "Ok");
            }
        }
        private void BtnCloseNativeInfo_Clicked(object sender, EventArgs e)
        {
            View_CommunityInfo.IsVisible = false;
        }
        private void BtnCloseNotification_Clicked(object sender, EventArgs e)
        {
            Cont_Notification.IsVisible = false;
        }
        private async void BtnSendNotification_Clicked(object sender, EventArgs e)
        {
            // A title shorter than five characters, or null, does nothing and leaves the panel
            // open.
            if ((txtNotificationTitle.Text ?? "").Length >= 5)
            {
                overlay.IsVisible = true;
                try
                {
                    var keyValues = new List<KeyValuePair<string, string>>
                    {
                        new KeyValuePair<string, string>("title", txtNotificationTitle.Text),
                        new KeyValuePair<string, string>("body", txtNotificationBody.Text),
                        new KeyValuePair<string, string>("url", appcommand.Text),

                    };
                    var formData = new FormUrlEncodedContent(keyValues);
                    HttpClient postclient = new HttpClient();
                    // mID was set by SWP_Notification_Invoked, so the notification targets the
                    // community whose swipe opened this panel.
                    var restUrl = InitData.URL + "Community/SendNotification?communityid=" + mID;
                    var postdata = postclient.PostAsync(restUrl, formData);
                    // The reply is read but not used, and any exception is absorbed; the panel
                    // closes either way.
                    var responsestring = await (await postdata).Content.ReadAsStringAsync();

                }
                catch (Exception)
                {
                }
                overlay.IsVisible = false;
                Cont_Notification.IsVisible = false;
            }
        }
        /// <summary>
        /// Loads the swiped community into the form and sets mID so the next save updates this id
        /// instead of creating a new one.
        /// </summary>
        void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var swp = sender as SwipeItem;
            var Model = swp.BindingContext as ModelCommunity;
            mID = (int)Model.communityid;
            communitygrouparea.Text = Model.communitygrouparea;
            communitygroupname.Text =Model.communitygroupname;
            communityname.Text = Model.communityname;
            communityalias.Text = Model.communityalias;
            // communitygroup is converted to an integer before display, so any fractional part is
            // rounded away.
            communitygroup.Text = Convert.ToInt32(Model.communitygroup).ToString();
            communitygrouptitle.Text = Model.communitygrouptitle;
            adminemail.Text = Model.adminemail;
            custcareno.Text = Model.custcareno;
            notificationgroup.Text = Model.notificationgroup;
            storeurl.Text = Model.storeurl;
            sharelinktitle.Text = Model.sharelinktitle;
            isactive.IsChecked = Model.isactive;
            communityarea.Text = Model.communityarea;
            merchantid.Text = Model.merchantid;
            merchantkey.Text = Model.merchantkey;
            transactionwebsite.Text = Model.transactionwebsite;
            industrytype.Text = Model.industrytype;

            issignup.IsChecked = Model.issignup;
            usegroupcity.IsChecked = Model.usegroupcity;
            abouturl.Text = Model.abouturl;
            aboutappurl.Text = Model.aboutappurl;
            // Restores the picker from the stored language code; if the code is not in the list,
            // no item is selected.
            PicLanguage.SelectedIndex = PicLanguage.Items.IndexOf(pickerLanguages.FirstOrDefault(x => x.langcode.Equals(Model.defaultlang))?.lang?.ToString());
            // The app id picker is restored by matching the stored appsid directly; when no match
            // is found, IndexOf gets null and returns -1.
            appsid.SelectedIndex = appsid.Items.IndexOf(pickerAppsID.FirstOrDefault(x => x.appsid.Equals(Model.appsid))?.appsid?.ToString());
            isgotra.IsChecked = Model.isgotra;
            AddEdit_Data.IsVisible = true;
        }

        /// <summary>
        /// Posts with no body and shows the raw reply text; an empty reply leaves the info panel
        /// hidden, and mID is not touched.
        /// </summary>
        async void SWP_Info_Invoked(object sender, EventArgs e)
        {
            var swp = sender as SwipeItem;
            var Model = swp.BindingContext as ModelCommunity;
            if (Model != null)
            {
                overlay.IsVisible = true;
                try
                {
                    HttpClient client = new HttpClient();
                    HttpResponseMessage response = await client.PostAsync(InitData.URL + "Community/GetCommunityInfo?communityid=" + (int)Model.communityid, null);
                    var i = await response.Content.ReadAsStringAsync();
                    if (i != null && i != "")
                    {
                        txtNativeInfo.Text = i;
                        View_CommunityInfo.IsVisible = true;
                    }
                }
                catch (Exception)
                {
                }
                overlay.IsVisible = false;
            }
        }

        async void SWP_Notification_Invoked(object sender, EventArgs e)
        {
            var swp = sender as SwipeItem;
            var Model = swp.BindingContext as ModelCommunity;
            if (Model != null)
            {
                // Set before the fetch so a later send targets this community even if the counter
                // request fails.
                mID = (int)Model.communityid;
                overlay.IsVisible = true;
                try
                {
                    HttpClient client = new HttpClient();
                    HttpResponseMessage response = await client.PostAsync(InitData.URL + "Community/GetNotificationCounter?communityid=" + (int)Model.communityid, null);
                    var i = await response.Content.ReadAsStringAsync();
                    if (i != null && i != "")
                    {
                        var data = JsonConvert.DeserializeObject<List<NotificationCounter>>(i);
                        // An empty JSON array gives a null item, the next line throws, and the
                        // catch leaves the panel hidden.
                        NotificationCounter item = data.FirstOrDefault();
                        NoOfNotificationAndroid.Text = item.android.ToString();
                        NoOfNotificationiPhone.Text = item.iphone.ToString();
                        if (Model.isAdmin)
                        {
                            // Shown only for admin rows; nothing here hides it again for later
                            // rows.
                            STK_AppCommand.IsVisible = true;
                        }
                        Cont_Notification.IsVisible = true;
                    }
                }
                catch (Exception)
                {
                }
                overlay.IsVisible = false;
            }
        }

        void SWP_NewSignup_Invoked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before navigation completes.
            Navigation.PushAsync(new ListCommunitySignUp());
        }
    }
}
