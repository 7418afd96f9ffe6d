/*
 * Builds the header cell for each group in the meetings list: the group's name and its count sit
 * side by side above an underline, inside a ViewCell with a fixed height. Styles are set as
 * dynamic resources, so they follow later changes to the resource dictionaries.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using MapSpan = Xamarin.Forms.Maps.MapSpan;
using Pin = Xamarin.Forms.Maps.Pin;
using Map = Xamarin.Forms.Maps.Map;
using Position = Xamarin.Forms.Maps.Position;
using Plugin.Media;
using System.Net.Http;
using ZXing.Net.Mobile.Forms;
using Plugin.Media.Abstractions;
using System.Dynamic;
using Newtonsoft.Json;
using Community.Models;
using Plugin.FirebasePushNotification;
using ZXing;
using ZXing.QrCode;

namespace Community.Views
{
    public partial class Meetings : ContentPage
    {
        private DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory lambda runs again for each header created, so every group gets its own
            // labels and layouts.
            return new DataTemplate(() =>
            {
                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "NativeName");
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewHeaderLabel");

                var countLabel = new Label();
                // For a NativeCount of 5 the label shows " - ( 5 )", placed 2 units after the
                // name.
                countLabel.SetBinding(Label.TextProperty, "NativeCount", stringFormat: " - ( {0} )");
                countLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewHeaderLabel");

                var titleLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 2d
                };
                titleLayout.Children.Add(nameLabel);
                titleLayout.Children.Add(countLabel);

                // This layout has no children, so how it looks comes only from the
                // GroupRowUnderLine style.
                var underLine = new StackLayout();
                underLine.SetDynamicResource(VisualElement.StyleProperty, "GroupRowUnderLine");

                var headerLayout = new StackLayout();
                headerLayout.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");
                headerLayout.Children.Add(titleLayout);
                headerLayout.Children.Add(underLine);

                return new ViewCell
                {
                    Height = 30d,
                    View = headerLayout
                };
            });
        }
    }
}
