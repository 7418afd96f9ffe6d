/*
 * Shows the current community's cities with their family counts, loaded once when the page first
 * appears and again on pull-to-refresh. LoadCityData posts a query to the server, turns the JSON
 * reply into ListCityData, binds it and shows the record count. Search text filters that stored
 * collection by city name, and choosing a city opens a BookCityWise page for it. Cell_Appearing
 * alternates row colours with the isRowEven flag, which each load resets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Collections.ObjectModel;
using Community.Models;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FamilyBookResidentWise : ContentPage
    {
        ObservableCollection<ModelNativeMst> ListCityData;
        /// <summary>
        /// Stops later Appearing events from reloading; only the first one fetches data.
        /// </summary>
        bool isLoad = true;
        bool isRowEven = false;


        public FamilyBookResidentWise()
        {
            InitializeComponent();
            Appearing += _Appring;

            InitData.AddsOnThisPage = true;

        }

        private void _Appring(object sender, EventArgs e)
        {
            // Set on every appearance because ItemSelected blanks the title before navigating
            // away.
            Title = AppResources.Resources.TabBook02;

            if (isLoad == true)
            {
                LoadCityData();
                isLoad = false;
            }
        }



        private void ListCity_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;

            LoadCityData();

            IsBusy = false;
        }

        private void SearchinCityView_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e.NewTextValue))
            {
                ListCity.ItemsSource = ListCityData;
                
            }
            else
            {
                // Filters the full stored collection, not the current ItemsSource, so deleting
                // characters widens the results again; upper-casing both sides makes "ab" match a
                // name starting "Ab".
                ListCity.ItemsSource = ListCityData.Where(x => x.cityname.ToUpper().Contains(e.NewTextValue.ToUpper()));
            }
        }

        private void ListCity_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem != null)
            {
                this.Title = "";
                Object SelectValue = e.SelectedItem;
                ModelNativeMst MstValue = ((ModelNativeMst)e.SelectedItem);

                Navigation.PushAsync(new BookCityWise((int)MstValue.cityid, MstValue.cityname));
            }

            // Clearing the selection lets the same city be tapped again; the null event this
            // raises is skipped by the check above.
            ListCity.SelectedItem=null;
        }

        protected async void LoadCityData()
        {
            isRowEven = false;
            overlay.IsVisible = true;
            try
            {
                HttpClient client = new HttpClient();

                var res = await client.PostAsync(InitData.URL + "sql?query=exec GET_FamilyCountCityWise " + InitData.mCommunityID, null);
                List<ModelNativeMst> Lists = JsonConvert.DeserializeObject<List<ModelNativeMst>>(await res.Content.ReadAsStringAsync());

                ListCityData = new ObservableCollection<ModelNativeMst>(Lists);

                // An empty result unbinds the list instead of binding an empty collection.
                if (ListCityData.Count() > 0)
                {
                    ListCity.ItemsSource = ListCityData;
                }
                else
                {
                    ListCity.ItemsSource = null;
                }
                RowCountsCity.Text = string.Format("{0} {1}", ListCityData.Count(), AppResources.Resources.NoOfRecords);

            }
            catch (Exception)
            {
            }
            // Placed after the try/catch, so the overlay is hidden even when the request or
            // parsing throws.
            overlay.IsVisible = false;

        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;

            // Only views still at the default colour are painted and counted, so a view that
            // already has a colour keeps it and does not flip the flag.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                // The flag starts false, so the first, third and fifth cells get ListviewEvenRow.
                viewCell.View.BackgroundColor
                    = isRowEven
                    ? Color.FromHex(((Color)Application.Current.Resources["ListviewOddRow"]).ToString())
                    : Color.FromHex(((Color)Application.Current.Resources["ListviewEvenRow"]).ToString());
                
                isRowEven = !isRowEven;
            }
        }
    }
}
