using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.BloodDoner
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BloodDonnerGroup : ContentPage
    {
        bool isRowEven;

        /// <summary>
        /// Property name must match the JSON field from the server and the {Binding bloodgroup} in
        /// the XAML; renaming it breaks both.
        /// </summary>
        class ModelBloodGroup
        {
            public string bloodgroup { get; set; }
        }

        ObservableCollection<ModelBloodGroup> ListViewData;

        string mTitle = "";

        public BloodDonnerGroup(string PageTitle)
        {
            InitializeComponent();
            mTitle = PageTitle;
            Appearing += _Appring;
        }

        /// <summary>
        /// Runs on every appearance, including the return from a donor page, so the list reloads
        /// and the title cleared on navigation comes back.
        /// </summary>
        private void _Appring(object sender, EventArgs e)
        {
            Title = mTitle;
            LoadData();
        }
        private void ListDetail_Refreshing(object sender, EventArgs e)
        {
            IsBusy = true;
            LoadData();
            IsBusy = false;
        }

        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Resetting SelectedItem below fires this handler again with null, so that pass must
            // do nothing.
            if (e.SelectedItem != null)
            {
                Title = "";
                ModelBloodGroup objView = (ModelBloodGroup)e.SelectedItem;
                Navigation.PushAsync(new BloodDoner(objView.bloodgroup));
            }
            // Clearing the selection lets the same group be tapped again.
            ListDetail.SelectedItem = null;
        }

        private void ViewCell_Appearing(object sender, EventArgs e)
        {
            var viewCell = (ViewCell)sender;
            // Only cells still at Color.Default get painted, so a cell that reappears keeps its
            // first color and the toggle only advances for new cells.
            if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
            {
                viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
                isRowEven = !isRowEven;
            }
        }

        private async void LoadData()
        {
            overlay.IsVisible = true;
            // Restarts alternation so the first row always takes ListviewEvenRow.
            isRowEven = false;
            try
            {
                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "misc/GetBloodDonerGroup?personid=" + InitData.LoginID, null);
                var result = JsonConvert.DeserializeObject<List<ModelBloodGroup>>(await response.Content.ReadAsStringAsync());
                ListViewData = new ObservableCollection<ModelBloodGroup>(result);
                // An empty result shows no rows, and the count label reads 0.
                if (ListViewData.Count > 0)
                { ListDetail.ItemsSource = ListViewData; }
                else
                { ListDetail.ItemsSource = null; }
                // For example, three groups give "3 રેકોર્ડ".
                RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
            }
            catch (Exception)
            { }
            // Outside the try, so the overlay also hides when the request or parsing fails.
            overlay.IsVisible = false;
        }
    }
}
