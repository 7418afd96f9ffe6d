/*
 * Loads one signup record from the server using the signup id and the logged-in person id. If the
 * signup is not yet active, it shows a verification panel with a filled-in message; otherwise it
 * opens the family details page and closes itself when the user returns. The Yes and No buttons
 * post the signup to the activate or reject endpoint, show any text the server returns, and close
 * the page. LoadData is started from the constructor without being awaited, so the buttons can be
 * tapped before Datas is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using System.Net.Http;
using Newtonsoft.Json;
using System.Collections.ObjectModel;
using Xamarin.Essentials;

namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignupInfo : ContentPage
	{
		/// <summary>
		/// Set only when the response holds at least one record.
		/// </summary>
		ClassSignUpInfo Datas;
		private int SignupID;
		/// <summary>
		/// Set when the signup is already active, so the Appearing handler pops this page when the
		/// user comes back from family details.
		/// </summary>
		private bool ExitFromPage;
		public SignupInfo(int mSignupID)
		{
			InitializeComponent();
			SignupID = mSignupID;
			this.Appearing += _Appring;

			LoadData();
		}

		private async void _Appring(object sender, EventArgs e)
		{
			this.Title = "Confirmation";
			if (ExitFromPage)
			{
				await Navigation.PopAsync(true);

			}
		}

		protected async void LoadData()
		{
			overlay.IsVisible = true;
			try
			{
				HttpClient client = new HttpClient();
				// Both ids go in the query string, and the POST has no body.
				var response = await client.PostAsync(InitData.URL + "signup/GetSignupInfo" + "?signupid=" + SignupID.ToString() + "&personid=" + InitData.LoginID.ToString(), null);
				var result = new ObservableCollection<ClassSignUpInfo>(JsonConvert.DeserializeObject<List<ClassSignUpInfo>>(await response.Content.ReadAsStringAsync()));
				// An empty list leaves the verification panel hidden and Datas unset.
				if (result.Count > 0)
				{
					Datas = result.FirstOrDefault();
					if (Datas.isactivate == false)
					{
						SCR_Verification.IsVisible = true;

						string msg = AppResources.Resources.RefSignupMsg;
						// For example, "A", "B" and "C" produce "A B C"; an empty middle name
						// leaves a double space.
						msg = msg.Replace("{name}", Datas.fname + " " + Datas.mname + " " + Datas.lname);
						msg = msg.Replace("{native}", Datas.nativearea + ", " + Datas.nativename);
						msg = msg.Replace("{resident}", Datas.cityname);
						LBLmsg.Text = msg;
					}
					else
					{
						this.Title = "";
						ExitFromPage = true;
						await Navigation.PushAsync(new ViewFamilyDetails(Datas.communityid, Datas.familyid, Datas.fname + " " + Datas.mname + " " + Datas.lname));
					}

				}

			}
			catch (Exception ex)
			{
			}
			// The catch swallows every exception, so this line runs after success or failure and
			// the overlay is cleared either way.
			overlay.IsVisible = false;
		}


		private async void BTN_Yes_Clicked(object sender, EventArgs e)
		{
			if (await this.DisplayAlert("Confirmation", "Are you sure confirm it (Y/N)", "Yes", "No"))
			{
				try
				{
					overlay.IsVisible = true;
					var values = new FormUrlEncodedContent(new[]
					   {
						new KeyValuePair<string, string>("signupid", SignupID.ToString()),
					new KeyValuePair<string, string>("loginid", InitData.LoginID.ToString()),

				});
					HttpClient client = new HttpClient();
					var response = await client.PostAsync(InitData.URL + "signup/Active", values);

					string result = await response.Content.ReadAsStringAsync();
					// The overlay is hidden before the alert so the message is not covered; on an
					// exception it is hidden in the handler.
					overlay.IsVisible = false;
					// An empty reply skips the alert, but the page still closes.
					if (result != "") { await this.DisplayAlert("Message", result, "Ok"); }
					await Navigation.PopAsync(true);

				}
				catch (Exception ex)
				{
					overlay.IsVisible = false;
					await this.DisplayAlert("Message", ex.Message, "Ok");
				}
			}
		}

		private async void BTN_No_Clicked(object sender, EventArgs e)
		{
			// User type 1 skips the prompt and the reject request and goes straight to closing the
			// page.
			if (InitData.UserType != 1)
			{
				if (await this.DisplayAlert("Confirmation", "Are you sure reject it (Y/N)", "Yes", "No"))
				{
					try
					{

						overlay.IsVisible = true;
						var values = new FormUrlEncodedContent(new[]
						   {
						new KeyValuePair<string, string>("signupid", SignupID.ToString()),

					});
						HttpClient client = new HttpClient();
						var response = await client.PostAsync(InitData.URL + "signup/Reject", values);

						string result = await response.Content.ReadAsStringAsync();
						overlay.IsVisible = false;
						if (result != "") { await this.DisplayAlert("Message", result, "Ok"); }

					}
					catch (Exception ex)
					{
						overlay.IsVisible = false;
						await this.DisplayAlert("Message", ex.Message, "Ok");
						// Returning here keeps the page open after a failed reject; declining the
						// prompt does the same.
						return;
					}
				}
				else
				{
					return;
				}
			}
			await Navigation.PopAsync(true);
		}
		private void BTN_Call_Clicked(object sender, EventArgs e)
		{
			Launcher.OpenAsync(new Uri(Datas.callingurl));
		}
		/// <summary>
		/// Property names match the JSON fields returned by GetSignupInfo.
		/// </summary>
		private class ClassSignUpInfo
		{
			public int signupid { get; set; }
			public int communityid { get; set; }
			public string fname { get; set; }
			public string mname { get; set; }
			public string lname { get; set; }
			public string mobileno { get; set; }
			public string emailid { get; set; }
			public int nativeid { get; set; }
			public int familyid { get; set; }
			public bool isactivate { get; set; }
			public int percityid { get; set; }
			public int createby { get; set; }
			public string nativearea { get; set; }
			public string nativename { get; set; }
			public string cityname { get; set; }
			public string callingurl { get; set; }
		}
	}
}
