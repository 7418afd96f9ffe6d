/*
 * Shows geo-location records for a picked date, grouped by community, and offers swipe actions for
 * each record. LoadData posts the login ID and the picked date, deserializes the JSON list and
 * groups the records by community into mListViewData, which is bound to ListDetail. Swipe handlers
 * set a home location chosen in a popup, clear it, send a logout request or open WhatsApp for the
 * record's person. Clearing is split over two methods: SWP_ClearGeo_Invoked stores the person ID
 * in mPersonID before AddUpdateData reads it. The overlay is shown while a request is running.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;

using Xamarin.CommunityToolkit.Extensions;

using System.Collections.ObjectModel;
using Community.Models;
using Newtonsoft.Json;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Community.Views {
	public partial class GeoLocationRecords : ContentPage {

		/// <summary>
		/// Flat list from the last successful load; its count feeds the RowCounts label.
		/// </summary>
		ObservableCollection<ClassRecords> ListViewData;
		/// <summary>
		/// Grouped collection bound to the list; LoadData clears and refills this same instance on
		/// every load.
		/// </summary>
		ObservableCollection<RecordGroup> mListViewData = new ObservableCollection<RecordGroup>();

		/// <summary>
		/// Page-level toggle, so row colors alternate in the order cells appear, not by their index
		/// in the data.
		/// </summary>
		bool isRowEven = false;
		/// <summary>
		/// Passes the chosen record's person ID from SWP_ClearGeo_Invoked to AddUpdateData.
		/// </summary>
		int mPersonID = 0;

		public GeoLocationRecords() {
			InitializeComponent();
			// Group header and item templates are set in code before any data is bound.
			ListDetail.GroupHeaderTemplate = CreateGroupHeaderTemplate();
			ListDetail.ItemTemplate = new DataTemplate(CreateRecordCell);
			// Resets the title each time the page appears, since ItemSelected blanks it before
			// navigating.
			this.Appearing += _Appring;
		}

		void _Appring(object sender, EventArgs e) {
			this.Title = "Geo Location Record(s)";
		}

		void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e) {
			if (e.SelectedItem != null) {
				ClassRecords Model = (ClassRecords)e.SelectedItem;
				// Clearing the selection lets the same row be tapped again, because ItemSelected
				// fires only when the selection changes.
				ListDetail.SelectedItem = null;

				// Only records flagged viewprofile open the person details page.
				if (Model.viewprofile) {
					this.Title = "";
					this.Navigation.PushAsync(new PersonDetails(Model.personid, "GEOLOC", true, 0));
				}

			}
		}

		private void ListDetail_Refreshing(object sender, EventArgs e) {
			LoadData();
		}

		protected async void LoadData() {
			overlay.IsVisible = true;
			try {
				mListViewData.Clear();

				// The en-US culture keeps the month an English three-letter abbreviation whatever
				// the device culture is.
				var cultureinfo = new CultureInfo("en-US");
				string FromDate = PicDate.Date.ToString("dd-MMM-yyyy", cultureinfo);
				string url = InitData.URL + "misc/GetGeoLocation?personid=" + InitData.LoginID.ToString() +
							"&updatedate=" + FromDate;

				var client = new System.Net.Http.HttpClient();
				HttpResponseMessage response = await client.PostAsync(url, null);
				string mApiResult = await response.Content.ReadAsStringAsync();

				// An empty or null response unbinds the list instead of showing old groups.
				if (mApiResult != "" && mApiResult != null) {

					List<ClassRecords> Data = JsonConvert.DeserializeObject<List<ClassRecords>>(mApiResult);
					ListViewData = new ObservableCollection<ClassRecords>(Data);

					foreach (ClassRecords details in ListViewData) {

						// The first record with a community ID creates its group, so groups follow
						// first appearance; IDs 3, 5, 3 give group 3 with two records and group 5
						// with one.
						if (!mListViewData.Any(x => x.CommunityID == details.communityid)) {
							mListViewData.Add(new RecordGroup(details.communityid, details.communityname));
						}

						// Single cannot find two matches, because the check above adds at most one
						// group per ID.
						mListViewData.Single(x => x.CommunityID == details.communityid).Add(details);
					}

					ListDetail.ItemsSource = mListViewData;
				} else {
					ListDetail.ItemsSource = null;
				}

				// Counts the flat records, not the groups.
				RowCounts.Text = $"{ListViewData.Count()} {AppResources.Resources.NoOfRecords}";
			} catch (Exception) {
			}

			// Reached after success or after the catch above swallows an exception, so the overlay
			// is hidden either way.
			overlay.IsVisible = false;
		}

		void ViewCell_Appearing(object sender, System.EventArgs e) {
			var viewCell = (ViewCell)sender;
			if (viewCell.View != null) {
				// Only cells still at the default color are painted, so a cell that appears again
				// keeps its first color.
				if (viewCell.View.BackgroundColor == Xamarin.Forms.Color.Default) {
					if (isRowEven) {
						viewCell.View.BackgroundColor = Xamarin.Forms.Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
					} else {
						viewCell.View.BackgroundColor = Xamarin.Forms.Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
					}
					isRowEven = !isRowEven;
				}
			}
		}

		protected async void AddUpdateData() {
			try {
				overlay.IsVisible = true;

				// Uses the ID that SWP_ClearGeo_Invoked stored just before calling this method.
				string url = string.Format("misc/RemoveHomeLocation?personid={0}",mPersonID);
				HttpResponseMessage mHttpResponse = await InitData.GetDataFromHostUrl(InitData.URL + url, "Post", null);
				string result = await mHttpResponse.Content.ReadAsStringAsync();

				// Hidden before the reload, because LoadData shows the overlay again.
				overlay.IsVisible = false;

				// User types 0 and 4 skip the reload after clearing.
				if(InitData.UserType != 0 &&
					InitData.UserType != 4) {
					LoadData();
				}

				// Any non-empty server reply is shown as-is.
				if (result != "") {
					await DisplayAlert("Message", result, "Ok");
				}

			} catch (Exception ex) {
				overlay.IsVisible = false;
				await DisplayAlert("Error", ex.Message, "Close");
			}
		}

		void ImageButton_Clicked(object sender, EventArgs e) {
			LoadData();
		}

		private async void SWP_Info_Invoked(object sender, EventArgs e) {

			SwipeItem btn = sender as SwipeItem;
			ClassRecords Model = (btn).BindingContext as ClassRecords;

			// Kept visible only while the location popup is open.
			View_Maps.IsVisible = true;
			var mdata = await Navigation.ShowPopupAsync(new SetGeoLoc(AppResources.Resources.SelectHomeLocation, Model.latitude, Model.longitude));
			View_Maps.IsVisible = false;

			// The popup result is cast directly; the flow continues only when a country code came
			// back.
			ModelGeoLocation ModGeo = (ModelGeoLocation)mdata;
			if (!string.IsNullOrEmpty(ModGeo.CountryCode)) {
				string Info = Model.membername + "\n\n" + ModGeo.FeatureName + ", " + ModGeo.Locality + ", " + ModGeo.AdminArea + ",\n" +
								ModGeo.CountryName + " - " + ModGeo.PostalCode + "\n\nAddr :\n" + Model.peraddr + "\n" + Model.perarea + ", " + Model.cityname + "-" + Model.perpin;

				if (await DisplayAlert(AppResources.Resources.Confirmation, "\n" + Info + "\n\n is this corrent ?", AppResources.Resources.Yes, AppResources.Resources.No)) {
					overlay.IsVisible = true;

					try {
						// Coordinates use the invariant culture so the decimal separator is always
						// a dot, whatever the device locale.
						var parameters = new FormUrlEncodedContent(new[] {     
							new KeyValuePair<string, string>("loginid", Model.personid.ToString()),
							new KeyValuePair<string, string>("latitude", ModGeo.Latitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
							new KeyValuePair<string, string>("longitude", ModGeo.Longitude.ToString(System.Globalization.CultureInfo.InvariantCulture)),
							new KeyValuePair<string,string>("perpin",ModGeo.PostalCode),
							new KeyValuePair<string,string>("featurename",ModGeo.FeatureName),
							new KeyValuePair<string,string>("locality",ModGeo.Locality),
							new KeyValuePair<string,string>("adminarea",ModGeo.AdminArea),
							new KeyValuePair<string,string>("countryname",ModGeo.CountryName),
							new KeyValuePair<string,string>("countrycode",ModGeo.CountryCode)
						});

						HttpResponseMessage mHttpResponse = await InitData.GetDataFromHostUrl(InitData.URL + "misc/sethomelocation", "Post", parameters);
						var result = await mHttpResponse.Content.ReadAsStringAsync();

						// Only a reply equal to SUCCESS, in any letter case, produces a message.
						if (result.ToUpper().Equals("SUCCESS")) {
							await DisplayAlert(AppResources.Resources.InformationTitle, result, AppResources.Resources.Ok);
						}

					} catch (Exception) {
					}

					overlay.IsVisible = false;
				}
			}
		}

		private async void SWP_ClearGeo_Invoked(object sender, EventArgs e) {

			SwipeItem btn = sender as SwipeItem;
			ClassRecords Model = (btn).BindingContext as ClassRecords;
			// Stored in a field, since AddUpdateData takes no parameters.
			mPersonID = Model.personid;

			var isconfirmed = await this.DisplayAlert(AppResources.Resources.Confirmation, AppResources.Resources.AreYouSure, AppResources.Resources.Yes, AppResources.Resources.No);
			if (isconfirmed) {				
				// Not awaited; this handler returns while the request is still running.
				AddUpdateData();
			}
		}

		private async void SWP_Logout_Invoked(object sender, EventArgs e) {

			SwipeItem btn = sender as SwipeItem;
			ClassRecords Model = (btn).BindingContext as ClassRecords;
						
			if (Model != null) {
				try {
					overlay.IsVisible = true;

					string url = InitData.URL + "misc/sendlogout?personid=" + Model.personid.ToString();

					var client = new System.Net.Http.HttpClient();
					HttpResponseMessage response = await client.PostAsync(url, null);
					string mApiResult = await response.Content.ReadAsStringAsync();

					overlay.IsVisible = false;

					// Case-insensitive; any reply without SUCCESS in it is shown to the user.
					if (!mApiResult.ToUpper().Contains("SUCCESS")) {
						await DisplayAlert("Message", mApiResult, "Ok");
					}
					
				} catch (Exception ex) {
					IsBusy = false;
					overlay.IsVisible = false;
					await DisplayAlert("Error", ex.Message, "Close");
				}
			}
		}

		private void SWP_WhatsApp_Invoked(object sender, EventArgs e) {

			SwipeItem btn = sender as SwipeItem;
			ClassRecords Model = (btn).BindingContext as ClassRecords;

			try {
				// The phone number is the country code and the mobile number joined with no
				// separator, and the message is prefilled with "Hi".
				Xamarin.Essentials.Launcher.OpenAsync(new Uri("whatsapp://send?" +
					"phone=" + Model.countrycode + Model.mobileno +
					"&text=" + "Hi" + "\n"));
			} catch (Exception ex) {
				this.DisplayAlert("Not Installed", "Whatsapp Not Installed...!\n" + ex.Message, "ok");
			}
		}

	}
}
