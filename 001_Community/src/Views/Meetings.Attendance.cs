/*
 * Handles attendance and location actions for the Meetings page. A scanned QR value of type
 * PROFILEID is posted, with the current meeting id mID, to the server's meeting/addpresent
 * endpoint with bypassrule set, and the server's text reply is shown in an alert. The swipe items
 * copy the tapped meeting's id into mID before opening its QR code or present view, so later calls
 * act on that meeting. The location buttons open a map popup seeded with mLatitude and mLongitude
 * and write the chosen point back into those fields.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Plugin.Media.Abstractions;
using Community.Models;
using Community.Views;

using System;
using System.Net.Http;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using Xamarin.Forms.Xaml;
using Xamarin.CommunityToolkit.Extensions;
using Newtonsoft.Json;


namespace Community.Views
{
    public partial class Meetings : ContentPage
    {

        private async void QRCommands(string qrtype, string qrcode)
        {
            try
            {
                string webresult = "";

                // Only the PROFILEID type is acted on, and ToUpper makes the match
                // case-insensitive; any other type does nothing.
                if (qrtype.ToUpper() == "PROFILEID")
                {
                    // A non-numeric code makes int.Parse throw, which the outer catch absorbs, so
                    // the overlay never appears and nothing is shown.
                    int mProfileID = int.Parse(qrcode.ToString());

                    overlay.IsVisible = true;

                    try
                    {
                        //add the person to the meeting
                        var params3 = new FormUrlEncodedContent(new[]
                        {
                          new KeyValuePair<string, string>("personid", mProfileID.ToString()),
                          new KeyValuePair<string, string>("meetingid", mID),
                          new KeyValuePair<string, string>("bypassrule", "True"),
                        });
                        var client3 = new HttpClient();
                        HttpResponseMessage response3 = await client3.PostAsync(InitData.URL + "meeting/addpresent", params3);
                        webresult = await response3.Content.ReadAsStringAsync();
                    }
                    catch (Exception)
                    {
                    }

                    // The inner catch absorbs request failures, so the overlay is hidden on both
                    // success and failure.
                    overlay.IsVisible = false;

                    // webresult stays empty when the request failed, so in that case no alert is
                    // shown.
                    if (webresult != "")
                    {
                        await DisplayAlert("Information", webresult, "Ok");

                    }

                }
            }
            catch (Exception)
            {
            }
        }



        private void BTN_Location_Clicked(object sender, EventArgs e)
        {
            SetLocation();
        }



        private async void SetLocation(bool zoom= true)
        {
            View_Maps.IsVisible = true;

            var GeoPopup = new SetGeoLoc("Select Meeting Place", mLatitude, mLongitude);
            var result = await this.Navigation.ShowPopupAsync<object>(GeoPopup);

            View_Maps.IsVisible = false;

            ModelGeoLocation Answer = (ModelGeoLocation)result;

            // A popup closed without a choice returns null, which leaves the previous coordinates
            // in place.
            if (Answer == null)
                return;

            mLatitude = Answer.Latitude;
            mLongitude = Answer.Longitude;

        }



        private void SWP_ShowQR_Invoked(object sender, EventArgs e)
        {
            ModelMeetings item = (sender as SwipeItem).BindingContext as ModelMeetings;
            // mID is page-wide state that ShowQRCode and the QR attendance post both depend on.
            mID = item.meetingid;
            ShowQRCode();
        }

        private void SWP_Present_Invoked(object sender, EventArgs e)
        {
            ModelMeetings item = (sender as SwipeItem).BindingContext as ModelMeetings;
            mID = item.meetingid;
            PresentView();
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            SetLocation();
        }
    }
}
