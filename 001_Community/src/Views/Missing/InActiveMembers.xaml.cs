/*
 * Code-behind for a page that lists inactive community members grouped by community, with search,
 * calling, WhatsApp invites and a family view. LoadData posts to the server, keeps the flat member
 * list in ListViewData and the message template in mMsg, then builds mListViewData as one group
 * per community. SearchinListView_TextChanged rebuilds those groups from the flat list on each
 * keystroke, so the flat list is the single source for both the full and the filtered view. Row
 * taps, swipe actions and the contact popup all work on the ModelInActiveNames objects held in
 * those groups.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using System.Net.Http;

namespace Community.Views.Missing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InActiveMembers : ContentPage
    {
        /// <summary>
        /// Grouped data bound to the list; it is cleared and refilled in place by loading and by
        /// every search change.
        /// </summary>
        private ObservableCollection<InActiveNamesGroup> mListViewData = new ObservableCollection<InActiveNamesGroup>();
        /// <summary>
        /// Full, unfiltered result of the last load; search always filters from this list, so typed
        /// text never loses records.
        /// </summary>
        ObservableCollection<ModelInActiveNames> ListViewData = new ObservableCollection<ModelInActiveNames>();
        /// <summary>
        /// Alternation flag shared across all cells, toggled each time Cell_Appearing colours a
        /// row.
        /// </summary>
        bool isRowEven;
        /// <summary>
        /// Invitation template from the server, filled in per member by SWP_WhatsApp_Invoked.
        /// </summary>
        string mMsg = "";

        public InActiveMembers()
        {
            InitializeComponent();

            this.BindingContext = this;
            // The title is set on every Appearing so it comes back after SWP_FamilyView_Invoked
            // blanks it before navigating away.
            this.Appearing += _Appring;

            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem tlbHelp = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png", (System.Reflection.Assembly)null),
                };
                tlbHelp.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(tlbHelp);
            }

            if (Device.RuntimePlatform== Device.Android)
            {
                this.SearchinListView.HeightRequest = 40;
            }

            LoadData();
        }
       

        private void _Appring(object sender, EventArgs e)
        {
            this.Title = AppResources.Resources.InActiveMembers;
        }


        /// <summary>
        /// Members with no alternate number are dialled at once; otherwise a popup shows both
        /// numbers, each tappable.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelInActiveNames item = (ModelInActiveNames)e.SelectedItem;
                // Tests the raw alternate number, while the labels show the formatted versions
                // with "+" and country code.
                if (item.alternateno == "")
                {
                    Launcher.OpenAsync(new Uri("tel:" + item._mobileno));
                }
                else
                {
                    lblMobileNo.Text = item._mobileno;
                    lblalternateno.Text = item._alternateno;

                    // The recognizer is replaced on every selection. The handlers read the label
                    // text when tapped, so they dial the number currently shown.
                    TapGestureRecognizer tgr0 = new TapGestureRecognizer();
                    tgr0.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + lblMobileNo.Text));
                    };
                    lblMobileNo.GestureRecognizers.Clear();
                    lblMobileNo.GestureRecognizers.Add(tgr0);

                    TapGestureRecognizer tgr1 = new TapGestureRecognizer();
                    tgr1.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + lblalternateno.Text));
                    };
                    lblalternateno.GestureRecognizers.Clear();
                    lblalternateno.GestureRecognizers.Add(tgr1);

                    View_ContactNos.IsVisible = true;
                }
            }
            // Clearing the selection lets the same row be picked again; this raises the event once
            // more with a null item, which the null check skips.
            ListDetail.SelectedItem = null;
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            this.IsBusy = true;
            LoadData();
            this.IsBusy = false;
        }
        /// <summary>
        /// Groups keep the order in which each community first appears in the response, and members
        /// keep response order inside their group.
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Cleared before the request, so the list shows nothing while data loads.
                mListViewData.Clear();

                HttpClient client = new HttpClient();
                // The request has no body; community and login IDs travel in the query string.
                var apiResult = await client.PostAsync(InitData.URL + $"Misc/GetInActiveMembers?" +
                    $"communityid=" + InitData.CommunityID + $"&personid=" + InitData.LoginID,null);
                string jsonString = await apiResult.Content.ReadAsStringAsync();
                var dataJson = JsonConvert.DeserializeObject<List<ModelInActive>>(jsonString);
                // The response is a list whose first element carries both the message template and
                // the inactive members. An empty list leaves item null, and the resulting
                // exception is shown by the catch below.
                var item = dataJson.FirstOrDefault();

                mMsg = item.msg;
                ListViewData = new ObservableCollection<ModelInActiveNames>(item.inactive);

                if (ListViewData.Count > 0)
                {
                    foreach (var details in ListViewData)
                    {
                        // Add group if it doesn't already exist
                        if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                        {
                            mListViewData.Add(new InActiveNamesGroup(details.communityfullname));
                        }
                        
                        // Add data to the group
                        mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                    }
                    this.ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    this.ListDetail.ItemsSource = null;
                }
                // Counts members, not groups.
                this.RecordCount.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }

            overlay.IsVisible = false;
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            int mRecCount = 0;

            // Empty text rebuilds the full grouping in the same way as LoadData.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                // Restore the list 
                mListViewData.Clear();
                foreach (var details in ListViewData)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new InActiveNamesGroup(details.communityfullname));
                    }
                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                }
                this.ListDetail.ItemsSource = mListViewData;

                mRecCount = ListViewData.Count();
            }
            else
            {
                // Member name matches case-insensitively anywhere; phone numbers match by prefix
                // on the raw digits without country code, e.g. "98" finds "9812345678"; native and
                // city names need an exact, case-sensitive match.
                var filteredList = ListViewData.Where(x =>
                                x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) ||
                                x.mobileno.StartsWith(e.NewTextValue) ||
                                x.alternateno.StartsWith(e.NewTextValue) ||
                                x.nativename.Equals(e.NewTextValue) ||
                                x.cityname.Equals(e.NewTextValue) );

                mListViewData.Clear();

                foreach (var details in filteredList)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new InActiveNamesGroup(details.communityfullname));
                    }
                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                }
                this.ListDetail.ItemsSource = mListViewData;
                // Count() runs the filter query again over ListViewData rather than reading the
                // groups.
                mRecCount = filteredList.Count();

            }
            this.RecordCount.Text = $"{AppResources.Resources.NoOfRecords} {mRecCount}";
        }

        private class ModelInActive
        {
            public string msg { get; set; }
            public List<ModelInActiveNames> inactive { get; set; }
        }
        private class ModelInActiveNames
        {
            public int recordno { get; set; }
            public decimal communityid { get; set; }
            public decimal familyid { get; set; }
            public decimal personid { get; set; }
            public string communityname { get; set; }
            public string communityalias { get; set; }
            /// <summary>
            /// Grouping key and group header text; always contains ", " even when the alias is
            /// empty.
            /// </summary>
            public string communityfullname { get { return communityname + ", " + communityalias; } }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string nativearea { get; set; }
            /// <summary>
            /// Display line of the form "&lt;Native label&gt; : area, name".
            /// </summary>
            public string _nativename { get { return AppResources.Resources.Native + " : " + nativearea + ", " + nativename; } }
            public string cityname { get; set; }
            public string _cityname { get { return AppResources.Resources.ResidentTitle + " : " + cityname; } }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            public string _mobileno
            {
                get
                {
                    // Empty stays empty; otherwise country code "91" and number "9812345678" give
                    // "+919812345678", the form used for tel: and WhatsApp links.
                    if (mobileno == "") { return ""; } else { return "+" + countrycode + mobileno; }
                }
            }
            public string alternateno { get; set; }
            public string _alternateno
            {
                get
                {
                    if (alternateno == "") { return ""; } else { return "+" + countrycode + alternateno; }
                }
            }
            /// <summary>
            /// True only when an alternate number exists; it mirrors the branch in
            /// ListDetail_ItemSelected.
            /// </summary>
            public bool _iscontactno
            {
                get
                {
                    if (alternateno == "") { return false; } else { return true; }
                }
            }
            public DateTime createdate { get; set; }
            public string createdby { get; set; }
            public int counts { get; set; }
            public int point { get; set; }
            public Color BackGrdClr
            {
                get
                {
                    // Colour follows the server's record number parity, so a row keeps its colour
                    // when search changes its position; the colour values come from the app
                    // resources.
                    if (recordno % 2 == 0)
                        return Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        return Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
            }
        }

        /// <summary>
        /// One list section: a collection of members plus the header key it is matched on.
        /// </summary>
        private class InActiveNamesGroup : ObservableCollection<ModelInActiveNames>
        {
            public string CommunityName { get; private set; }

            public InActiveNamesGroup(string communityfullname)
            {
                CommunityName = communityfullname;
            }

            public InActiveNamesGroup(string communityfullname, IEnumerable<ModelInActiveNames> source) : base(source)
            {
                CommunityName = communityfullname;
            }
        }

        /// <summary>
        /// Colours only cells whose background is still the default, alternating by the order in
        /// which cells appear rather than by record number.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var c = (ViewCell)sender;

            if (c.View != null && c.View.BackgroundColor == Color.Default)
            {
                c.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                // Toggled only when a colour is applied, so already coloured cells do not shift
                // the alternation.
                isRowEven = !isRowEven;
            }
        }

        private void btnViewContact_Close_Clicked(object sender, EventArgs e)
        {
            View_ContactNos.IsVisible = false;
        }

        /// <summary>
        /// The swipe item's binding context is the member row it belongs to.
        /// </summary>
        private void SWP_FamilyView_Invoked(object sender, EventArgs e)
        {
            SwipeItem item = sender as SwipeItem;
            var ss = item.BindingContext as ModelInActiveNames;
            // Blanking the title keeps it out of the back button on the pushed page; _Appring
            // restores it on return.
            Title = "";

            // The decimal IDs are converted to int for the family page.
            Navigation.PushAsync(new ViewFamilyDetails((int)ss.communityid, (int)ss.familyid, ss.membername));
        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            SwipeItem item = (SwipeItem)sender;
            var ss = item.BindingContext as ModelInActiveNames;
            // Each placeholder in the server template is replaced with member, app and sender
            // values; placeholders not present are left unchanged.
            var message = mMsg;
            message = message.Replace("{membername}", ss.membername);

            message = message.Replace("{appname}", InitData.sharelinktitle);
            message = message.Replace("{storeurl}", InitData.storeurl);
            message = message.Replace("{sendername}", InitData.UserName);
            message = message.Replace("{sendermobile}", "+" + InitData.CountryCode + InitData.MobileNo);

            try
            {
                // Sends to the member's formatted primary number with the filled template as
                // prefilled text.
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + ss._mobileno + "&text=" + message));
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
            }
        }
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the help page for this screen in the current app language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/missingdetails?language=" + InitData.AppLanguage));
        }
    }
}
