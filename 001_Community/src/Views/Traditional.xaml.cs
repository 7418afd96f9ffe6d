/*
 * Shows a searchable list of traditional records loaded from the server and lets the user open one
 * in a read-only panel or add, edit and delete records in an edit panel. LoadData posts the search
 * keywords to GetNewList and rebuilds the list; save and delete post to the server and then call
 * LoadData to refresh it. The field mID carries the record id from selection, swipe-edit or the
 * add button into save and delete. The overlay stays visible while a network call runs.
 */
using Community.AppResources;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;

namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class Traditional : ContentPage
	{
		/// <summary>
		/// Shape of the list response: the code reads only the first element, whose addedit flag
		/// and traditional records drive the page.
		/// </summary>
		private class ModelTraditionalMst
		{
			public bool addedit { get; set; }
			public List<ModelTraditional> traditional { get; set; }
		}
		private class ModelTraditional
		{
			public int id { get; set; }
			public string title { get; set; }
			public string traditionaldetails { get; set; }
			public string communitygrouptitle { get; set; }
			public bool addedit { get; set; }
		}

		ObservableCollection<ModelTraditional> ListViewData;
		/// <summary>
		/// Flipped each time a cell is colored and reset by LoadData, so striping restarts with the
		/// odd-row color after every reload.
		/// </summary>
		bool isRowEven;
		/// <summary>
		/// Zero when the add button opened the edit panel; otherwise the id of the last selected or
		/// swiped record, sent by save and delete.
		/// </summary>
		int mID;
		string mTitle = "";

		public Traditional(string PageTitle)
		{
			InitializeComponent();
			mTitle = PageTitle;
			InitData.AddsOnThisPage = true;
			// Title is set again on every appearing from the value passed to the constructor.
			Appearing += _Appering;

			// The help button is added only when a help URL is configured.
			if (InitData.HelpURL != "")
			{
				ToolbarItem MnuHelp = new ToolbarItem()
				{
					IconImageSource = ImageSource.FromResource("Community.Images.icon_info.png")
				};
				MnuHelp.Clicked += MnuHelp_Clicked;
				ToolbarItems.Add(MnuHelp);
			}

			LoadData();

		}
		private void _Appering(object sender, EventArgs e)
		{
			Title = mTitle;
		}

		/// <summary>
		/// Runs as async void, so callers continue before the request finishes. A null or empty
		/// response leaves the list unchanged, and any exception is swallowed; either way the
		/// overlay is hidden at the end.
		/// </summary>
		protected async void LoadData()
		{
			isRowEven = false;
			overlay.IsVisible = true;
			try
			{
				var client = new HttpClient();

				var response = await client.PostAsync(InitData.URL + "traditional/GetNewList?personid=" + InitData.LoginID.ToString() + "&communityid=" + InitData.mCommunityID.ToString() + "&keywords=" + Uri.EscapeDataString(SearchinListView.Text ?? ""), null);
				string strJSON = await response.Content.ReadAsStringAsync();
				if (strJSON != "" && strJSON != null)
				{
					List<ModelTraditionalMst> _data = JsonConvert.DeserializeObject<List<ModelTraditionalMst>>(strJSON);
					ModelTraditionalMst itemAdmin = _data.FirstOrDefault();
					// The server's addedit flag decides whether the add button is shown.
					FloatingActionButton.IsVisible = itemAdmin.addedit;

					if (_data[0].traditional != null)
					{
						ListViewData = new ObservableCollection<ModelTraditional>(_data[0].traditional);
						ListDetail.ItemsSource = ListViewData;
						// With 5 records the label reads "5 રેકોર્ડ"; a null record list shows 0
						// and clears the list.
						RowCounts.Text = string.Format("{0} રેકોર્ડ", ListViewData.Count());
					}
					else
					{
						ListDetail.ItemsSource = null;
						RowCounts.Text = string.Format("{0} રેકોર્ડ", "0");
					}
				}
			}
			catch (Exception)
			{
			}
			overlay.IsVisible = false;
		}

		private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			if (e.SelectedItem != null)
			{
				ModelTraditional Dataitems = (ModelTraditional)e.SelectedItem;
				// Clearing the selection lets the same row raise ItemSelected again when tapped
				// next time.
				ListDetail.SelectedItem = null;
				mID = Dataitems.id;

				lbltitle.Text = Dataitems.title;
				lbltraditionaldetails.Text = Dataitems.traditionaldetails;

				SCR_View.IsVisible = true;
			}
		}

		private void ListDetail_Refreshing(object sender, EventArgs e)
		{
			IsBusy = true;
			// LoadData is not awaited, so IsBusy is set back to false as soon as the request
			// starts.
			LoadData();
			IsBusy = false;
		}

		private void ViewCell_Appearing(object sender, EventArgs e)
		{
			ViewCell viewCell = (ViewCell)sender;
			// Only cells still on the default background get a color, so a cell that already has
			// one keeps it. The row colors are hex strings from application resources.
			if (viewCell.View != null && viewCell.View.BackgroundColor == Color.Default)
			{
				if (isRowEven)
				{
					viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
				}
				else
				{
					viewCell.View.BackgroundColor = Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString());
				}
				isRowEven = !isRowEven;
			}
		}
		private void SWP_Edit_Invoked(object sender, System.EventArgs e)
		{
			// The swiped row's binding context is the record; it fills the edit panel and shows
			// the delete button.
			var item = (sender as SwipeItem).BindingContext as ModelTraditional;
			if (item != null)
			{
				mID = item.id;
				title.Text = item.title;
				traditionaldetails.Text = item.traditionaldetails;
				BtnDelete.IsVisible = true;
				AddEdit_Data.IsVisible = true;
			}
		}

		private void BtnSave_Clicked(object sender, EventArgs e)
		{
			// Details shorter than 20 characters are rejected; a null details text is treated
			// as empty and shows the alert.
			if (string.IsNullOrEmpty(title.Text) || (traditionaldetails.Text ?? "").Length < 20)
			{
				DisplayAlert("Error", "Information is to short", AppResources.Resources.Ok);
			}
			else
			{
				AddUpdateData();
			}
		}
		/// <summary>
		/// The form sends mID as id together with the entered text. The community id here comes
		/// from InitData.CommunityID, while LoadData uses InitData.mCommunityID. The edit panel
		/// closes on success and on failure.
		/// </summary>
		protected async void AddUpdateData()
		{
			try
			{
				overlay.IsVisible = true;
				var values = new List<KeyValuePair<string, string>>
				{
					new KeyValuePair<string, string>("id", mID.ToString()),
					new KeyValuePair<string, string>("personid", InitData.LoginID.ToString()),
					new KeyValuePair<string, string>("title", title.Text),
					new KeyValuePair<string, string>("traditionaldetails", traditionaldetails.Text),
					new KeyValuePair<string, string>("communityid", InitData.CommunityID.ToString())
				};
				var UserData = new FormUrlEncodedContent(values);

				var client = new HttpClient();
				var response = await client.PostAsync(InitData.URL + "traditional/Save", UserData);
				string strJSON = await response.Content.ReadAsStringAsync();

				overlay.IsVisible = false;
				// The reload starts before the server's message is shown, and any non-empty
				// response text is displayed as that message.
				LoadData();
				if (strJSON != "")
				{
					await DisplayAlert("Message", strJSON, "Ok");
				}
			}
			catch (Exception ex)
			{
				overlay.IsVisible = false;
				await DisplayAlert("Error", ex.Message, "Close");
			}
			AddEdit_Data.IsVisible = false;
		}

		private async void BtnDelete_Clicked(object sender, EventArgs e)
		{
			try
			{
				overlay.IsVisible = true;
				var client = new HttpClient();
				// Deletes the record held in mID, then reloads and closes the panel the same way
				// as saving.
				var response = await client.PostAsync(InitData.URL + "traditional/Delete?id=" + mID.ToString(), null);
				string strJSON = await response.Content.ReadAsStringAsync();

				overlay.IsVisible = false;
				LoadData();
				if (strJSON != "")
				{
					await DisplayAlert("Message", strJSON, "Ok");
				}
			}
			catch (Exception ex)
			{
				overlay.IsVisible = false;
				await DisplayAlert("Error", ex.Message, "Close");
			}
			AddEdit_Data.IsVisible = false;
		}

		private void BtnClose_Clicked(object sender, EventArgs e)
		{
			AddEdit_Data.IsVisible = false;
		}

		private void btnClose_View_Clicked(object sender, EventArgs e)
		{
			SCR_View.IsVisible = false;
		}

		private void FloatingActionButton_Clicked(object sender, System.EventArgs e)
		{
			// Resets the edit panel for a new record and hides delete, since there is nothing to
			// delete yet.
			mID = 0;
			title.Text = "";
			traditionaldetails.Text = "";
			BtnDelete.IsVisible = false;
			AddEdit_Data.IsVisible = true;
		}

		private void SearchinListView_TextChanged(object sender, TextChangedEventArgs e)
		{
			// Typing reloads only from three characters on; shorter text is searched when the box
			// loses focus.
			if (SearchinListView.Text.Length >= 3)
			{
				LoadData();
			}
		}

		private void SearchinListView_Unfocused(object sender, FocusEventArgs e)
		{
			LoadData();
		}

		private void MnuHelp_Clicked(object sender, EventArgs e)
		{
			// The help page is the configured help URL followed by "traditional" and the app
			// language as a query value.
			Navigation.PushAsync(new OpenWebView(InitData.HelpURL + "traditional" + "?language=" + InitData.AppLanguage));
		}
	}
}
