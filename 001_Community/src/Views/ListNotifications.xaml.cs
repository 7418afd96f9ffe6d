/*
 * Shows the signed-in person's notifications as a list fetched from the server. Every time the
 * page appears, LoadData refetches the list and resets the row striping. Tapping a row marks it
 * read on the server and passes its appcommand to FCMCommands, which opens the matching page or
 * link. Swiping to delete removes the row on the server and then reloads. All three server calls
 * show the overlay while they run.
 */
using Community.AppResources;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ListNotifications : ContentPage
	{
		ObservableCollection<ModelNotifications> ListViewData;
		/// <summary>
		/// Colour toggle shared by every cell as it appears. LoadData resets it to false so each
		/// reload starts on the same colour.
		/// </summary>
		bool isRowEven;
		public ListNotifications()
		{
			InitializeComponent();
			// The Appearing handler runs on every appearance, so the list is refetched each time
			// the page is shown.
			Appearing += _Appring;
		}

		private void _Appring(object sender, EventArgs e)
		{
			// This restores the title that ListDetail_ItemSelected clears before it navigates
			// away.
			Title = AppResources.Resources.Notifications;
			LoadData();
		}

		void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
		{
			// Setting SelectedItem to null below fires this handler again with no item, so the
			// null check keeps that second call from doing anything.
			if (e.SelectedItem != null)
			{
				Title = "";
				var d = (ModelNotifications)e.SelectedItem;

				// readNotification is async void and is not awaited, so FCMCommands runs
				// immediately and does not wait for the server update.
				readNotification(d.notificationid);
				FCMCommands(d.appcommand);
				
			}
			// Clearing the selection lets the same row be tapped again.
			ListDetail.SelectedItem = null;
		}

		private void ViewCell_Appearing(object sender, EventArgs e)
		{
			ViewCell c = (ViewCell)sender;
			// A cell is coloured only while its background is still the default. A recycled cell
			// that already has a colour keeps it and does not flip the toggle.
			if (c.View != null && c.View.BackgroundColor == Color.Default)
			{
				c.View.BackgroundColor = isRowEven
					? Color.FromHex(Application.Current.Resources["ListviewOddRow"].ToString())
					: Color.FromHex(Application.Current.Resources["ListviewEvenRow"].ToString());
				isRowEven = !isRowEven;
			}
		}

		protected async void readNotification(int notificationid)
		{
			overlay.IsVisible = true;
			try
			{
				HttpClient _client = new HttpClient();
				var postResult = await _client.PostAsync(InitData.URL + "SQL?query=update logs_notification set isread=1 where notificationid=" + notificationid.ToString(), null);
				var response = await postResult.Content.ReadAsStringAsync();
			}
			catch (Exception ex)
			{
			}
			overlay.IsVisible = false;
		}

		protected async void LoadData()
		{
			overlay.IsVisible = true;
			isRowEven = false;
			try
			{
				HttpClient _client = new HttpClient();
				// The list is requested for InitData.LoginID. Any exception is caught, so a failed
				// request leaves the current list unchanged.
				var postResult = await _client.PostAsync(InitData.URL + "Misc/GetListNotifications?personid=" + InitData.LoginID.ToString(), null);
				var response = await postResult.Content.ReadAsStringAsync();
				// An empty or null reply clears the list and shows a count of 0.
				if (response != "" && response != null)
				{
					List<ModelNotifications> MyUpdateslst = JsonConvert.DeserializeObject<List<ModelNotifications>>(response);
					ListViewData = new ObservableCollection<ModelNotifications>(MyUpdateslst);
					ListDetail.ItemsSource = ListViewData;
					RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {ListViewData.Count()}";
				}
				else
				{
					ListDetail.ItemsSource = null;
					RowCounts.Text = $"{AppResources.Resources.NoOfRecords} {"0"}";
				}
			}
			catch (Exception ex)
			{
			}
			overlay.IsVisible = false;
		}

		public void FCMCommands(string fcmcommand)
		{
			var fcmcommands = fcmcommand;
			// The pending command is cleared before it is handled.
			InitData.FCMCommand = "";
			if (fcmcommand !=null)
				if (fcmcommands.ToUpper().StartsWith("PROFILE"))
				{
					// Commands take the form PREFIX:number and the prefix match ignores case. For
					// example, "storyid:42" splits into "storyid" and "42" and opens
					// StoryBoard(42).
					var arr = fcmcommands.Split(":");
					int personid = int.Parse(arr[1].ToString());
					Navigation.PushAsync(new PersonDetails(personid, "NOTI", true));
				}

			if (fcmcommand != null)
				if (fcmcommands.ToUpper().StartsWith("STORYID"))
				{
					var arr = fcmcommands.Split(":");
					int storyid = int.Parse(arr[1].ToString());
					Navigation.PushAsync(new StoryBoard(storyid));
				}

			if (fcmcommand != null)
				if (fcmcommands.ToUpper().StartsWith("NEWSIGNUP"))
				{
					var arr = fcmcommands.Split(":");
					int personid = int.Parse(arr[1].ToString());
					Navigation.PushAsync(new SignupInfo(personid));
				}

			if (fcmcommand != null)
				if (fcmcommands.ToUpper().StartsWith("REFSIGNUP"))
				{
					var arr = fcmcommands.Split(":");
					int personid = int.Parse(arr[1].ToString());
					Navigation.PushAsync(new SignupInfo(personid));
				}

			if (fcmcommand != null)
				if (fcmcommands.ToUpper().StartsWith("HTTP"))
				{
					var lcom = fcmcommands.ToString();
					if (lcom != "")
					{
						// YouTube links open through the system launcher. Any other HTTP link
						// opens in the app's OpenWebView page.
						if (lcom.ToUpper().Contains("YOUTUBE") || lcom.ToUpper().Contains("YOUTU.BE"))
						{
							try
							{
								Launcher.OpenAsync(new Uri(lcom));
							}
							catch (Exception ex3)
							{
								var res3 = DisplayAlert("Not Installed", "YouTube Not Installed...!\n" + ex3.Message, "ok");
							}
						}
						else
						{
							Navigation.PushAsync(new OpenWebView(lcom));
						}
					}
				}
		}

		async void SWP_Delete_Invoked(object sender, EventArgs e)
		{
			var row = (sender as SwipeItem).BindingContext as ModelNotifications;
			overlay.IsVisible = true;
			try
			{
				HttpClient _client = new HttpClient();
				var postResult = await _client.PostAsync(InitData.URL + "SQL?query=delete from logs_notification where notificationid=" + row.notificationid.ToString(), null);
				var response = await postResult.Content.ReadAsStringAsync();
				// After the delete, the whole list is reloaded, which also recounts and restripes
				// the rows.
				LoadData();
			}
			catch (Exception ex)
			{
			}
			overlay.IsVisible = false;
		}

		#region Nested type: ModelNotifications
		class ModelNotifications
		{
			public int notificationid { get; set; }
			public int personid { get; set; }
			public string title { get; set; }
			public string body { get; set; }
			public string appcommand { get; set; }
			public DateTime notificationdate { get; set; }
			public bool isread { get; set; }
			/// <summary>
			/// This is the negation of isread, so it is true for unread notifications.
			/// </summary>
			public bool _isread { get { if (isread) { return false; } return true; }  }
		}

		#endregion
	}
}
