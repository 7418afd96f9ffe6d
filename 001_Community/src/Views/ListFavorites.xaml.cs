/*
 * Shows the logged-in user's favorite people in a searchable list. LoadData posts the login id and
 * app language to the server, turns the JSON reply into ClsPrivar rows and binds them to the list,
 * with a record count below. Those rows feed the search box's filter. Tapping a row opens
 * PersonDetails. The page title is cleared before that push and restored from mTitle each time the
 * page appears again.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using Community.AppResources;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListFavorites : ContentPage
    {
        ObservableCollection<ClsPrivar> ListViewData;
        /// <summary>
        /// Flips after each newly coloured cell, so row shading alternates in the order cells
        /// appear, not by data index.
        /// </summary>
        bool isRowEven = false;
        String mTitle = "";
        int mPersonID;

        public ListFavorites(string PageTitle)
        {
            InitializeComponent();
            mTitle = PageTitle;
            if (Device.RuntimePlatform == Device.Android)
            {
                SearchinListView.HeightRequest = 40;
            }
            // The help button is added only when a help address is configured.
            if (InitData.HelpURL != "")
            {
                ToolbarItem tbi = new ToolbarItem();
                tbi.IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png");
                tbi.Clicked += MnuHelp_Clicked;
                this.ToolbarItems.Add(tbi);
            }
            LoadData();
            this.Appearing += _Appring;
        }

        /// <summary>
        /// Puts back the title that ListDetail_ItemSelected clears before navigating away.
        /// </summary>
        private void _Appring(object sender, EventArgs e)
        {
            Title = mTitle;
        }

        protected void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }
        void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Empty search text restores the full collection, and a null collection means nothing
            // has loaded yet to filter.
            if (string.IsNullOrEmpty(e.NewTextValue) || ListViewData == null)
            {
                ListDetail.ItemsSource = ListViewData;
            }
            else
            {
                // Upper-casing both sides makes the match case-insensitive, so "an" finds "Anil";
                // the query is lazy and runs when the list enumerates it.
                var filetreddata = ListViewData.Where(x => x.membername.ToUpper().Contains((e.NewTextValue).ToUpper()));
                ListDetail.ItemsSource = filetreddata;
            }
        }
        void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell vc = (ViewCell)sender;

            if (vc.View != null)
            {
                // Only cells still on the default colour are shaded, so a reused cell keeps its
                // colour and does not flip isRowEven again. The first such cell gets the odd-row
                // colour because isRowEven starts false.
                if (vc.View.BackgroundColor == Color.Default)
                {
                    if (isRowEven)
                    {
                        vc.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                    }
                    else
                    {
                        vc.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
                    }
                    isRowEven = !isRowEven;
                }
            }
        }
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                ClsPrivar xx = (ClsPrivar)e.SelectedItem;
                mPersonID = (int)xx.personid;
                Title = "";
                Navigation.PushAsync(new PersonDetails(mPersonID, xx.favoritefrom, true, 0));
            }
            // Clearing the selection lets the same row be tapped again; the resulting null event
            // is skipped by the check above.
            ListDetail.SelectedItem = null;
        }

        protected async void LoadData()
        {
            // The overlay covers the list until the request and binding finish, whether they
            // succeed or throw.
            overlay.IsVisible = true;
            try
            {
                var values = new FormUrlEncodedContent(new[]  {
                    new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),new KeyValuePair<string, string>("lang", InitData.AppLanguage)});
                HttpClient client1 = new HttpClient();
                var result = await client1.PostAsync(InitData.URL + "FamilyDetails/GetMyFavorite", values);
                List<ClsPrivar> returnList = JsonConvert.DeserializeObject<List<ClsPrivar>>(await result.Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ClsPrivar>(returnList);
                // An empty reply unbinds the list rather than binding an empty collection.
                if (ListViewData.Count > 0)
                {
                    ListDetail.ItemsSource = ListViewData;
                }
                else
                {
                    ListDetail.ItemsSource = null;
                }
                RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
            }
            catch (Exception)
            {

            }
            overlay.IsVisible = false;
        }

        void MnuHelp_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "myfavorites?language=gu"));
        }
    }
}
