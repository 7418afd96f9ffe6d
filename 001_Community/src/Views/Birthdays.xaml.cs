/*
 * Fetches birthday entries for the current community and logged-in person from a web endpoint,
 * groups them by nativename, and shows them in a grouped list that the search box filters.
 * LoadData runs once from the constructor and fills two collections: ListViewData, a flat copy of
 * the server result, and mListViewData, the grouped collection bound to the list. The search
 * handler always rebuilds the groups from ListViewData, so it does nothing until a load has set
 * it. A swipe action fills the server's message template mMsg for the chosen person and opens it
 * in WhatsApp.
 */
using System;
using System.Collections.ObjectModel;
using System.Net.Http;
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.AppResources;
using Xamarin.Essentials;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Birthdays : ContentPage
    {
        /// <summary>
        /// Bound as the list's ItemsSource and rebuilt in place on each load or search, so groups
        /// appear in the order their nativename is first seen.
        /// </summary>
        private ObservableCollection<DataGroup> mListViewData = new ObservableCollection<DataGroup>();
        /// <summary>
        /// Unfiltered result of the last load that every search filters; it stays null until
        /// LoadData reaches the deserialized list.
        /// </summary>
        private ObservableCollection<ModelBirthdays> ListViewData;
        /// <summary>
        /// Flips each time Cell_Appearing colours a cell, so the alternation follows the order in
        /// which cells appear, not the item's position in the list.
        /// </summary>
        private bool isRowEven = false;
        /// <summary>
        /// Message template from the server, with placeholders such as {membername} replaced for
        /// each recipient.
        /// </summary>
        private string mMsg = "";
        public Birthdays()
        {
            InitializeComponent();
            BindingContext = this;

            // The title is set again on every appearance, so it follows the current resource
            // strings.
            Appearing += _Appring;
            // The help button is added only when a help URL is configured.
            if (InitData.HelpURL != "") {
                var SearchToolbaritem = new ToolbarItem
                {
                    IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png"),
                };
                SearchToolbaritem.Clicked += MnuHelp_Clicked;
                ToolbarItems.Add(SearchToolbaritem);
            }

            if (Device.RuntimePlatform == "Android")
            {
                 SearchinListView.HeightRequest = 40;
            }
            // Because LoadData is async void, the constructor returns before the data arrives; the
            // overlay covers the page until the load finishes.
            LoadData();
        }
        private void _Appring(object sender, EventArgs e)
        {
            Title = AppResources.Resources.MenuBirthdays;
        }

        /// <summary>
        /// A group of entries whose NativeName serves as the group header.
        /// </summary>
        private class DataGroup : ObservableCollection<ModelBirthdays>
        {
            public DataGroup(string nativename)
            {
                NativeName = nativename;
            }
            public DataGroup(string nativename, IEnumerable<ModelBirthdays> source) : base(source)
            {
                NativeName = nativename;
            }
            public string NativeName { get; private set; }
        }
        /// <summary>
        /// Sends a POST with no body, passing the ids in the query string, and reads a JSON array
        /// whose first element holds msg and birthdays. Any exception is shown in an alert, and the
        /// overlay is hidden on both paths.
        /// </summary>
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Cleared first, so a repeated load does not keep groups from an earlier result.
                mListViewData.Clear();
                var client = new HttpClient();
                var responsedata = await client.PostAsync(InitData.URL + "Misc/GetBirthdate?communityid=" + InitData.CommunityID + "&personid=" + InitData.LoginID, null);
                var datadetail = await responsedata.Content.ReadAsStringAsync();
                ModelInActive mdata = JsonConvert.DeserializeObject<List<ModelInActive>>(datadetail).FirstOrDefault();

                mMsg = mdata.msg;

                ListViewData = new ObservableCollection<ModelBirthdays>(mdata.birthdays);
                if (ListViewData.Count > 0)
                {
                    // For nativenames A, B, A this yields group A holding the first and third
                    // entries and group B holding the second; the Any check means Single always
                    // finds exactly one group.
                    foreach (var details in ListViewData)
                    {
                        if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.NativeName == details.nativename))
                            mListViewData.Add(new DataGroup(details.nativename));

                        mListViewData.Single(SingleNamesGroup => SingleNamesGroup.NativeName == details.nativename).Add(details);
                    }
                    ListDetail.ItemsSource = this.mListViewData;
                }
                else
                {
                    // An empty result leaves the list with no source.
                    ListDetail.ItemsSource = null;
                }

                RecordCount.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error", ex.Message, "Close");
            }
            overlay.IsVisible = false;

        }
        /// <summary>
        /// Shape of each element of the response array.
        /// </summary>
        private class ModelInActive
        {
            public string msg { get; set; }
            public List<ModelBirthdays> birthdays { get; set; }
        }
        private class ModelBirthdays
        {

            public int recordno { get; set; }
            public int communityid { get; set; }
            public int familyid { get; set; }
            public int personid { get; set; }
            public string membername { get; set; }
            public int age { get; set; }
            public string nativename { get; set; }
            public string cityname { get; set; }
            public string _cityname => AppResources.Resources.ResidentTitle + " : " + cityname;
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            /// <summary>
            /// An empty number gives an empty string; countrycode 91 with mobileno 98765 gives
            /// +9198765.
            /// </summary>
            public string _mobileno
            {
                get { if (mobileno == "") { return ""; } else { return "+" + countrycode + mobileno; } }
            }
            public DateTime createdate { get; set; }
            /// <summary>
            /// Row colour chosen by recordno parity from the ListviewEvenRow or ListviewOddRow hex
            /// resources.
            /// </summary>
            public Color BackGrdClr
            {
                get
                {
                    if (recordno % 2 == 0)
                    {
                        return Xamarin.Forms.Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString()); //even
                    }
                    else
                    {
                        return Xamarin.Forms.Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString()); // odd
                    }
                }
            }

        }

        /// <summary>
        /// Empty text restores every group and the full count. Other text keeps an entry when
        /// membername contains it regardless of case, mobileno starts with it, or nativename or
        /// cityname equals it exactly; for example, "ra" matches "Ravi" but matches a city only if
        /// the city is named exactly "ra".
        /// </summary>
        private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            int iCnt = 0;
            if (ListViewData == null)
                return;
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                mListViewData.Clear();
                foreach (var details in ListViewData)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.NativeName == details.nativename))
                        mListViewData.Add(new DataGroup(details.nativename));

                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.NativeName == details.nativename).Add(details);
                }

                ListDetail.ItemsSource = this.mListViewData;
                iCnt = ListViewData.Count();
            }
            else
            {
                // Where is evaluated lazily, so the filter runs once for the grouping loop and
                // again for Count below.
                var items = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()) || x.mobileno.StartsWith(e.NewTextValue) ||
                 x.nativename.Equals(e.NewTextValue) || x.cityname.Equals(e.NewTextValue));
                mListViewData.Clear();

                foreach (var details in items)
                {
                    if (!mListViewData.Any(SingleNamesGroup => SingleNamesGroup.NativeName == details.nativename))
                        mListViewData.Add(new DataGroup(details.nativename));

                    mListViewData.Single(SingleNamesGroup => SingleNamesGroup.NativeName == details.nativename).Add(details);
                }
                ListDetail.ItemsSource = this.mListViewData;
                iCnt = items.Count();
            }
            RecordCount.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, iCnt);
        }
        /// <summary>
        /// Only cells whose view still has the default background are coloured, so a colour already
        /// set on the view is kept.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            var cell = (ViewCell)sender;

            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {

                cell.View.BackgroundColor = isRowEven ? Xamarin.Forms.Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewOddRow"].ToString()) : Xamarin.Forms.Color.FromHex(Xamarin.Forms.Application.Current.Resources["ListviewEvenRow"].ToString()); // odd : even
                isRowEven = !isRowEven;
            }
        }

        private void SWP_WhatsApp_Invoked(object sender, EventArgs e)
        {
            var item = ((SwipeItem)sender).BindingContext as ModelBirthdays;
            string msg = mMsg;
            // Each placeholder is replaced in turn; %2B is the URL-encoded "+" placed before the
            // sender's number.
            msg = msg.Replace("{membername}", item.membername);
            msg = msg.Replace("{appname}", InitData.sharelinktitle);
            msg = msg.Replace("{storeurl}", InitData.storeurl);
            msg = msg.Replace("{sendername}", InitData.UserName);
            msg = msg.Replace("{sendermobile}", "%2B" + InitData.CountryCode + InitData.MobileNo);

            try
            {
                // The recipient number comes from _mobileno, and the filled message is passed as
                // the text parameter.
                Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + item._mobileno + "&text=" + msg));
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", "Whatsapp Not Installed...!" + ex.Message, AppResources.Resources.Ok);
            }

        }

        private void MnuHelp_Clicked(object sender, System.EventArgs e)
        {
            // Opens help in an in-app web view, built from the help base URL, a fixed path and the
            // app language.
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "admin/missingdetails?language=" + InitData.AppLanguage));
        }
    }

}
