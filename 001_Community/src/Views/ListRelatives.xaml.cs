/*
 * Shows a person's relatives, lets the user send a relation request to that person, and lets them
 * delete a relation. Each time the page appears, LoadData posts the person id and app language to
 * Relation/GETRelatives and binds the returned list to ListDetail, with the overlay shown while it
 * runs. The floating button opens the Set_Relative panel and fills two pickers once, with family
 * members and relation types. BtnSend turns the two picker selections back into ids and posts them
 * to Relation/SETRelative. A swipe posts the row id to Relation/DELRelative and then reloads the
 * list.
 */
using Community.AppResources;
using Community.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListRelatives : ContentPage
	{
		ObservableCollection<FamilyGroup> mListViewData = new ObservableCollection<FamilyGroup>();

		private ObservableCollection<ModelRelatives> ListViewData;
		private ObservableCollection<ModelRelationMst> PickerRelation;
		private ObservableCollection<ModelMyFamily> PickerMyFamily;
		/// <summary>
		/// Stays true until the picker lists have been requested once. LoadPickerData is not
		/// awaited, so this flag is cleared before its data arrive.
		/// </summary>
		private bool isInit = true;

		/// <summary>
		/// Flips each time a cell is coloured, so colours alternate in the order cells appear.
		/// </summary>
		bool isRowEven;
		public int mPersonID;
		public int mFamilyid;
		public string mMemberName = "";

		public ListRelatives(int personid, string membername, int FamilyID)
		{			
			InitializeComponent();
			mPersonID = personid;
			mMemberName = membername;
			mFamilyid = FamilyID;
			
			// Handling Appearing rather than loading in the constructor means the list reloads on
			// every return to the page, for example after the help page.
			this.Appearing += _Appring;
		}
		private void _Appring(object sender, EventArgs e)
		{
			this.Title = mMemberName + " ("+ AppResources.Resources.RelativesTitle+")";
			LoadData();

			// The add button is hidden when the shown person's family id equals InitData.FamilyID.
			if (InitData.FamilyID == mFamilyid)
			{
				FloatingActionButton.IsVisible = false;
			}
		}		

		private void Cell_Appearing(object sender, EventArgs e)
		{
			ViewCell cell = (ViewCell)sender;
			// Only cells still at Color.Default are coloured, so a cell that appears again keeps
			// its first colour and does not flip isRowEven a second time.
			if (cell.View != null && cell.View.BackgroundColor == Color.Default)
			{
				if (isRowEven)
					cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
				else
					cell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
				isRowEven = !isRowEven;
			}
		}

		private void btnViewContact_Close_Clicked(object sender, EventArgs e)
		{
			View_ContactNos.IsVisible = false;
		}

		async void DeleteRelation(int id)
		{
			overlay.IsVisible = true;
			try
			{
				var formContent = new FormUrlEncodedContent(new[]
				{
				new KeyValuePair<string, string>("id", id.ToString())
				});


				HttpClient client = new HttpClient();
				var response = await client.PostAsync(InitData.URL + "Relation/DELRelative", formContent);
				var content = await response.Content.ReadAsStringAsync();

				// LoadData is started without awaiting, so the refresh runs while the alert is
				// showing.
				LoadData();
				await DisplayAlert("Message", content, "Ok");
			}
			catch (Exception)
			{
			}
			overlay.IsVisible = false;
		}

		private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{

		}

		async void LoadData()
		{
			overlay.IsVisible = true;
			try
			{
				var formContent = new FormUrlEncodedContent(new[]
				{
				new KeyValuePair<string, string>("personid", mPersonID.ToString()),
				new KeyValuePair<string, string>("lang", InitData.AppLanguage)
				});


				HttpClient client = new HttpClient();
				var response = await client.PostAsync(InitData.URL + "Relation/GETRelatives", formContent);
				var content = await response.Content.ReadAsStringAsync();

				// Any failure here, whether network, bad JSON or a null list passed to the
				// ObservableCollection constructor, is swallowed by the empty catch, and the
				// previous ItemsSource stays in place.
				ListViewData = new ObservableCollection<ModelRelatives>(JsonConvert.DeserializeObject<List<ModelRelatives>>(content));
				if (ListViewData.Count > 0)
				{
					ListDetail.ItemsSource = ListViewData;
				}
				else
				{
					// An empty result clears the list instead of binding an empty collection.
					ListDetail.ItemsSource = null;
				}

			}
			catch (Exception)
			{
			}
			overlay.IsVisible = false;
		}

		private void FloatingActionButton_Clicked(object sender, EventArgs e)
		{
			if (isInit)
			{
				LoadPickerData();
				isInit = false;
			}

			// Both selections are reset on every opening, and BtnSend refuses to send until both
			// are chosen again.
			personid1.SelectedIndex = -1;
			relation2.SelectedIndex = -1;
			
			RequestTo.Text = mMemberName;

			Set_Relative.IsVisible = true;
		}

		private async void BtnSend_Clicked(object sender, EventArgs e)
		{
			if (relation2.SelectedIndex < 0)
			{
				await DisplayAlert("Error", "Select Your relation", "Ok");
				return;
			}
			else if (personid1.SelectedIndex < 0)
			{
				await DisplayAlert("Error", "Select Name", "Ok");
				return;
			}
			

			// Ids are recovered by matching the selected item text against membername and
			// relation. When two entries share the same text, the first match wins.
			int PersonID = PickerMyFamily.FirstOrDefault(x => x.membername.Equals(personid1.Items[personid1.SelectedIndex])).personid;
			int RelationID = PickerRelation.FirstOrDefault(x => x.relation.Equals(relation2.Items[relation2.SelectedIndex])).id;


			try
			{
				// personid1 is the chosen family member, personid2 is the person this page shows,
				// and relation1 is the chosen relation id.
				var formContent = new FormUrlEncodedContent(new[]
				{
				new KeyValuePair<string, string>("personid1", PersonID.ToString()),
				new KeyValuePair<string, string>("personid2", mPersonID.ToString()),
				new KeyValuePair<string, string>("relation1", RelationID.ToString())
				});


				HttpClient client = new HttpClient();
				var response = await client.PostAsync(InitData.URL + "Relation/SETRelative", formContent);
				var content = await response.Content.ReadAsStringAsync();

				// This confirmation is shown whenever the post completes. The response content is
				// not checked.
				await DisplayAlert("Information", "Your relatives request has been send", "Ok");
			}
			catch (Exception)
			{
			}

			// The panel closes whether the request succeeded or threw.
			Set_Relative.IsVisible = false;
		}

		private void BtnRelativeClose_Clicked(object sender, EventArgs e)
		{
			Set_Relative.IsVisible = false;
		}

		async void LoadPickerData()
		{
			overlay.IsVisible = true;
			try
			{
				// The family list is keyed by the global InitData.FamilyID, not by mFamilyid.
				var formContent = new FormUrlEncodedContent(new[]
				{
				new KeyValuePair<string, string>("familyid", InitData.FamilyID.ToString())
				});


				HttpClient client = new HttpClient();
				var response = await client.PostAsync(InitData.URL + "Relation/GETMyFamily", formContent);
				var content = await response.Content.ReadAsStringAsync();

				PickerMyFamily = new ObservableCollection<ModelMyFamily>(JsonConvert.DeserializeObject<List<ModelMyFamily>>(content));
				// An empty list is not bound, so the picker keeps whatever items it had before.
				if (PickerMyFamily.Count > 0)
				{
					personid1.ItemsSource = PickerMyFamily;
				}

			}
			catch (Exception)
			{
			}

			// This request has its own try block, so a failed family fetch does not stop the
			// relation types from loading.
			try
			{
				var formContent = new FormUrlEncodedContent(new[]
				{
				new KeyValuePair<string, string>("lang", InitData.AppLanguage),
				new KeyValuePair<string, string>("personid", this.mPersonID.ToString())
				});


				HttpClient client = new HttpClient();
				var response = await client.PostAsync(InitData.URL + "Relation/GetRelationMST", formContent);
				var content = await response.Content.ReadAsStringAsync();

				PickerRelation = new ObservableCollection<ModelRelationMst>(JsonConvert.DeserializeObject<List<ModelRelationMst>>(content));
				if (PickerRelation.Count > 0)
				{
					relation2.ItemsSource = PickerRelation;
				}

			}
			catch (Exception)
			{
			}

			overlay.IsVisible = false;
		}

		private void MnuHelp_Clicked(object sender, EventArgs e)
		{
			Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "Relatives?language=" + InitData.AppLanguage));
		}

		private void SWP_Delete_Invoked(object sender, EventArgs e)
		{
			// The swipe item's BindingContext is the row's ModelRelatives, and its id is what gets
			// deleted.
			ModelRelatives modelRelatives = (sender as SwipeItem).BindingContext as ModelRelatives;
			DeleteRelation(modelRelatives.id);
		}
	}
}
