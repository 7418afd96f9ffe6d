/*
 * Validates the family-member form on save. It first works out a minimum age from the selected
 * relation and marital status, then runs every field check. Entry fields that fail are turned red,
 * and other failures add a line to an error message. When the business section is active, missing
 * business coordinates open the business location picker and stop here; the home location is
 * checked only after everything else passes. AddUpdateData runs only when no check fails;
 * otherwise the collected messages appear in one alert, or nothing is shown if only highlighted
 * fields failed.
 */
using Community.AppResources;
using Community.Services;
using System;
using System.Globalization;
using System.Linq;
using ZXing.Net.Mobile.Forms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Essentials;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms.Xaml;
using Plugin.Screenshot;
using Xamarin.Forms.Maps;
using System.Net.Http;
using ZXing.QrCode.Internal;
using System.Diagnostics.CodeAnalysis;

namespace Community.Views
{
	public partial class FamilyDetails : ContentPage
    {

		private async void Save_Data(object sender, EventArgs e)
		{
			int minAge = 0;
			bool chkError = false;
			string ValError = "";
			// The relation id is found by matching the picker's displayed text against
			// PickerDatas_Relation, so a relation must already be selected for
			// Items[SelectedIndex] to resolve.
			int ichkrelation = (int)PickerDatas_Relation.FirstOrDefault(x => x.relation.Equals(PicRelation.Items[PicRelation.SelectedIndex])).relationid;

			int imstatus = (int)this.PickerDatas.FirstOrDefault(x => x.statusname.Equals(PicMatStatus.Items[PicMatStatus.SelectedIndex])).statusid;
	
			if (ichkrelation == 0 || ichkrelation == 1 || ichkrelation == 2 || ichkrelation == 3
				|| ichkrelation == 5 || ichkrelation == 11 || ichkrelation == 23)
				minAge = 21;
			
			if (ichkrelation == 21 || ichkrelation == 22)
				minAge = 40;
			// The status switch runs after the relation rules and overrides them: relation 21 with
			// status 3 first gives 40, then 21. Status 1, or any status not listed, keeps the
			// relation-based value, which is 0 if the relation matched no rule.
			switch (imstatus)
            {
				case 0:
				case 2:
				case 3:
				case 4:
				case 5:
				case 6:
					minAge = 21;
					break;
            }
			// The name checks colour the field but add no message, so failures here alone end
			// silently at the final else.
			if (string.IsNullOrEmpty(firstname.Text) || firstname.Text.Length < 3)
			{
			    chkError = true;
			    firstname.BackgroundColor = Color.Red;
			    firstname.TextColor = Color.White;
			    // Each failing name check calls Focus, so the last failing one wins: if first and
			    // last name both fail, lastname ends up focused.
			    firstname.Focus();
			}

			// The middle name needs at least five characters, while first and last names need
			// three.
			if (string.IsNullOrEmpty(midname.Text) || midname.Text.Length < 5)
			{
			    chkError = true;
			    midname.BackgroundColor = Color.Red;
			    midname.TextColor = Color.White;
			    midname.Focus();
			}

			if (string.IsNullOrEmpty(lastname.Text) || lastname.Text.Length < 3)
			{
			    chkError = true;
			    lastname.BackgroundColor = Color.Red;
			    lastname.TextColor = Color.White;
			    lastname.Focus();
			}

			// for birthplace
			if (imstatus == 1 || imstatus == 5)
			{
				if ( string.IsNullOrEmpty(BirthPlace.Text)) 
				{
					chkError = true;
					BirthPlace.BackgroundColor= Color.Red;
					BirthPlace.TextColor = Color.White;
				}
			}
			// Current  Location
			if (string.IsNullOrEmpty(perarea.Text) || perarea.Text.Length < 3)
			{
				chkError = true;
				perarea.BackgroundColor = Color.Red;
				perarea.TextColor = Color.White;
			}
			if (string.IsNullOrEmpty(maternalhome.Text) )
			{
				chkError = true;
				maternalhome.BackgroundColor = Color.Red;
				maternalhome.TextColor = Color.White;
			}
			// Native location
			if (isMain)
			{
				if (string.IsNullOrEmpty(nativearea.Text) || nativearea.Text.Length < 3)
				{
					chkError = true;
					nativearea.BackgroundColor = Color.Red;
					nativearea.TextColor = Color.White;
				}
			}
			// GOTRA
			if (isMain && InitData.isgotra)
			{
				if (string.IsNullOrEmpty(gotra.Text) || gotra.Text.Length < 2)
				{
					chkError = true;
					gotra.BackgroundColor = Color.Red;
					gotra.TextColor = Color.White;
				}
			}

			if (string.IsNullOrEmpty(peraddr.Text) || peraddr.Text.Length < 15)
			{
				chkError = true;
				peraddr.BackgroundColor = Color.Red;
				peraddr.TextColor = Color.White;
			}
			// set Images
			if (imgPath != "")
			{
				PhotoImage = true;
			}
			var enUS = new CultureInfo("en-US");
			// Formatting and parsing back both use en-US, so the date reads the same on any
			// device culture.
			var bday = DateTime.Parse(PicDOB.Date.ToString("dd-MMM-yyyy", enUS), enUS);
			// Age in years is the number of days since birth divided by 365. Someone born exactly
			// 21 years ago has about 7670 days, which gives 21.01 and passes a minAge of 21.
			var age = DateTime.Now - bday.Date;
			var age1 = age.TotalDays;
			var age2 = age1 / 365;

			if (age2 < minAge)
			{
				chkError = true;
				ValError += AppResources.Resources.ERRWrongBirthDate + "\n";
			}
			
			// Photo
			if (InitData.UserType == 0 || InitData.UserType == 2 || InitData.UserType == 4 )
            {
				PhotoImage = true;
            }
			if (!PhotoImage)
			{
				chkError = true;
				ValError += AppResources.Resources.ERRPhotoRequired + "\n";
			}
			// checking Relation id
			if (PicRelation.IsEnabled && ichkrelation == 0)
			{
				chkError = true;
				ValError += "You select Wrong Relation\n";
			}
			// Valid Relation
			if (!InitData.allrelation && PicMatStatus.SelectedIndex == 0)
			{
				if (ichkrelation == 9)
				{
					chkError = true;
					ValError += AppResources.Resources.ERRNotValidRelation + "\n";
				}
			}
			// height and weight
			if (imstatus == 1 || imstatus == 5)
			{
				if (string.IsNullOrEmpty(height.Text) || string.IsNullOrEmpty(weight.Text))
				{
					chkError = true;
					ValError += AppResources.Resources.ERRHeightWeight + "\n";
				}
				else
				{
					// Non-numeric text adds the same error as a zero or negative height or
					// weight.
					bool okh = double.TryParse(height.Text, out double dh);
					bool okw = double.TryParse(weight.Text, out double dw);
					if (!okh || !okw || dw<=0 || dh<=0)
					{
						chkError = true;
						ValError += AppResources.Resources.ERRHeightWeight + "\n";
					}
				}
			}
			if (isMain && string.IsNullOrEmpty(mobileno.Text) )
            {
				chkError = true;
				// This message has no trailing newline, so the next appended message continues on
				// the same line.
				ValError += "Mobile No is required.....!";
            }

			// Job
			int ioccup = (int)PickerDatas_Occupation.FirstOrDefault(x => x.occupation.Equals(PicOccupation.Items[PicOccupation.SelectedIndex])).occuid;
			if (InitData.UserType != 0 && ioccup == 3)
			{
				if (string.IsNullOrEmpty(JobCompany.Text) || string.IsNullOrEmpty(JobDesignation.Text))
				{
					chkError = true;
					ValError += AppResources.Resources.ERRJobsData + "\n";
				}
			}
			if (STK_ResidentType.IsVisible)
			{
				if (PicResidentType.SelectedIndex<0)
                {
					chkError = true;
					ValError += AppResources.Resources.ResidentType + " Required.";
                }
			}
			// Inlaw Data
			switch (imstatus)
			{
				case 0:
					if (ichkrelation == 6 || ichkrelation == 8 || ichkrelation == 10)
					{
						if (string.IsNullOrEmpty(inlaw_native.Text) || string.IsNullOrEmpty(husbandname.Text)
						|| inlaw_native.Text.Length < 3 || husbandname.Text.Length < 3)
						{
							chkError = true;
							ValError += AppResources.Resources.ERRInLawData + "\n";
						}
					}
					break;
			}
			// business Data Validate
			if (isBusiness)
			{
				if (PicCategory.SelectedIndex < 0 )
				{
					chkError = true;
					ValError += "Select Business Category\n";
				}

				if (PicBusinessCity.SelectedIndex <0)
				{
					chkError = true;
					ValError += "Select Business City\n";
				}

				if (string.IsNullOrEmpty(businessname.Text) )
				{
					chkError = true;
					businessname.BackgroundColor = Color.Red;
					businessname.TextColor = Color.White;
				}

				if (string.IsNullOrEmpty(description.Text) || description.Text.Length < 10)
				{
					chkError = true;
					description.BackgroundColor = Color.Red;
					description.TextColor = Color.White;
				}

				if (string.IsNullOrEmpty(businessaddress.Text) || businessaddress.Text.Length < 10)
				{
					chkError = true;
					businessaddress.BackgroundColor = Color.Red;
					businessaddress.TextColor = Color.White;
				}

				if (string.IsNullOrEmpty(businessarea.Text) || businessarea.Text.Length < 3)
				{
					chkError = true;
					businessarea.BackgroundColor = Color.Red;
					businessarea.TextColor = Color.White;
				}
				// A zero in either coordinate opens the business location picker and returns
				// before any alert, so messages collected so far are not shown.
				if (bLatitude == 0 || bLongitude == 0)
				{
					chkError = true;
					GetBusinessLocation();
					return;
				}
			}

			if (chkError == false)
			{
				// The home location is required only when every other check passed, and only for
				// the logged-in user's own record or a blood donor. Only the longitude is tested,
				// and the map opens without showing the alert.
				if (InitData.LoginID == mID ||ChkDonateBlood.IsChecked)
				{
					if (mLongitude == 0)
					{
						chkError = true;
						ValError += AppResources.Resources.HomeLocationError + "\n";
						// go to Map
						GetHomeLocation(isForce:(true));
						return;
					}
				}
					
			}
			//  for OTP

			if (isMain && ValError =="" && mOTP !="")
            {
				if (txtOTP.Text == "" || mOTP != txtOTP.Text)
                {
					chkError = true;
					Cont_OTP.IsVisible = true;
				}
            }
			if (chkError == false)
			{
				AddUpdateData();
			}
			else
			{
				if (ValError != "")
				{
					await DisplayAlert("Error", ValError, AppResources.Resources.Ok);

				}
				else return;
			}

		}
	}
}
