/*
 * Builds the list's group-header template: a styled row showing the group's CommunityName above an
 * underline bar, wrapped in a 30-unit-high ViewCell.
 */
using System.Net.Http;
using System.Net.NetworkInformation;
using Community.Controls;
using Community.Helpers;
using Community.Models;
using Community.Services;
using Newtonsoft.Json;
using Plugin.FirebasePushNotification;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Maps;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class UpdatedRecord : ContentPage
    {
        private static DataTemplate CreateGroupHeaderTemplate()
        {
            // The factory runs for each header the list creates, so every header gets its own
            // views instead of sharing one instance.
            return new DataTemplate(() =>
            {
                var header = new StackLayout();
                // Dynamic resources resolve the style by key at runtime and re-apply it if that
                // resource entry is replaced.
                header.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");

                var communityName = new Label();
                // The path resolves against each header's binding context, the group object.
                communityName.SetBinding(Label.TextProperty, "CommunityName");
                communityName.SetDynamicResource(VisualElement.StyleProperty, "ListViewHeaderLabel");
                header.Children.Add(communityName);

                // This child has no content; only its style makes it visible as an underline.
                var underLine = new StackLayout();
                underLine.SetDynamicResource(VisualElement.StyleProperty, "GroupRowUnderLine");
                header.Children.Add(underLine);

                return new ViewCell
                {
                    Height = 30d,
                    View = header
                };
            });
        }
    }
}
