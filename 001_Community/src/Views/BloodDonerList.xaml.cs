/*
 * Shows blood donors matching the blood group and city passed in at construction, fetched again
 * from the server each time the page appears. LoadData posts the criteria with the logged-in ID,
 * deserializes the JSON into ClsPrivar items and binds them. The search box filters that cached
 * list by member name, and tapping a row opens PersonDetails for its personid.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

using System.Net.Http;
using Newtonsoft.Json;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BloodDonerList : ContentPage
    {
		/// <summary>
		/// Flips as each cell first appears to stripe the rows; LoadData resets it to false so
		/// striping restarts with every load.
		/// </summary>
		bool isRowEven;
		ObservableCollection<ClsPrivar> ListViewData;
		string mBloodGroup = ""; string mCity;
		public BloodDonerList (string bloodgroup, string cityname)
		{
			InitializeComponent ();
			mBloodGroup = bloodgroup; mCity = cityname;
			Appearing += _Appring;
		}
		private void _Appring(object sender, EventArgs e)
		{
			Title = "Blood Group " + mBloodGroup;
			LoadData();
		}
		void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Until the first load succeeds there is no list to filter.
			if (ListViewData == null) { return; }
			// Empty text restores the full list; otherwise both sides are upper-cased so matching
			// ignores case, e.g. "ra" matches "Ravi".
			if (string.IsNullOrEmpty(e.NewTextValue)) { ListDetail.ItemsSource = ListViewData; }			 
			else 
			{ ListDetail.ItemsSource = ListViewData.Where(x => x.membername.ToUpper().Contains(e.NewTextValue.ToUpper()));}			
		}
		void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				var item = e.SelectedItem;
				ClsPrivar detail = (ClsPrivar)e.SelectedItem;
				Title = "";
				int idofperson = (int)detail.personid;				
				Navigation.PushAsync(new PersonDetails(idofperson, "BLOOD", false, 0));
			}
			// Clearing the selection raises ItemSelected again with null, which the check above
			// ignores, and lets the same row be tapped again.
			ListDetail.SelectedItem = null;
		}
		private void ListDetail_Refreshing(object sender, EventArgs e)
		{
			IsBusy = true;
			LoadData();
			IsBusy = false;
		}
		private void ViewCell_Appearing(object sender, EventArgs e)
		{
			var viewCell = (ViewCell)sender;
			if (viewCell.View != null)
			{
				// Only cells still at the default color are painted, so a cell that appears again
				// keeps its color and does not flip the toggle.
				if (viewCell.View.BackgroundColor == Color.Default)
				{
					viewCell.View.BackgroundColor = isRowEven ? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString()) : Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
					isRowEven = !isRowEven;
				}
			}
		}
		private async void LoadData()
		{
			overlay.IsVisible = true;			
			isRowEven = false;
			// Any failure in the request or parsing is swallowed, leaving the previous list bound,
			// and the overlay is still hidden afterwards.
			try
			{

                HttpClient client = new HttpClient();
                var responseOfProfile = await client.PostAsync(InitData.URL + "misc/GetBloodDonerList?CityName=" + Uri.EscapeDataString(mCity ?? "") + "&BloodGroup=" + Uri.EscapeDataString(mBloodGroup ?? "") + "&personid=" + InitData.LoginID, null);

                string jsonOfDataProfile = await responseOfProfile.Content.ReadAsStringAsync();
                var values = JsonConvert.DeserializeObject<List<ClsPrivar>>(jsonOfDataProfile);
                ListViewData = new ObservableCollection<ClsPrivar>(values);


				if (ListViewData.Count > 0) { ListDetail.ItemsSource = ListViewData;}
				else {ListDetail.ItemsSource = null;}											
				RowCounts.Text = String.Format("{0} રેકોર્ડ", ListViewData.Count());				 
            }
            catch (Exception)
			{
			}
			overlay.IsVisible = false;
		}
	}
}
