/*
 * Shows the members recorded as absent for one event, fetched from the server and grouped by
 * native name under an alternating-colour list. The constructor reads the event id from InitData
 * and calls LoadData. LoadData posts the event id and login id, deserializes the JSON reply into
 * ListViewData, then rebuilds the grouped mListViewData that the list displays. Searching rebuilds
 * the groups from ListViewData in memory without fetching again. Swipe actions open a phone call
 * or WhatsApp for the chosen member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Xamarin.Essentials;
using System.Net.Http;
using System.Collections.ObjectModel;

namespace Community.Views.Events{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EventAbsent : ContentPage{
		int mID;
		/// <summary>
		/// Flat list of every record from the last load; search always filters from this, never
		/// from the grouped view.
		/// </summary>
		ObservableCollection<ModelEventAbsent> ListViewData = new ObservableCollection<ModelEventAbsent>();
		class ModelEventAbsent{
			public decimal presentid { get; set; }
			public string nativename { get; set; }
			public string cityname { get; set; }
			public decimal personid { get; set; }
			public string membername { get; set; }
			public int eventid { get; set; }
			public int familyid { get; set; }
			public int noofperson { get; set; }
			public int presents { get; set; }
			public int absents { get; set; }
			public string countrycode { get; set; }
			public string mobileno { get; set; }
			public int totalperson { get; set; }
			public DateTime updatedt { get; set; }
			public string updateby_member { get; set; }
			public bool fullview { get; set; }
			/// <summary>
			/// Shown as persons minus presents equals absents, e.g. noofperson 5, presents 3,
			/// absents 2 gives "5-3=2".
			/// </summary>
			public string _noofperson {
				get {
					return noofperson.ToString() + "-" + presents.ToString() + "=" + absents.ToString();
				}
			}
		}
		/// <summary>
		/// One list group: a native name header, its total, and the member records under it.
		/// </summary>
		class EventAbsentGroup : ObservableCollection<ModelEventAbsent>{
			public string Nativename { get; private set; }
			public int TotalPerson { get; set; }
			public EventAbsentGroup(string nativename, int totalperson){
				Nativename = nativename;
				TotalPerson = totalperson;
			}

			public EventAbsentGroup(string nativename, int totalperson, IEnumerable<ModelEventAbsent> source) : base(source){
				Nativename = nativename;
				TotalPerson = totalperson;
			}
		}
		/// <summary>
		/// Grouped data bound to ListDetail, rebuilt on each load and search.
		/// </summary>
		ObservableCollection<EventAbsentGroup> mListViewData = new ObservableCollection<EventAbsentGroup>();
		public EventAbsent (){
			InitializeComponent();
			mID = InitData.mEventID;
			Appearing += _Appring;
			LoadData();
		}
		//====================
		private void _Appring(object sender, EventArgs e) {
			Title = "Absent";
		}
		//========= LOAD DATA ==============//
		private void ListDetail_Refreshing(object sender, EventArgs e){
			// LoadData is async void and returns at its first await, so IsBusy is cleared before
			// the reply arrives; the overlay is what shows progress.
			IsBusy = true;
			LoadData();
			IsBusy = false;
		}
		bool isRowEven;
		private void Cell_Appearing(object sender, EventArgs e){
			var viewCell = (ViewCell)sender;
			if (viewCell.View != null){
				// Only views still at the default colour are painted and counted, so a view that
				// already has a colour keeps it and does not flip the even/odd state.
				if (viewCell.View.BackgroundColor == Color.Default){
					if (isRowEven){
						viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
					} else {
						viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
					}
					isRowEven = !isRowEven;
				}
			}
		}
		//=================================//
		protected async void LoadData(){
			mListViewData.Clear();
			// Restarts the colour alternation so the first painted row after a load uses the
			// odd-row colour.
			isRowEven = false;
			overlay.IsVisible = true;
			try{
				var uri = InitData.URL + "events/GETEventAbsent?eventid=" + mID.ToString() + "&personid=" + InitData.LoginID.ToString();
				var httpClient = new HttpClient();
				var response = await httpClient.PostAsync(uri, null);
				var result = await response.Content.ReadAsStringAsync();
				List<ModelEventAbsent> forecast = JsonConvert.DeserializeObject<List<ModelEventAbsent>>(result);
				ListViewData = new ObservableCollection<ModelEventAbsent>(forecast);
				if (ListViewData.Count > 0) {
					foreach (var eventpresent in ListViewData) {
						// The first record with a given native name creates its group, taking that
						// record's totalperson as the group total; later records join it. For
						// records A(X), B(Y), C(X) this gives X[A,C] then Y[B], in first-seen
						// order. Names match exactly, including case.
						if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename)) {
							mListViewData.Add(new EventAbsentGroup(eventpresent.nativename, eventpresent.totalperson));
						}
						mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
					}
					ListDetail.ItemsSource = mListViewData;
				} else {
					ListDetail.ItemsSource = null;
				}
				// Counts individual records, not groups.
				RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, ListViewData.Count());
			}catch(Exception){
			}
			overlay.IsVisible = false;
		}
		//================ Swipe ====================//
		private void SWP_QRCode_Invoked(object sender, EventArgs e){
			var data = (sender as SwipeItem).BindingContext;
		}
		private void SWP_Call_Invoked(object sender, EventArgs e){
			var data = (sender as SwipeItem).BindingContext as ModelEventAbsent;
			// Builds a tel URI as "+" followed by country code and mobile number joined with no
			// separator.
			Xamarin.Essentials.Launcher.OpenAsync(new System.Uri("tel:+" + data.countrycode + data.mobileno));
		}
		private void SWP_WhatsApp_Invoked(object sender, EventArgs e){
			var data = (sender as SwipeItem).BindingContext as ModelEventAbsent;
			try{
				Xamarin.Essentials.Launcher.OpenAsync(new System.Uri("whatsapp://send?phone=" + data.countrycode + data.mobileno + "&text="));
			} catch (Exception ex){
				DisplayAlert("Not Installed","Whatsapp Not Installed...!\n" + ex.Message,"ok");
			}
		}
		//=======================================//
		private void SearchinListView_SearchButtonPressed(object sender, EventArgs e){
			int rowcounts =0;
			// An empty search box restores every record, grouped the same way as in LoadData.
			if (string.IsNullOrEmpty(SearchinListView.Text)){
				mListViewData.Clear();
				foreach (var eventpresent in ListViewData) {
					if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename)) {
						mListViewData.Add(new EventAbsentGroup(eventpresent.nativename, eventpresent.totalperson));
					}
					mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
				}
				ListDetail.ItemsSource = mListViewData;
				rowcounts = ListViewData.Count();
			}else{
				// Case-insensitive substring match on member name, e.g. "pat" matches "Patel". The
				// query is lazy and runs again for the loop and for Count.
				var _data = ListViewData.Where(x => x.membername.ToUpper().Contains(SearchinListView.Text.ToUpper()));
				mListViewData.Clear();
				foreach (var eventpresent in _data) {
					if (!mListViewData.Any(datas => datas.Nativename == eventpresent.nativename)) {
						mListViewData.Add(new EventAbsentGroup(eventpresent.nativename, eventpresent.totalperson));
					}
					mListViewData.Single(datas => datas.Nativename == eventpresent.nativename).Add(eventpresent);
				}
				ListDetail.ItemsSource = mListViewData;
				rowcounts = _data.Count();
			}
			RowCounts.Text = string.Format("{0} {1}", AppResources.Resources.NoOfRecords, rowcounts);
		}
	}
}
