/*
 * Builds the Xamarin.Forms templates for a list where the user picks a SIM: a header label, and
 * rows that show a SIM icon with its index drawn over it beside the mobile number, carrier name
 * and country ISO value. Each row binds by property name, so every item must expose simindex,
 * mobileno, carriername and countryiso. The two static strings start empty and are shared by all
 * Login instances.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Net.Http;
using Community.AppResources;
using Plugin.FirebasePushNotification;
using Community.Services;
using Community.Models;
using Xamarin.Essentials;
using Newtonsoft.Json;
using Firebase.Database;

namespace Community.Views
{
    public partial class Login : ContentPage
    {
        private static string CountryCode = "", TokenKEY = "";
        private static DataTemplate CreateSimDetailHeaderTemplate()
        {
            return new DataTemplate(() => new Label { Text = "Select Your Registered Mobile No" });
        }

        private static DataTemplate CreateSimDetailItemTemplate()
        {
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The first column is fixed at 64 units for the icon, and the star column gives
                // the text stack all the remaining width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var simLayout = new AbsoluteLayout { Margin = new Thickness(5, 5, 0, 5) };
                Grid.SetRow(simLayout, 0);
                Grid.SetColumn(simLayout, 0);
                simLayout.Children.Add(new Image { Source = "icon_simcard.png" });
                // Children added to an AbsoluteLayout without bounds sit at its origin, so this
                // margin moves the index onto the icon image.
                var simIndex = new Label { Margin = new Thickness(25, 10, 0, 0), FontSize = 15 };
                // Binding paths are plain strings, so a misspelled or renamed property leaves the
                // label empty instead of raising an error.
                simIndex.SetBinding(Label.TextProperty, "simindex");
                simLayout.Children.Add(simIndex);
                grid.Children.Add(simLayout);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetRow(details, 0);
                Grid.SetColumn(details, 1);

                var mobileNo = new Label { VerticalTextAlignment = TextAlignment.Center, FontSize = 20 };
                mobileNo.SetBinding(Label.TextProperty, "mobileno");
                details.Children.Add(mobileNo);

                var carrierName = new Label { VerticalTextAlignment = TextAlignment.Center, FontSize = 18 };
                carrierName.SetBinding(Label.TextProperty, "carriername");
                details.Children.Add(carrierName);

                var countryIso = new Label { VerticalTextAlignment = TextAlignment.Center, FontSize = 18 };
                countryIso.SetBinding(Label.TextProperty, "countryiso");
                details.Children.Add(countryIso);

                grid.Children.Add(details);
                // The grid is wrapped in a ViewCell because list item templates must produce a
                // Cell, not a bare View.
                return new ViewCell { View = grid };
            });
        }
    }
}
