/*
 * Builds, in code, the row template for a list of users. Each row is a ViewCell holding a
 * SwipeView: swiping one side reveals four action items and swiping the other reveals three. The
 * swipe view's content is a grid of member details. Every displayed value and three of the swipe
 * items' visibility come from binding paths on the row's data item, so the bound objects must
 * expose those property names. Each swipe item carries a StyleId and its own Invoked handler.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Community.Views
{
    public partial class AppUsers : ContentPage
    {
        /// <summary>
        /// Each call builds new controls and subscribes the handlers again, so every row gets its
        /// own view tree rather than sharing one instance.
        /// </summary>
        private object CreateUserCell()
        {
            var familyItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_family.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_family"
            };
            familyItem.Invoked += SWP_family_Invoked;

            var callItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_call.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_Call"
            };
            callItem.Invoked += SWP_Call_Invoked;

            var whatsAppItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_whatsapp.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_WhatsApp"
            };
            whatsAppItem.Invoked += SWP_WhatsApp_Invoked;

            var loginItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_loginas.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_Login"
            };
            loginItem.Invoked += SWP_Login_Invoked;
            // Visibility follows the item's loginas value, so this item appears only on rows where
            // that value is true.
            loginItem.SetBinding(SwipeItem.IsVisibleProperty, "loginas");

            // Reveal mode leaves the items exposed after the swipe until the row is closed. Items
            // are shown in the order they are added.
            var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
            leftItems.Add(familyItem);
            leftItems.Add(callItem);
            leftItems.Add(whatsAppItem);
            leftItems.Add(loginItem);

            var notificationItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_notification.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_Notification"
            };
            notificationItem.Invoked += SWP_Notification_Invoked;

            var logoutItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_logout.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_Logout"
            };
            logoutItem.Invoked += SWP_Logout_Invoked;
            // The logout and bulk logout items bind to the same path, so on any row they are
            // either both shown or both hidden.
            logoutItem.SetBinding(SwipeItem.IsVisibleProperty, "logout");

            var bulkLogoutItem = new SwipeItem
            {
                IconImageSource = ImageSource.FromFile("icon_alllogout.png"),
                BackgroundColor = Color.Red,
                StyleId = "SWP_BulkLogout"
            };
            bulkLogoutItem.Invoked += SWP_BulkLogout_Invoked;
            bulkLogoutItem.SetBinding(SwipeItem.IsVisibleProperty, "logout");

            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(notificationItem);
            rightItems.Add(logoutItem);
            rightItems.Add(bulkLogoutItem);

            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "_membername");
            // A dynamic resource looks up the style by key in the resource hierarchy and reapplies
            // it if that resource is later replaced. If the key is missing, no style is applied.
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var fullViewImage = new Image();
            fullViewImage.SetDynamicResource(VisualElement.StyleProperty, "Img_DoubleTrue");
            // This marker image beside the name shows only when the item's fullview value is true.
            fullViewImage.SetBinding(VisualElement.IsVisibleProperty, "fullview");

            var nameRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };
            nameRow.Children.Add(nameLabel);
            nameRow.Children.Add(fullViewImage);

            var nativeLabel = new Label();
            // stringFormat puts fixed label text in front of the bound value. For example, a
            // cityname of "Rajkot" shows the city prefix followed by Rajkot.
            nativeLabel.SetBinding(Label.TextProperty, "nativename", stringFormat: "વતન : {0}");
            nativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var cityLabel = new Label { Margin = new Thickness(5, 0, 0, 0) };
            cityLabel.SetBinding(Label.TextProperty, "cityname", stringFormat: "નિવાસી સ્થળ : {0}");
            cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var placeRow = new StackLayout { Orientation = StackOrientation.Horizontal };
            placeRow.Children.Add(nativeLabel);
            placeRow.Children.Add(cityLabel);

            var loginTimeLabel = new Label();
            // The date pattern takes effect only when logintime is a DateTime. A string value is
            // shown unchanged.
            loginTimeLabel.SetBinding(Label.TextProperty, "logintime", stringFormat: "Last Login : {0:dd-MMM-yyyy HH:mm tt}");
            loginTimeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var mobileLabel = new Label();
            mobileLabel.SetBinding(Label.TextProperty, "fullmobileno", stringFormat: "Mo. {0}");
            mobileLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var deviceLabel = new Label();
            deviceLabel.SetBinding(Label.TextProperty, "deviceinfo", stringFormat: "Device : {0}");
            deviceLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var detailsPanel = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            detailsPanel.Children.Add(loginTimeLabel);
            detailsPanel.Children.Add(mobileLabel);
            detailsPanel.Children.Add(deviceLabel);

            var infoPanel = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 5, 0, 5),
                Spacing = 0
            };
            // Grid row and column are attached properties, so setting them before the panel is
            // added still places it in the first cell.
            Grid.SetRow(infoPanel, 0);
            Grid.SetColumn(infoPanel, 0);
            infoPanel.Children.Add(nameRow);
            infoPanel.Children.Add(placeRow);
            infoPanel.Children.Add(detailsPanel);

            // The user type sits alone in the narrow right column, vertically centred against the
            // taller info panel.
            var userTypeLabel = new Label { VerticalOptions = LayoutOptions.Center };
            Grid.SetRow(userTypeLabel, 0);
            Grid.SetColumn(userTypeLabel, 1);
            userTypeLabel.SetBinding(Label.TextProperty, "usertypename");
            userTypeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var grid = new Grid();
            // With only one row, its star height simply fills the cell's height.
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Star) });
            // The two star widths add up to 10, so the columns take 82% and 18% of the row width.
            // On a 400-unit row that is 328 and 72.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8.2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.8, GridUnitType.Star) });
            grid.Children.Add(infoPanel);
            grid.Children.Add(userTypeLabel);

            // The grid is the swipeable content, and the item sets stay hidden behind it until the
            // user swipes.
            var swipeView = new SwipeView
            {
                LeftItems = leftItems,
                RightItems = rightItems,
                Content = grid
            };

            var cell = new ViewCell { View = swipeView };
            // Appearing fires when the cell comes into view, and each cell created here gets its
            // own subscription.
            cell.Appearing += Cell_Appearing;
            return cell;
        }
    }
}
