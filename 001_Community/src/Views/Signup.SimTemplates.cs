/*
 * Builds the Xamarin.Forms templates for a list of SIM cards on the signup page: a fixed prompt
 * label for the header and a view cell for each item. Each cell binds by property name, so the
 * listed objects must expose simindex, mobileno, carriername and countryiso, or that label stays
 * empty. Both factories are static and keep no state, so each call returns a new template.
 */
using Community.AppResources;
using Community.Helpers;
using Community.Models;
using Community.Controls;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Signup : ContentPage
    {

        #region Declaration

        private static string TokenKEY = "";

        private class ClassRefMobileNo
        {
            public int nativeid { get; set; }
            public int percityid { get; set; }
            public int personid { get; set; }
            public int communityid { get; set; }
        }

        private class ClassCommunityArea
        {
            public string communitygrouparea { get; set; }
        }

        private static string SMSCenter = "";
        #endregion



       

        #region Methods

        private static DataTemplate CreateSimHeaderTemplate()
        {
            return new DataTemplate(() => new Label { Text = "Select Your Registered Mobile No" });
        }

        private static DataTemplate CreateSimDetailTemplate()
        {
            // The lambda runs once per displayed row, so each row gets its own grid and controls.
            return new DataTemplate(() =>
            {
                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // The fixed 64-unit column holds the SIM icon, and the star column gives the rest
                // of the row width to the text details.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(64) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var simLayout = new AbsoluteLayout { Margin = new Thickness(5, 5, 0, 5) };
                simLayout.Children.Add(new Image { Source = "icon_simcard.png" });
                // This label sits in the same AbsoluteLayout as the icon, pushed 25 right and 10
                // down by its margin, so the index is drawn over the icon rather than beside it.
                var simIndex = new Label { Margin = new Thickness(25, 10, 0, 0), FontSize = 15 };
                simIndex.SetBinding(Label.TextProperty, "simindex");
                simLayout.Children.Add(simIndex);
                grid.Children.Add(simLayout, 0, 0);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    VerticalOptions = LayoutOptions.Center
                };
                details.Children.Add(CreateSimDetailLabel("mobileno", 20));
                details.Children.Add(CreateSimDetailLabel("carriername", 18));
                details.Children.Add(CreateSimDetailLabel("countryiso", 18));
                grid.Children.Add(details, 1, 0);

                return new ViewCell { View = grid };
            });
        }

        /// <summary>
        /// Only the binding path and font size differ between the three detail lines: the mobile
        /// number is set at 20, and carrier and country at 18.
        /// </summary>
        private static Label CreateSimDetailLabel(string path, double fontSize)
        {
            var label = new Label { VerticalTextAlignment = TextAlignment.Center, FontSize = fontSize };
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        #endregion
    }

}
