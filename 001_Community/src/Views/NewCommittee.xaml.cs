/*
 * Shows a page that posts the logged-in person, community and language to the
 * Committee/GetNewCommittee endpoint, reads back a JSON list of member records and shows them in a
 * list grouped by native name. The constructor stores the title and starts the load, and Appearing
 * restores the title, which is blanked before each push to PersonDetails. Tapping a row either
 * opens person details or dials the member, and swipe items open WhatsApp or the details page.
 * Rows get alternating colours either from each record's number or from a flag shared by all
 * cells.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using Xamarin.Forms;
using Xamarin.Essentials;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Community.AppResources;
using System.Net.Http;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NewCommittee : ContentPage
    {
        /// <summary>
        /// Grouped collection bound to the list; the same instance is reused and cleared at the
        /// start of every load.
        /// </summary>
        private ObservableCollection<NewCommitteeGroup> mListViewData = new ObservableCollection<NewCommitteeGroup>();
        public NewCommittee(string PageTitle)
        {
            InitializeComponent();
            mTitle = PageTitle;
            // LoadData is async void, so the constructor returns at its first await while the
            // request is still running.
            LoadData();
            this.Appearing += _Appring;
            // The help toolbar item is added only when a help URL is configured.
            if(InitData.HelpURL != "")
            {
                ToolbarItem tbItem1 = new ToolbarItem();
                tbItem1.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                tbItem1.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(tbItem1);
            }
        }
        void _Appring(object sender, EventArgs e)
        {
            this.Title = mTitle;
        }
        private class ModelNewCommittee
        {
            public int recordno { get; set; }
            public int personid { get; set; }
            public int communityid { get; set; }
            public int familyid { get; set; }
            public string membername { get; set; }
            public string countrycode { get; set; }
            public string mobileno { get; set; }
            /// <summary>
            /// Dialable number built from the country code and local number, e.g. countrycode "1"
            /// and mobileno "5550100" give "+15550100"; only an empty mobileno yields "".
            /// </summary>
            public string fullmobileno
            {
                get
                {
                    if (mobileno != "")
                    {
                        return "+" + countrycode + mobileno;
                    }
                    else
                    {
                        return "";
                    }
                }
            }
            public string nativearea { get; set; }
            public string nativename { get; set; }
            public string cityname { get; set; }
            public string membertypename { get; set; }
            public int membertypeid { get; set; }
            public int gender { get; set; }
            public bool iswamsg { get; set; }
          
            public int activation_count { get; set; }

            /// <summary>
            /// True only when activation_count is positive; zero or negative counts hide the
            /// counter.
            /// </summary>
            public bool showcounter
            {
                get
                {
                    if (activation_count > 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            public string tiny_photoimage { get; set; }
            /// <summary>
            /// Decodes the base64 thumbnail into an image stream when one is present; otherwise
            /// gender 0 picks the male icon and any other value the female icon.
            /// </summary>
            public ImageSource pImg
            {
                get
                {
                    if (tiny_photoimage != null)
                    {
                        return ImageSource.FromStream(() => new System.IO.MemoryStream(Convert.FromBase64String(tiny_photoimage)));
                    }
                    else
                    {
                        if (gender == 0)
                        {
                            return "icon_male.png";
                        }
                        else
                        {
                            return "icon_female.png";
                        }
                    }
                }
            }
            /// <summary>
            /// Colour by record number parity: even numbers use the ListviewEvenRow resource and
            /// odd ones ListviewOddRow, both read as hex strings.
            /// </summary>
            public Color BackClr
            {
                get
                {
                    if (recordno % 2 == 0)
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
        /// <summary>
        /// One list group whose NativeName is the group header key; its items are the members
        /// sharing that native name.
        /// </summary>
        private class NewCommitteeGroup : ObservableCollection<ModelNewCommittee>
        {
            public string NativeName { get; private set; }
            public NewCommitteeGroup(string nativename)
            {
                NativeName = nativename;
            }
            public NewCommitteeGroup(string nativename, IEnumerable<ModelNewCommittee> source)
                : base(source)
            {
                NativeName = nativename;
            }
        }
        ObservableCollection<ModelNewCommittee> ListViewData;
        /// <summary>
        /// Shared by all cells, so a colour depends on the order cells appear, not on their
        /// position in the list.
        /// </summary>
        bool isRowEven;
        string mTitle;
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            // LoadData returns at its first await, so IsBusy is false again before the data
            // arrives.
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        void Cell_Appearing(System.Object sender, System.EventArgs e)
        {
            var cell = (ViewCell)sender;

            //If View is not null and backgroundColor is default then...
            if (cell.View != null && cell.View.BackgroundColor == Color.Default)
            {
                cell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());

                isRowEven = !isRowEven;
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with a null item, which this
            // check ignores.
            if (e.SelectedItem != null)
            {
                ModelNewCommittee m = (ModelNewCommittee)e.SelectedItem;
                // Gender 1 opens the person details page; any other value dials the member's full
                // number through a tel: URI.
                if(m.gender == 1)
                {
                    this.Title = "";
                    Navigation.PushAsync(new PersonDetails(m.personid, "COMMI", true,0));
                }
                else
                {
                    Launcher.OpenAsync(new System.Uri("tel:" + m.fullmobileno));
                }
            }
            // Resetting the selection lets the same row be tapped again.
            ListDetail.SelectedItem = null;
        }
        protected async void LoadData()
        {
            overlay.IsVisible = true;
            try
            {
                // Old groups are cleared before the request, so a failed load leaves the groups
                // empty.
                mListViewData.Clear();
                var values = new List<KeyValuePair<string, string>>
           {
               new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
               new KeyValuePair<string, string>("communityid", InitData.mCommunityID.ToString()),
               new KeyValuePair<string, string>("lang", InitData.AppLanguage)
           };
                var content = new FormUrlEncodedContent(values);
                var httpClient = new HttpClient();
                // Form-encoded POST of person id, community id and language to the configured base
                // URL.
                var r = await httpClient.PostAsync(InitData.URL + "Committee/GetNewCommittee", content);
                var responseString = await r.Content.ReadAsStringAsync();
                List<ModelNewCommittee> myList = JsonConvert.DeserializeObject<List<ModelNewCommittee>>(responseString);
                ListViewData = new ObservableCollection<ModelNewCommittee>(myList);
                if (ListViewData.Count > 0)
                {
                    foreach (ModelNewCommittee details in ListViewData)
                    {
                        // Groups are created in order of each native name's first appearance, so
                        // names A, B, A give group A with two members and group B with one; Single
                        // works because at most one group per name exists.
                        if (!mListViewData.Any(x => x.NativeName == details.nativename))
                        {
                            mListViewData.Add(new NewCommitteeGroup(details.nativename));
                        }
                        mListViewData.Single(x => x.NativeName == details.nativename).Add(details);
                    }
                    ListDetail.ItemsSource = mListViewData;
                }
                else
                {
                    // An empty result unbinds the list rather than showing empty groups.
                    ListDetail.ItemsSource = null;
                }
                // The count shown is the number of member records, not the number of groups.
                RowCounts.Text = ListViewData.Count() + " " + Community.AppResources.Resources.NoOfRecords;
            }
            catch (System.Exception)
            {
            }

            overlay.IsVisible = false;
        }
        private void MnuHelp_Clicked(object sender, EventArgs e)
        {
            // Help page address built from the help base URL with the app language as a query
            // value.
            this.Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "committee?language=" + InitData.AppLanguage));
        }
        private void SWP_WA_Invoked(object sender, EventArgs e)
        {
            var menuItem = sender as SwipeItem;
            ModelNewCommittee d = menuItem.BindingContext as ModelNewCommittee;
            if (d != null)
            {
                try
                {
                    // WhatsApp link uses country code and number without "+" and an empty message
                    // text.
                    Launcher.OpenAsync(new Uri("whatsapp://send?phone=" + d.countrycode + d.mobileno + "&text="));
                }
                catch (Exception ex)
                {
                    // The alert shows the exception message after the fixed title and text.
                    DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
                }
            }
        }
        private void SWP_family_Invoked(object sender, EventArgs e)
        {
            var menuItem = sender as SwipeItem;
            ModelNewCommittee m = menuItem.BindingContext as ModelNewCommittee;
            this.Title = "";
            // Unlike a row tap, this swipe opens the details page whatever the member's gender.
            Navigation.PushAsync(new PersonDetails(m.personid,"COMMI",true,0));
        }
    }
}
