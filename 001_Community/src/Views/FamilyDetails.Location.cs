/*
 * Code-behind for the family details page: it moves the current person into another family and
 * lets the user pick home and business coordinates. The move handler turns the picker's chosen
 * name into a family id and posts it with the person id. It then reloads the page and shows the
 * server's reply. Both location methods open a map popup and keep the returned coordinates in page
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Community.Views
{
    public partial class FamilyDetails : ContentPage
    {
        private async void BtnSaveNewFamily_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The overlay covers the page until the request ends; the catch block hides it
                // again on failure.
                overlay.IsVisible = true;

                // The picker holds member names, so the id comes from the first family record
                // whose membername equals the selected text; with no match or no selection this
                // throws and the catch shows the message.
                int selFmlyid = (int)PickerDatas_FamilyMst.Where(x => x.membername.Equals(PicNewFamily.Items[PicNewFamily.SelectedIndex])).FirstOrDefault().familyid;
                FormUrlEncodedContent formContent = new FormUrlEncodedContent(new[]
                {
                new KeyValuePair<string, string>("personid", mID.ToString()),
                new KeyValuePair<string, string>("familyid", selFmlyid.ToString()),
                });

                var client = new HttpClient();
                var response = await client.PostAsync(InitData.URL + "familydetails/" + "MoveToAnotherFamily", formContent);

                // The response body is shown as-is, whatever the HTTP status.
                string result = await response.Content.ReadAsStringAsync();

                // Data is reloaded before the alert so the page already reflects the move.
                LoadData();
                overlay.IsVisible = false;

                await DisplayAlert("", result, "Ok");
                Move_Data.IsVisible = false;
            }
            catch (Exception ex)
            {
                IsBusy = false;
                overlay.IsVisible = false;
                await DisplayAlert("Error", ex.Message, "Close");
            }
        }
        private async void GetHomeLocation(bool isForce = true)
        {
            View_Maps.IsVisible = true;
            // The popup starts at the current home coordinates, and View_Maps stays visible while
            // it is open.
            var result = await Navigation.ShowPopupAsync(new SetGeoLoc(Community.AppResources.Resources.SelectHomeLocation,mLatitude,mLongitude));
            View_Maps.IsVisible = false;
            Community.Models.ModelGeoLocation modelGeoLocation = (Community.Models.ModelGeoLocation)result;
            // A null result (popup dismissed) leaves the stored coordinates unchanged.
            if (modelGeoLocation == null)
                return;

            mLatitude = modelGeoLocation.Latitude;
            mLongitude = modelGeoLocation.Longitude;
            LBLLatiLong.Text = $"{Community.AppResources.Resources.Latitude}: {mLatitude}, {Community.AppResources.Resources.Longitude}: {mLongitude}";
        }
        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            GetHomeLocation();
        }

        private void IMGBusinessMap_Clicked(object sender, EventArgs e)
        {
            GetBusinessLocation();
        }
        private async void GetBusinessLocation()
        {
            View_Maps.IsVisible = true;
            // This popup also starts at the home coordinates.
            var result = await Navigation.ShowPopupAsync(new SetGeoLoc(Community.AppResources.Resources.SelectBusinessLocation, mLatitude, mLongitude));
            View_Maps.IsVisible = false;
            Community.Models.ModelGeoLocation modelGeoLocation = (Community.Models.ModelGeoLocation)result;
            if (modelGeoLocation == null)
                return;
            // Only the fields are updated; no label shows the business location.
            bLatitude = modelGeoLocation.Latitude;
            bLongitude = modelGeoLocation.Longitude;

        }
    }
}
