/*
 * Shows a searchable, grouped list of member records fetched from a web service, where users can
 * call a member, message them on WhatsApp or open their family screens. LoadData posts to the
 * service, keeps the full result in ListViewData and rebuilds mListViewData as one
 * SingleNamesGroup per community full name, which is then bound to ListDetail.
 * SearchinListView_TextChanged filters that cached list and rebuilds the groups the same way, so
 * it does nothing until a load has filled the cache. Swipe actions read the row's record from the
 * swipe item's binding context, and the WhatsApp action fills placeholders in the msg text from
 * the last load.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using System.Collections.Generic;
using Newtonsoft.Json;
using Community.AppResources;
using Community.Services;

namespace Community.Views.Missing
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSingleNames : ContentPage
    {
        /// <summary>
        /// Shape of one element of the JSON array the service returns; only the first element of
        /// that array is used.
        /// </summary>
        private class ModelDatas
        {
            public List<ModelSingleNames> singlename { get; set; }
            public string msg { get; set; }
        }

        private class ModelSingleNames
        {
            public int recordno { get; set; }
            public int communityid { get; set; }
            public int familyid { get; set; }
            public int personid { get; set; }
            public string communityname { get; set; }
            public string communityalias { get; set; }
            /// <summary>
            /// Group key and header text: community name "A" and alias "B" give "A, B", and records
            /// with the same text share a group.
            /// </summary>
            public string communityfullname { get { return communityname + ", " + communityalias; } }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string nativearea { get; set; }
            /// <summary>
            /// Display-only text built from a localized label plus area and native name.
            /// </summary>
            public string _nativename { get { return AppResources.Resources.Native + " : " + nativearea + ", " + nativename; } }
            public string cityname { get; set; }
            public string _cityname { get { return AppResources.Resources.ResidentTitle + " : " + cityname; } }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            /// <summary>
            /// Only an exactly empty string counts as no number; countrycode "44" and mobileno
            /// "123" give "+44123".
            /// </summary>
            public string _mobileno { get { if (mobileno == "") return ""; else return "+" + countrycode + mobileno; } }
            public string alternateno { get; set; }
            public string _alternateno { get { if (alternateno == "") return ""; else return "+" + countrycode + alternateno; } }
            /// <summary>
            /// True whenever alternateno is not exactly empty, meaning a second number exists.
            /// </summary>
            public bool _iscontactno { get { if (alternateno == "") return false; else return true; } }
            public DateTime createdate { get; set; }
            public string createdby { get; set; }
            public DateTime logintime { get; set; }
            public string deviceinfo { get; set; }
            public int counts { get; set; }
            public int point { get; set; }

            /// <summary>
            /// Row colour by recordno parity: even numbers read the ListviewEvenRow resource, odd
            /// ones ListviewOddRow, each stored as a hex string.
            /// </summary>
            public Color BackGrdClr
            {
                get
                {
                    if (recordno % 2 == 0)
                        return Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    else
                        return Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                }
            }
        }

        /// <summary>
        /// Unfiltered cache of the last successful load; it stays null until then, which disables
        /// searching.
        /// </summary>
        private ObservableCollection<ModelSingleNames> ListViewData;
        /// <summary>
        /// One list section whose CommunityName is shown as the header and whose items are the
        /// records of that community.
        /// </summary>
        private class SingleNamesGroup : ObservableCollection<ModelSingleNames>
        {
            public string CommunityName { get; private set; }
            public SingleNamesGroup(string communityfullname) : base() { CommunityName = communityfullname; }
            public SingleNamesGroup(string communityfullname, IEnumerable<ModelSingleNames> source) : base(source) { CommunityName = communityfullname; }
        }
        /// <summary>
        /// The same instance is cleared and refilled on every load and search rather than replaced.
        /// </summary>
        private ObservableCollection<SingleNamesGroup> mListViewData = new ObservableCollection<SingleNamesGroup>();
        /// <summary>
        /// Message template from the service, with {membername}-style placeholders filled in by the
        /// WhatsApp action.
        /// </summary>
        private string mMsg = "";
        /// <summary>
        /// Alternation flag for Cell_Appearing; starting false, the first coloured cell gets the
        /// even-row colour.
        /// </summary>
        bool isRowEven;

        public ListSingleNames()
        {
            InitializeComponent();
            BindingContext = this;

            this.Appearing += _Appring;

            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem tbiSearch = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                tbiSearch.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(tbiSearch);
            }

            if (Device.RuntimePlatform == "Android")
            {
                SearchinListView.HeightRequest = 40;
            }
            // LoadData is async void, so the constructor returns before the data arrives.
            LoadData();
        }

        void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.MissingFamilyDetailsTitle;
        }

        void ListDetail_ItemSelected(System.Object sender, Xamarin.Forms.SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelSingleNames item = ((ModelSingleNames)e.SelectedItem);
                // With no alternate number the main number is dialled at once; otherwise both
                // numbers are shown in the contact popup to choose from.
                if (item.alternateno == "")
                {
                    Launcher.OpenAsync(new Uri("tel:" + item._mobileno));
                }
                else
                {
                    lblMobileNo.Text = item._mobileno;
                    lblalternateno.Text = item._alternateno;
                    // Old recognizers are removed so that repeated selections don't stack several
                    // dial handlers on the same label.
                    lblMobileNo.GestureRecognizers.Clear();
                    lblalternateno.GestureRecognizers.Clear();
                    var tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, et) =>
                    {
                        // The label text is read when tapped, so it always dials the number
                        // currently shown.
                        Launcher.OpenAsync(new Uri("tel:" + lblMobileNo.Text));
                    };
                    lblMobileNo.GestureRecognizers.Add(tapGestureRecognizer);

                    tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new Uri("tel:" + lblalternateno.Text));
                    };
                    lblalternateno.GestureRecognizers.Add(tapGestureRecognizer);

                    View_ContactNos.IsVisible = true;
                }
            }
            // Clearing the selection lets the same row be picked again; the resulting null
            // selection event is skipped by the check above.
            ListDetail.SelectedItem = null;
        }

        void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData returns at its first await, so IsBusy is reset before the request finishes;
            // the overlay is what stays visible during the fetch.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        protected async void LoadData()
        {
            // The overlay is hidden at the end in both the success and the error path, because the
            // catch does not rethrow.
            overlay.IsVisible = true;
            try
            {
                mListViewData.Clear();
                var httpClient = new HttpClient();
                // POST with no body; community and login ids travel in the query string.
                var responselist = await httpClient.PostAsync(InitData.URL + "Misc/GetSingleName_v2?communityid=" + InitData.CommunityID + "&personid=" + InitData.LoginID, null);
                var content = await responselist.Content.ReadAsStringAsync();
                // If the array is empty this yields null, the next line throws, and the catch
                // shows the error.
                ModelDatas ModelRootObj = JsonConvert.DeserializeObject<List<ModelDatas>>(content).FirstOrDefault();

                mMsg = ModelRootObj.msg;
                ListViewData = new ObservableCollection<ModelSingleNames>(ModelRootObj.singlename);
                if (ListViewData.Count > 0)
                {
                    foreach (var details in ListViewData)
                    {
                        // Groups are found by a linear scan and keep the order in which each name
                        // first appears: records X, Y, X give group X with two items, then group
                        // Y.
                        if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                        {
                            mListViewData.Add(new SingleNamesGroup(details.communityfullname));
                        }
                        mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                    ListDetail.ItemsSource = null;

                // Counts records, not groups.
                RecordCount.Text = String.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        void SearchinListView_TextChanged(System.Object sender, Xamarin.Forms.TextChangedEventArgs e)
        {
            int Count = 0;
            // Typing before the first successful load is ignored.
            if (ListViewData == null) { return; }
            // Empty search text restores every cached record, grouped as after a load.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (var details in ListViewData)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new SingleNamesGroup(details.communityfullname));
                    }
                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                Count = ListViewData.Count();
            }
            else
            {
                // Member name matches case-insensitively anywhere, both numbers match as prefixes,
                // and native name and city must match exactly, case included; "ab" finds member
                // "Abc".
                var result = from s in ListViewData
                             where (s.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) ||
                             s.mobileno.StartsWith(e.NewTextValue) ||
                             s.alternateno.StartsWith(e.NewTextValue) ||
                             s.nativename.Equals(e.NewTextValue) ||
                             s.cityname.Equals(e.NewTextValue))
                             select s;
                mListViewData.Clear();
                foreach (var details in result)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new SingleNamesGroup(details.communityfullname));
                    }
                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                // result is a deferred query, so Count runs the filter again over the same cache.
                Count = result.Count();
            }
            RecordCount.Text = String.Format("{0} {1}", AppResources.Resources.NoOfRecords, Count);
        }

        /// <summary>
        /// Colours cells alternately in the order they appear on screen, and only cells still on
        /// the default background, so a recycled coloured cell keeps its colour.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven
                      ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }
        private void btnViewContact_Close_Clicked(Object sender, EventArgs e)
        {
            // Closes the contact popup opened by ListDetail_ItemSelected.
            View_ContactNos.IsVisible = false;
        }

        private void SWP_FamilyView_Invoked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the row's record.
            var item = (sender as SwipeItem).BindingContext as ModelSingleNames;
            // The title is cleared before navigating; _Appring sets it again when this page
            // reappears.
            Title = "";
            Navigation.PushAsync(new ViewFamilyDetails(item.communityid, item.familyid, item.membername));
        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem).BindingContext as ModelSingleNames;
            var msg = mMsg;
            // Fills each placeholder in the template; placeholders missing from the template are
            // simply left out.
            msg = msg.Replace("{membername}", item.membername);
            msg = msg.Replace("{appname}", InitData.sharelinktitle);
            msg = msg.Replace("{storeurl}", InitData.storeurl);
            msg = msg.Replace("{sendername}", InitData.UserName);
            msg = msg.Replace("{sendermobile}", "+" + InitData.CountryCode + InitData.MobileNo);
            try
            {
                // Opens WhatsApp with the member's main number and the filled message; exceptions
                // thrown here are reported as WhatsApp not being installed.
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + item._mobileno + "&text=" + msg));
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
            }
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help page is chosen by the app language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/missingdetails?language=" + InitData.AppLanguage));
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var item = (sender as SwipeItem).BindingContext as ModelSingleNames;
            // Opens the editing screen with the same three values the family view uses.
            Navigation.PushAsync(new FamilyDetails(item.communityid, item.familyid, item.membername));
        }

    }
}
