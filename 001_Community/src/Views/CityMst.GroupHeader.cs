/*
 * Builds the group header template for the city list on the CityMst page: each header is the
 * group's country name with a one-unit line beneath, styled through dynamic resources. A nested
 * data class holds three boolean flags and a list of ClassCountry entries.
 */
#pragma warning disable IDE1006 // Naming Styles
#pragma warning disable CA1416 // Validate platform compatibility
using System.Collections.Generic;
using System.Net.Http;
using Newtonsoft.Json;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;
namespace Community.Views
{
    public partial class CityMst : ContentPage
    {
        // create a data class
        class ClassMst
        {
            public bool isaddedit { get; set; }
            public bool nativeedit { get; set; }
            public bool isdelete { get; set; }
            public List<ClassCountry> countrys { get; set; }
        }

        // group header of the city list: country name with a thin line below
        private DataTemplate CreateCountryGroupHeaderTemplate()
        {
            // The factory runs for each header cell the list creates, so every group gets its own
            // StackLayout and Label rather than sharing one view instance.
            return new DataTemplate(() =>
            {
                var header = new StackLayout();
                header.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");

                var countryLabel = new Label();
                // The binding resolves against the group object, so that group must expose a
                // Country property or the label stays empty.
                countryLabel.SetBinding(Label.TextProperty, "Country");
                countryLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeaderLabel");
                header.Children.Add(countryLabel);

                var separator = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    HeightRequest = 1d
                };
                // HeightRequest 1 with this background colour draws the thin line under the
                // country name.
                separator.SetDynamicResource(VisualElement.BackgroundColorProperty, "DarkTextColor");
                separator.Margin = new Thickness(0d, 2d, 0d, 0d);
                header.Children.Add(separator);

                // The fixed height of 40 must fit the label, the 2-unit top margin and the 1-unit
                // line.
                return new ViewCell
                {
                    Height = 40d,
                    View = header
                };
            });
        }
    }
}
