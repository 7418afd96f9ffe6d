using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Community.Models;
using Community.AppResources;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class NativeMaster : ContentPage
    {
        /// <summary>
        /// Holds the full list from the last load; the search box filters this copy, not whatever
        /// is currently shown.
        /// </summary>
        ObservableCollection<ModelNativeMst> ListViewData;
		bool isRowEven;
		public NativeMaster()
        {
            InitializeComponent();
			BindingContext = this;
            if (Device.RuntimePlatform == Device.Android)
            {
                SearchinListView.HeightRequest = 40;
            }
            
            // Appearing fires each time the page is shown, so data reloads and the title cleared
            // in ListDetail_ItemSelected comes back when returning.
            Appearing += _Appring;
        }
		private void _Appring(object sender,EventArgs e)
        {
			Title = AppResources.Resources.Native;
			LoadData();
        }
		private void ListDetail_Refreshing(object sender, EventArgs e)
		{			
			IsBusy = true;
			// LoadData is async void and is not awaited, so IsBusy goes false before the request
			// finishes.
			LoadData();
			IsBusy = false;
		}
		private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
		{
            if (string.IsNullOrEmpty(e.NewTextValue) == true)
            {
                ListDetail.ItemsSource = ListViewData;
                return;
            }
            // Only the typed text is upper-cased and Contains is case-sensitive, so a row matches
            // only if its cityname holds that text in upper case.
            ListDetail.ItemsSource = ListViewData.Where(x => x.cityname.Contains(e.NewTextValue.ToUpper()));
		}
		void Cell_Appearing(object sender, EventArgs e)
		{
			var cell = (ViewCell)sender;
			if (cell.View != null)
			{
				// Only uncoloured cells are painted, so a cell that already has a colour keeps it
				// and does not flip isRowEven.
				if (cell.View.BackgroundColor == Color.Default)
				{
					if (isRowEven)
					{
						cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
					}
					else
					{
						cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
					}
					isRowEven = !isRowEven;
				}
			}
		}
		private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				Title = "";
				var obj = ((ModelNativeMst)e.SelectedItem);
				Navigation.PushAsync (new FamilyMst((int)obj.cityid,obj.cityname));
			}
			// Clearing the selection lets a tap on the same row raise this event again.
			ListDetail.SelectedItem = null;
		}
		protected async void LoadData()
		{
			// Resets the stripe order so a fresh list starts on the odd-row colour.
			isRowEven = false;
			overlay.IsVisible = true;
			try
			{
				HttpClient client = new HttpClient();
				// POSTs with no body, and the community id goes in the query string.
				var response = await client.PostAsync(InitData.URL + "city/native?communityid=" + InitData.CommunityID.ToString(), null);
				string coreDataString = await response.Content.ReadAsStringAsync();
				List<ModelNativeMst> cd = JsonConvert.DeserializeObject<List<ModelNativeMst>>(coreDataString);
				ListViewData = new ObservableCollection<ModelNativeMst>(cd);
                if(ListViewData.Count > 0)
                   ListDetail.ItemsSource = ListViewData;
                else
                    ListDetail.ItemsSource = null;
                RowCounts.Text = string.Format("{0} રેકોર્ડ",ListViewData.Count());			
            }
			catch (Exception ex)
			{
				// Keeps ListViewData non-null after a failure so the search filter can still run.
				if (ListViewData == null)
					ListViewData = new ObservableCollection<ModelNativeMst>();
				await DisplayAlert("Error", ex.Message, "OK");
			}
			// Reached after both success and a caught error, so the overlay always closes.
			overlay.IsVisible = false;
		}
	}
}
