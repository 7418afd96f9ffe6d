/*
 * Part of the near-me page. It finds the device position, centers the map on it, marks it with a
 * circle, and only then calls LoadData, after the coordinates are stored in the page fields
 * curLatitude and curLongitude. A nested collection type groups ClsPrivar records under a
 * community ID and name. A header template shows that name for each group through binding.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Community.AppResources;
using Community.Helpers;
using Community.Models;
using Community.Services;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Community.Views.NearMe
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MemberNearMe : ContentPage
    {
        #region Class 

        /// <summary>
        /// One group of records for a grouped list. The header template binds to CommunityName by
        /// name, so renaming that property leaves the header text empty.
        /// </summary>
        private class NearMeRecordGroup : ObservableCollection<ClsPrivar>
        {
            public decimal CommunityID { get; private set; }
            public string CommunityName { get; private set; }

            public NearMeRecordGroup(decimal communityid, string communityname)
            {
                CommunityID = communityid;
                CommunityName = communityname;
            }

            public NearMeRecordGroup(decimal communityid, string communityname, IEnumerable<ClsPrivar> source) : base(source)
            {
                CommunityID = communityid;
                CommunityName = communityname;
            }
        }

        #endregion
        private async void GetCurrentLocation()
        {
            // When GPS is reported unavailable, the settings screen is opened, but the location
            // request below still runs at once without waiting for the user.
            if (!InitData.isGPSAvailable)
            {
                DependencyService.Get<ILocSettings>().OpenSettings();
            }

            try
            {                
                var geolocation = await Xamarin.Essentials.Geolocation.GetLocationAsync(new Xamarin.Essentials.GeolocationRequest(Xamarin.Essentials.GeolocationAccuracy.High));
                if (geolocation != null)
                {
                    curLatitude = geolocation.Latitude;
                    curLongitude = geolocation.Longitude;

                    // The visible region has a 3000 m radius around the position, while the circle
                    // drawn below has only a 500 m radius.
                    MapSpan span = MapSpan.FromCenterAndRadius(new Position(geolocation.Latitude, geolocation.Longitude), Distance.FromMeters(3000));
                    myMaps.MoveToRegion(span);

                    Circle circle = new Circle
                    {
                        Center = new Position(geolocation.Latitude, geolocation.Longitude),
                        Radius = new Distance(500),
                        StrokeColor = Color.FromHex("#88FF0000"),
                        StrokeWidth = 1,
                        FillColor = Color.FromHex("#88FFC0CB"),
                    };
                    myMaps.MapElements.Add(circle);

                    // LoadData is reached only after a non-null position has been stored in
                    // curLatitude and curLongitude above.
                    LoadData();
                }
               
            }
            catch (Exception ex)
            {
                // Any failure of the request is only written to the console; the map is not moved
                // and LoadData is not called.
                Console.WriteLine("Error : " + ex.Message);
            }
        }

        private DataTemplate CreateGroupHeaderTemplate()
        {
            return new DataTemplate(() =>
            {
                var headerLabel = new Label();
                headerLabel.SetBinding(Label.TextProperty, "CommunityName");
                // Styles are looked up by key as dynamic resources, so they follow later changes
                // to those resources.
                headerLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewHeaderLabel");

                var underLine = new StackLayout();
                underLine.SetDynamicResource(VisualElement.StyleProperty, "GroupRowUnderLine");

                var header = new StackLayout();
                header.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");
                header.Children.Add(headerLabel);
                header.Children.Add(underLine);

                return new ViewCell
                {
                    Height = 30,
                    View = header,
                };
            });
        }
    }
}
