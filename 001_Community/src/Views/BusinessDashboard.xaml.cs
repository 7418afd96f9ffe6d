	/*
	 * Shows a person's business dashboard: each time the page appears it posts the person id to
	 * the server, fills the business name and selling checkbox from the first record returned, and
	 * keeps the business, community and selling state in fields. Tapped tiles use those fields to
	 * open the product, order or business-edit page. The selling checkbox posts a status change
	 * and rolls back to the stored flag when the call fails.
	 */
	using Community.Views.Shopping;
	using System;
	using System.Net.Http;
	using Xamarin.CommunityToolkit.Effects;
	using Xamarin.CommunityToolkit.Extensions;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	namespace Community.Views
	{
		public partial class BusinessDashboard : ContentPage
		{
			int mPersonid;
			int mBusinessID;
			int mCommunityid;
			/// <summary>
			/// Last selling state the server confirmed; the checkbox handler posts only when the
			/// box differs from it.
			/// </summary>
			bool mBusinessOnOff=false;
			public BusinessDashboard(int personid)
			{
				InitializeComponent();
				mPersonid = personid;
				if (InitData.UserType == 0 || InitData.UserType == 4)
				{
					Chk_BusinessOnOff.IsEnabled = true;
				}
				else
				{
					Chk_BusinessOnOff.IsEnabled = false;
				}
				// Reloading on every Appearing refreshes the data after a pushed page is popped,
				// and restores the title that a tap clears.
				this.Appearing += _Appring;
			}
			private void _Appring(object sender, EventArgs e)
			{
				Title = "My Business Dashboard";
				LoadTitle();
			}
			private async void LoadTitle()
			{
				overlay.IsVisible = true;
				try
				{
					HttpClient client = new HttpClient();
					HttpResponseMessage response = await client.PostAsync(InitData.URL + "Business/GetBusinessInfo?personid=" + mPersonid.ToString(), null);
					string ProductDetails = await response.Content.ReadAsStringAsync();
					if (ProductDetails != "" && ProductDetails != null)
					{
						var items = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.List<ModelBusinessInfo>>(ProductDetails);
						// An empty list makes items[0] throw, which lands in the catch and shows
						// the error alert.
						mCommunityid = items[0].communityid;
						mBusinessID = items[0].id;
						lblBusinessName.Text = items[0].businessname;
						// The flag is set before the box, so the CheckedChanged this raises sees
						// equal values and sends no request.
						mBusinessOnOff = items[0].isselling;
						Chk_BusinessOnOff.IsChecked= items[0].isselling;
					}
				}
				catch (Exception)
				{
					overlay.IsVisible = false;
					await DisplayAlert("Error", "Unable to load business information.", "OK");
				}
				overlay.IsVisible = false;
			}
			private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
			{
				Title = "";
				int val = Convert.ToInt32(((TappedEventArgs)e).Parameter.ToString());
				// Product and order pages need a business id; while it is 0 only tile 3 opens, so
				// the cleared title is put back here.
				if (mBusinessID == 0 && (val == 1 || val == 2))
				{
					Title = "My Business Dashboard";
					return;
				}
				switch (val)
				{
					case 1:
						Navigation.PushAsync(new ProductMang(mBusinessID));
						break;
					case 2:
						Navigation.PushAsync(new Shopping.BusinessOrders(mBusinessID));
						break;
					case 3:
						Navigation.PushAsync(new AddEditBusinessData(mPersonid, mCommunityid));
						break;
				}
			}
			class ModelBusinessInfo
			{
				public int id { get; set; }
				public string businessname { get; set; }
				public bool isselling { get; set; }
				public int communityid { get; set; }
			}

			private async void Chk_BusinessOnOff_CheckedChanged(object sender, CheckedChangedEventArgs e)
			{
				if (mBusinessOnOff != Chk_BusinessOnOff.IsChecked)
				{
					overlay.IsVisible = true;
					try
					{
						HttpClient client = new HttpClient();
						HttpResponseMessage response = await client.PostAsync(InitData.URL + "Business/ChangeBusinessStatus?personid=" + mPersonid.ToString() + "&status=" + Chk_BusinessOnOff.IsChecked.ToString(), null);
						string ProductDetails = await response.Content.ReadAsStringAsync();
						// The local flag follows the box once the server accepts the change;
						// otherwise the box is set back to the last known state.
						if (response.IsSuccessStatusCode)
						{
							mBusinessOnOff = Chk_BusinessOnOff.IsChecked;
						}
						else
						{
							// Setting the box back raises CheckedChanged again, but it now matches
							// the flag, so nothing is posted.
							Chk_BusinessOnOff.IsChecked = mBusinessOnOff;
							await DisplayAlert("Error", "Unable to change business status.", "OK");
						}
					}
					catch (Exception)
					{
						Chk_BusinessOnOff.IsChecked = mBusinessOnOff;
						await DisplayAlert("Error", "Unable to change business status.", "OK");
					}
					overlay.IsVisible = false;
				}
			}
		}
	}
