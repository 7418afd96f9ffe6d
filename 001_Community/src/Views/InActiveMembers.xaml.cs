/*
 * Shows a grouped, searchable list of inactive members fetched from a web endpoint, with ways to
 * call or message each one. LoadData posts the community id and login id, then takes the first
 * element of the returned JSON array. That element's message template goes to mMsg and its member
 * list goes to ListViewData. The members are then regrouped by community full name into
 * mListViewData, which is bound to ListDetail. Search rebuilds the same grouped collection from a
 * filter over ListViewData. Selecting a row either dials at once or opens a panel of two tappable
 * numbers, and swipe actions open family details or WhatsApp.
 */
using System;
using System.Net.Http;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Essentials;
using Newtonsoft.Json;

namespace Community.Views
{
    public partial class InActiveMembers : ContentPage
    {
        //Model
        private class ModelInActive
        {
            /// <summary>
            /// Message template whose {membername}, {appname}, {storeurl}, {sendername} and
            /// {sendermobile} placeholders are filled in by SWP_WhatsApp_Invoked.
            /// </summary>
            public string msg { get; set; }
            /// <summary>
            /// Passed straight to the ObservableCollection constructor in LoadData, so a missing
            /// list makes that constructor throw and the page's catch shows the error.
            /// </summary>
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
            /// Grouping key and group header, e.g. name "A" and alias "B" give "A, B".
            /// </summary>
            public string communityfullname { get => communityname + ", " + communityalias; }

            public string membername { get; set; }
            public string nativename { get; set; }
            public string nativearea { get; set; }
            public string _nativename { get => AppResources.Resources.Native + " : " + nativearea + ", " + nativename; }

            public string cityname { get; set; }
            public string _cityname { get => AppResources.Resources.ResidentTitle + " : " + cityname; }

            public string countrycode { get; set; }
            public string mobileno { get; set; }
            /// <summary>
            /// Only an exactly empty string suppresses the prefix, e.g. country code "91" with
            /// number "9876543210" gives "+919876543210".
            /// </summary>
            public string _mobileno { get { if (mobileno == "") return ""; else return "+" + countrycode + mobileno; } }
            public string alternateno { get; set; }
            public string _alternateno { get { if (alternateno == "") return ""; else return "+" + countrycode + alternateno; } }

            /// <summary>
            /// Uses the same empty-string test that ListDetail_ItemSelected uses to choose between
            /// dialing directly and showing the number panel.
            /// </summary>
            public bool _iscontactno { get { if (alternateno == "") { return false; } else { return true; } } }
            public DateTime createdate { get; set; }
            public string createdby { get; set; }
            public int counts { get; set; }
            public int point { get; set; }
            public Color BackGrdClr
            {
                get
                {
                    // Picks the colour from the server's recordno parity, e.g. recordno 4 uses
                    // ListviewEvenRow; both keys must exist in the application resources or the
                    // lookup throws.
                    if (this.recordno % 2 == 0)
                    {
                        return Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        return Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                }
            }
        }

        //Grouping Code
        private class InActiveNamesGroup : ObservableCollection<ModelInActiveNames>
        {
            public string CommunityName { get; private set; }
            /// <summary>
            /// Starts an empty group that LoadData and the search handler fill one member at a
            /// time.
            /// </summary>
            public InActiveNamesGroup(string communityfullname)
            {
                this.CommunityName = communityfullname;
            }
            public InActiveNamesGroup(string communityfullname, IEnumerable<ModelInActiveNames> source) : base(source)
            {
                this.CommunityName = communityfullname;
            }
        }
        
        /// <summary>
        /// Flat copy of the last server result; search always filters this, never the grouped view.
        /// </summary>
        ObservableCollection<ModelInActiveNames> ListViewData = new ObservableCollection<ModelInActiveNames>();
        /// <summary>
        /// Single instance bound to ListDetail, cleared and refilled in place by loading and
        /// searching.
        /// </summary>
        ObservableCollection<InActiveNamesGroup> mListViewData = new ObservableCollection<InActiveNamesGroup>();

        /// <summary>
        /// Flipped by Cell_Appearing each time it colours a cell, so row colours follow the order
        /// in which cells appear.
        /// </summary>
        bool isRowEven;
        string mMsg = "";

        //Constructor
        public InActiveMembers()
        {
            InitializeComponent();
            this.BindingContext = this;
            this.Appearing += _Appring;

            // The help button is only added when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem btnHelp = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
                };
                btnHelp.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(btnHelp);
            }

            if (Device.RuntimePlatform == Device.Android)
            {
                SearchinListView.HeightRequest = 40;
            }
            // LoadData is async void and not awaited, so the constructor returns before any data
            // arrives.
            this.LoadData();

        }

        private void _Appring(object sender, EventArgs e)
        {
            // Runs on every appearance, which restores the title that SWP_FamilyView_Invoked
            // blanks before navigating away.
            this.Title = AppResources.Resources.InActiveMembers;
        }
        
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ModelInActiveNames details = (ModelInActiveNames)e.SelectedItem;
                // With no alternate number there is nothing to choose between, so the mobile
                // number is dialed at once.
                if (details.alternateno == "")
                {
                    Launcher.OpenAsync(new Uri("tel:" + details._mobileno));

                }
                else
                {
                    this.lblMobileNo.Text = details._mobileno;
                    this.lblalternateno.Text = details._alternateno;

                    TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                    tapGesture.Tapped += (s, et) => {
                        // Reads the label text when tapped, so it dials whatever number the panel
                        // currently shows.
                        Launcher.OpenAsync(new Uri("tel:" + this.lblMobileNo.Text));
                    };
                    // The label's tap recognizer is replaced each time this branch runs.
                    this.lblMobileNo.GestureRecognizers.Clear();
                    this.lblMobileNo.GestureRecognizers.Add(tapGesture);

                    TapGestureRecognizer tapGesture1 = new TapGestureRecognizer();
                    tapGesture1.Tapped += (s, et) => {
                        Launcher.OpenAsync(new Uri("tel:" + this.lblalternateno.Text));
                    };
                    this.lblalternateno.GestureRecognizers.Clear();
                    this.lblalternateno.GestureRecognizers.Add(tapGesture1);

                    this.View_ContactNos.IsVisible = true;
                }
            }
            // Clearing the selection lets the same row be chosen again; the resulting null
            // selection event is ignored by the check above.
            ListDetail.SelectedItem = null;
        }

        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData returns at its first await, so IsBusy goes back to false before the request
            // finishes.
            IsBusy = true;
            this.LoadData();
            IsBusy = false;
        }

        //Methods
        protected async void LoadData()
        {
            //Start Loader
            this.overlay.IsVisible = true;
            try
            {
                //Display Logic
                mListViewData.Clear();

                var httpClient = new HttpClient();
                // The parameters travel in the query string and the body is null; the response
                // status is not checked, so a non-JSON reply fails at deserialization and lands in
                // the catch.
                var response = await httpClient.PostAsync(InitData.URL + "Misc/GetInActiveMembers?communityid=" + InitData.CommunityID.ToString() + "&personid=" + InitData.LoginID.ToString(), null);
                var jsonResult = await response.Content.ReadAsStringAsync();
                // An empty array yields null here, and reading msg then throws into the catch
                // below.
                ModelInActive _ListViewData = JsonConvert.DeserializeObject<List<ModelInActive>>(jsonResult).FirstOrDefault();

                this.mMsg = _ListViewData.msg;

                ListViewData = new ObservableCollection<ModelInActiveNames>(_ListViewData.inactive);
                if (ListViewData.Count > 0)
                {
                    foreach (ModelInActiveNames details in ListViewData)
                    {
                        // A group is created the first time its key is seen, so groups keep
                        // first-appearance order, e.g. members in X, Y, X give group X with two
                        // and Y with one.
                        if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                        {
                            mListViewData.Add(new InActiveNamesGroup(details.communityfullname));
                        }
                        //Find Group
                        mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    // With no members the list is unbound entirely rather than bound to empty
                    // groups.
                    ListDetail.ItemsSource = null;
                }
                // Reports the flat member count, not the number of groups.
                this.RecordCount.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
            }
            catch (Exception ex)
            {
                await this.DisplayAlert("Error", ex.Message, "Close");
            }

            //Stop Loader
            this.overlay.IsVisible = false;
        }

        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Number of matching members shown in the record count.
            var t = 0;
            // Empty search text rebuilds the full grouping from ListViewData.
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (ModelInActiveNames details in ListViewData)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new InActiveNamesGroup(details.communityfullname));
                    }
                    //Find Group
                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                t = ListViewData.Count();
            }
            else
            {
                // Name matches case-insensitively anywhere, numbers match by prefix (e.g. "98"
                // matches "9876..."), and native place and city must match exactly, case included.
                var filteredData = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) ||
                x.mobileno.StartsWith(e.NewTextValue) ||
                x.alternateno.StartsWith(e.NewTextValue) ||
                x.nativename.Equals(e.NewTextValue) ||
                x.cityname.Equals(e.NewTextValue)
                );
                mListViewData.Clear();
                foreach (ModelInActiveNames details in filteredData)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname))
                    {
                        mListViewData.Add(new InActiveNamesGroup(details.communityfullname));
                    }
                    //Find Group
                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.CommunityName == details.communityfullname).Add(details);
                }
                ListDetail.ItemsSource = mListViewData;
                // filteredData is a deferred query, so this count runs the filter a second time
                // over ListViewData.
                t = filteredData.Count();
            }
            this.RecordCount.Text = $"{AppResources.Resources.NoOfRecords} {t}";
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only uncoloured views are painted, so a reused cell keeps its first colour.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    isRowEven = !isRowEven;
                }
            }
        }
        
        //Close Contact View
        private void btnViewContact_Close_Clicked(object sender, EventArgs e)
        {
            this.View_ContactNos.IsVisible = false;
        }

        private void SWP_FamilyView_Invoked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the row's member model.
            ModelInActiveNames tempMsg = ((sender as SwipeItem).BindingContext as ModelInActiveNames);
            this.Title = "";

            // The decimal ids are cast to int, dropping any fractional part.
            this.Navigation.PushAsync(new ViewFamilyDetails((int)tempMsg.communityid, (int)tempMsg.familyid, tempMsg.membername));

        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            ModelInActiveNames tempMsg = ((sender as SwipeItem).BindingContext as ModelInActiveNames);

            var messageText = mMsg;

            // Each placeholder is replaced by plain string substitution; a template without a
            // given placeholder is left unchanged for it.
            messageText = messageText.Replace("{membername}", tempMsg.membername);
            messageText = messageText.Replace("{appname}", InitData.sharelinktitle);
            messageText = messageText.Replace("{storeurl}", InitData.storeurl);
            messageText = messageText.Replace("{sendername}", InitData.UserName);
            messageText = messageText.Replace("{sendermobile}", "+" + InitData.CountryCode + InitData.MobileNo);

            try
            {
                // OpenAsync is not awaited, so this catch only sees exceptions raised before the
                // task is returned, such as from building the Uri.
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + tempMsg._mobileno + "&text=" + messageText));
            }
            catch (Exception ex)
            {
                DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
            }
        }

        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Opens the help page in the app's web view, passing the current app language.
            this.Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/missingdetails?language=" + InitData.AppLanguage));
        }
    }
}
