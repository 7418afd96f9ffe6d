/*
 * Page that lists communities and lets the user phone one. Each time the page appears it fetches
 * the community list from the server and binds it to ListCallUs. Rows get alternating background
 * colours as they appear. Tapping a row opens the dialer with that community's customer care
 * number. A tap on CallUS shows the View_CallUS panel, and its close button hides it again. Any
 * exception during the fetch is caught and ignored, leaving the list as it was.
 */
using Community.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BlockedUser : ContentPage
    {
        ObservableCollection<ClassSamajMst> PickerCommunity;
        bool isRowEven = false;
        public BlockedUser()
        {
            InitializeComponent();
            // Subscribing to Appearing rather than loading once in the constructor means the list
            // is fetched again every time the page is shown.
            this.Appearing += Appring;
            CallUS.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => { View_CallUS.IsVisible = true; }) });
        }
        void Appring(object sender, EventArgs e)
        {
            LoadPicker();
        }
        async void LoadPicker()
        {
            try
            {
                HttpClient client = new HttpClient();
                var response = await client.GetAsync(InitData.URL + "community?appsid=" + InitData.AppsIdentityName + "&personid=0&All=False&ISSignup=True");
                var results = JsonConvert.DeserializeObject<List<ClassSamajMst>>(await response.Content.ReadAsStringAsync());
                PickerCommunity = new ObservableCollection<ClassSamajMst>(results);
                // An empty result leaves any earlier ItemsSource in place.
                if (PickerCommunity.Count > 0)
                {
                    ListCallUs.ItemsSource = PickerCommunity;
                }
            }
            catch (Exception)
            {
            }
        }
        void Cell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            if (viewCell.View != null)
            {
                // Only uncoloured rows are painted, so the toggle flips only when a colour is
                // actually assigned.
                if (viewCell.View.BackgroundColor == Color.Default)
                {
                    // isRowEven starts false, so the first painted row gets ListviewEvenRow, the
                    // second ListviewOddRow, and so on alternately.
                    viewCell.View.BackgroundColor = isRowEven
                        ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
                        : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString()); ;

                    isRowEven = !isRowEven;
                }
            }
        }

        private void ListCallUs_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            {
                if (e.SelectedItem != null)
                {
                    var selected = (ClassSamajMst)e.SelectedItem;
                    // Prefixing custcareno with tel: makes the platform launcher open the phone
                    // dialer with that number.
                    Xamarin.Essentials.Launcher.OpenAsync(new Uri("tel:" + selected.custcareno));
                }
                // Clearing the selection lets the same row be tapped again. The ItemSelected event
                // this raises carries null, which the check above ignores.
                ListCallUs.SelectedItem = null;
            }
        }

        private void ListCallUs_Refreshing(object sender, EventArgs e)
        {

        }

        private void btnView_CallUS_Close_Clicked(object sender, EventArgs e)
        {
            // Hides the panel that the CallUS tap made visible.
            View_CallUS.IsVisible = false;
        }
        }
}
