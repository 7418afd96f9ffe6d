/*
 * Loads member records for the current community and login from a web service, groups them by
 * community full name, and shows the groups in a grouped list. LoadData runs from the constructor
 * and on pull-to-refresh. It stores the flat result in ListViewData and the message template in
 * mMsg; the search handler and the WhatsApp swipe action read these later. Searching rebuilds the
 * shared mListViewData groups from ListViewData without calling the server again. Selecting a row
 * either dials its number or opens a panel with two tappable numbers, and swipe actions open
 * family pages or WhatsApp.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSingleNames : ContentPage
    {
        /// <summary>
        /// Shape of each element of the JSON array the service returns; LoadData uses only the
        /// first element, and msg is a template whose braced placeholders are filled in
        /// SWP_WhatsApp_Invoked.
        /// </summary>
        private class ModelDatas
        {
            public string msg { get; set; }
            public List<ModelSingleNames> singlename { get; set; }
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
            /// Also serves as the grouping key: communityname "A" with communityalias "B" gives the
            /// group header "A, B".
            /// </summary>
            public string communityfullname { get { return communityname + ", " + communityalias; } }
            public string membername { get; set; }
            public string nativename { get; set; }
            public string nativearea { get; set; }
            public string _nativename { get { return AppResources.Resources.Native + " : " + nativearea + ", " + nativename; } }
            public string cityname { get; set; }
            public string _cityname { get { return AppResources.Resources.ResidentTitle + " : " + cityname; } }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            /// <summary>
            /// Only an exactly empty string counts as no number; countrycode "91" with mobileno
            /// "9876543210" gives "+919876543210", which is what gets dialled.
            /// </summary>
            public string _mobileno { get { if (mobileno == "") { return ""; } else { return "+" + countrycode + mobileno; } } }
            public string alternateno { get; set; }
            public string _alternateno { get { if (alternateno == "") { return ""; } else { return "+" + countrycode + alternateno; } } }
            public bool _iscontactno { get { if (alternateno == "") { return false; } else { return true; } } }
            public DateTime createdate { get; set; }
            public string createdby { get; set; }
            public DateTime logintime { get; set; }
            public string deviceinfo { get; set; }
            public int counts { get; set; }
            public int point { get; set; }
            /// <summary>
            /// Shading by recordno parity: recordno 4 takes the ListviewEvenRow resource, 5 takes
            /// ListviewOddRow; both resources must hold hex colour strings.
            /// </summary>
            public Color BackGrdClr { get { if (recordno % 2 == 0) { return Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString()); } else { return Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()); } } }

        }

        /// <summary>
        /// One list section: CommunityName is the header and the lookup key, and the items are the
        /// records sharing that community full name.
        /// </summary>
        private class SingleNamesGroup : ObservableCollection<ModelSingleNames>
        {
            public string CommunityName { get; private set; }
            public SingleNamesGroup(string communityfullname) => CommunityName = communityfullname;

            public SingleNamesGroup(string communityfullname, IEnumerable<ModelSingleNames> source) : base(source) => CommunityName = communityfullname;
        };

        /// <summary>
        /// A single instance reused as ItemsSource; LoadData and the search handler clear and
        /// refill it instead of replacing it.
        /// </summary>
        private ObservableCollection<SingleNamesGroup> mListViewData = new ObservableCollection<SingleNamesGroup>();
        string mMsg = "";
        /// <summary>
        /// Full unfiltered result of the last load; stays null until a load succeeds, and the
        /// search handler checks for that.
        /// </summary>
        private ObservableCollection<ModelSingleNames> ListViewData;
        /// <summary>
        /// Flipped each time Cell_Appearing paints a cell, so shading follows the order cells
        /// appear, not recordno.
        /// </summary>
        private bool isRowEven;
        public ListSingleNames()
        {

            InitializeComponent();
            // Lets XAML bindings on this page resolve against the page's own members.
            BindingContext = this;

            // Title is reset on every Appearing because SWP_FamilyView_Invoked blanks it before
            // navigating away.
            Appearing += _Appring;
            // The help button is added only when a help URL exists, since MnuHelp_Clicked builds
            // its address from it.
            if (InitData.HelpURL != "")
            {
                ToolbarItem toolbarMenuitem = new ToolbarItem()
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png", (System.Reflection.Assembly)null),

                };
                toolbarMenuitem.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(toolbarMenuitem);

            }
            if (Device.RuntimePlatform == Device.Android)
            {
                SearchinListView.HeightRequest = 40;
            }
            // LoadData is async void, so the constructor returns before the response arrives; the
            // overlay covers the wait.
            LoadData();
        }
        private void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.MissingFamilyDetailsTitle;
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelSingleNames result = (ModelSingleNames)e.SelectedItem;
                // With no alternate number the primary number is dialled straight away; otherwise
                // both numbers go into the contact panel.
                if (result.alternateno == "")
                {
                    Launcher.OpenAsync(new System.Uri("tel:" + result._mobileno));
                }
                else
                {
                    lblMobileNo.Text = result._mobileno;
                    lblalternateno.Text = result._alternateno;

                    TapGestureRecognizer tapGestureRecognizer = new TapGestureRecognizer();
                    tapGestureRecognizer.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new System.Uri("tel:" + lblMobileNo.Text));
                    };
                    // Clearing first keeps one recognizer per label, otherwise each selection
                    // would add another and one tap would dial several times.
                    lblMobileNo.GestureRecognizers.Clear();
                    lblMobileNo.GestureRecognizers.Add(tapGestureRecognizer);

                    TapGestureRecognizer tapGestureRecognizer2 = new TapGestureRecognizer();
                    tapGestureRecognizer2.Tapped += (s, et) =>
                    {
                        Launcher.OpenAsync(new System.Uri("tel:" + lblalternateno.Text));
                    };
                    lblalternateno.GestureRecognizers.Clear();
                    lblalternateno.GestureRecognizers.Add(tapGestureRecognizer2);

                    View_ContactNos.IsVisible = true;
                }
            }
            // Resetting the selection lets the same row be chosen again; this raises ItemSelected
            // with null, which the check above ignores.
            ListDetail.SelectedItem = null;
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData returns at its first await, so IsBusy goes back to false as soon as the
            // request starts.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        protected async void LoadData()
        {
            // The overlay stays up for the whole load and is hidden after both the success path
            // and the error alert.
            overlay.IsVisible = true;
            try
            {
                // Cleared first so a refresh does not append duplicate groups.
                mListViewData.Clear();
                HttpClient httpClient = new HttpClient();
                // POST with the parameters in the query string and no body.
                HttpResponseMessage httpResponse = await httpClient.PostAsync(InitData.URL + "Misc/GetSingleName_v2?communityid=" + InitData.CommunityID.ToString() + "&personid=" + InitData.LoginID.ToString(), null);
                List<ModelDatas> qry = JsonConvert.DeserializeObject<List<ModelDatas>>(await httpResponse.Content.ReadAsStringAsync());

                // If the array is empty, datas is null and the next line throws; the catch shows
                // that as an alert.
                var datas = qry.FirstOrDefault();
                mMsg = datas.msg;
                ListViewData = new ObservableCollection<ModelSingleNames>(datas.singlename);


                if (ListViewData.Count > 0)
                {

                    // Each record adds a group the first time its community full name appears,
                    // then is added to that group; because a group is added only when absent,
                    // Single finds exactly one. Records named X, Y, X give group X with two
                    // records and group Y with one, in first-seen order.
                    foreach (var details in ListViewData)
                    {
                        if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                        {
                            mListViewData.Add(new SingleNamesGroup(details.communityfullname));
                        }
                        var SingleNamesGroup = mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname);
                        SingleNamesGroup.Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                // Shows the number of records, not the number of groups.
                RecordCount.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            var recordCount = 0;
            // Typing before a load completes does nothing.
            if (ListViewData == null) { return; }
            // Empty text restores the full grouping, built the same way as in LoadData.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (var details in ListViewData)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new SingleNamesGroup(details.communityfullname));
                    }
                    var SingleNamesGroup = mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname);
                    SingleNamesGroup.Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                recordCount = ListViewData.Count();
            }
            else
            {
                // Member name matches case-insensitively anywhere; both phone numbers match by
                // prefix; native name and city must equal the whole text, case-sensitively. "98"
                // matches mobileno "9876543210", but matches a city only if the city is exactly
                // "98".
                var searchItems = ListViewData.Where(x => (x.membername ?? "").ToUpper().Contains(e.NewTextValue.ToUpper()) || (x.mobileno ?? "").StartsWith(e.NewTextValue) || (x.alternateno ?? "").StartsWith(e.NewTextValue) || e.NewTextValue.Equals(x.nativename) || e.NewTextValue.Equals(x.cityname));
                mListViewData.Clear();
                foreach (var details in searchItems)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new SingleNamesGroup(details.communityfullname));
                    }
                    var SingleNamesGroup = mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname);
                    SingleNamesGroup.Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                // searchItems is a lazy query, so Count runs the filter over ListViewData again.
                recordCount = searchItems.Count();
            }
            RecordCount.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, recordCount);
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            if (cell.View != null)
            {
                // Only cells still at the default colour are painted, so a reused cell keeps the
                // colour it got first.
                if (cell.View.BackgroundColor == Color.Default)
                {
                    // When isRowEven is true the odd-row colour is used, then the flag flips for
                    // the next cell.
                    cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }

        private void btnViewContact_Close_Clicked(object sender, EventArgs e)
        {
            View_ContactNos.IsVisible = false;
        }

        private void SWP_FamilyView_Invoked(object sender, EventArgs e)
        {
            SwipeItem swipeItem = sender as SwipeItem;
            ModelSingleNames model = swipeItem.BindingContext as ModelSingleNames;
            // Blanked before pushing; _Appring restores it when this page appears again.
            Title = "";
            Navigation.PushAsync(new ViewFamilyDetails(model.communityid, model.familyid, model.membername));
        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            SwipeItem swipeItem = sender as SwipeItem;
            ModelSingleNames model = swipeItem.BindingContext as ModelSingleNames;
            // Fills the template from the last load with the row's member name and the signed-in
            // user's name and number.
            string msg = mMsg;
            msg = msg.Replace("{membername}", model.membername);
            msg = msg.Replace("{appname}", InitData.sharelinktitle);
            msg = msg.Replace("{storeurl}", InitData.storeurl);
            msg = msg.Replace("{sendername}", InitData.UserName);
            msg = msg.Replace("{sendermobile}", "+" + InitData.CountryCode + InitData.MobileNo);
            try
            {
                // The phone is _mobileno with its leading "+", and the filled message goes into
                // the text parameter; the catch shows an alert if opening the link throws.
                Launcher.OpenAsync(new System.Uri("whatsapp://send?phone=" + model._mobileno + "&text=" + msg));
            }
            catch (Exception e2)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + e2.Message, "ok");
            }

        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // The help address carries the app language as a query parameter.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/missingdetails?language=" + InitData.AppLanguage));
        }

        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            SwipeItem swipeItem = sender as SwipeItem;
            ModelSingleNames model = swipeItem.BindingContext as ModelSingleNames;
            // Edit opens FamilyDetails with the same community, family and member values that the
            // family-view swipe passes to ViewFamilyDetails.
            Navigation.PushAsync(new FamilyDetails(model.communityid, model.familyid, model.membername));
        }
    }
}
