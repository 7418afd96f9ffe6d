/*
 * Builds the row cell for the GeoLocationRecords page entirely in code, without XAML. The cell is
 * a SwipeView with two swipe items on each side, each wired to its SWP_* handler. Its content is a
 * Frame holding nested stacks and grids whose text, visibility and background are bound by string
 * path to the row's binding context. Styles are attached with SetDynamicResource, so they are
 * looked up by key in the resource dictionaries when the cell is built and follow any later change
 * to those resources.
 */
using Community.Models;
using Plugin.FirebasePushNotification;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Screenshot;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Net.Mobile.Forms;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GeoLocationRecords : ContentPage
    {
        /// <summary>
        /// Each call builds a new control tree and new swipe items with their own handler
        /// subscriptions, so no control is shared between cells and every cell can be given a
        /// different row as its binding context.
        /// </summary>
        private ViewCell CreateRecordCell()
        {
            // StyleId is the only thing set here that tells the items apart apart from the icon,
            // so a handler shared between items could use it to find out which item fired; all
            // four items use a red background.
            var swpInfo = new SwipeItem
            {
                StyleId = "SWP_Info",
                IconImageSource = "icon_homelocation.png",
                BackgroundColor = Color.Red
            };
            // The handler gets this cell's SwipeItem as its sender; the subscription lasts as long
            // as the item does.
            swpInfo.Invoked += SWP_Info_Invoked;

            var swpWhatsApp = new SwipeItem
            {
                StyleId = "SWP_WhatsApp",
                IconImageSource = "icon_whatsapp.png",
                BackgroundColor = Color.Red
            };
            swpWhatsApp.Invoked += SWP_WhatsApp_Invoked;

            // This item shows text instead of an icon, unlike the other three.
            var swpClearGeo = new SwipeItem
            {
                StyleId = "SWP_ClearGeo",
                Text = "Remove Info",
                BackgroundColor = Color.Red
            };
            swpClearGeo.Invoked += SWP_ClearGeo_Invoked;

            var swpLogout = new SwipeItem
            {
                StyleId = "SWP_Logout",
                IconImageSource = "icon_logout.png",
                BackgroundColor = Color.Red
            };
            swpLogout.Invoked += SWP_Logout_Invoked;

            // Name, relation and marital details
            var nameLabel = new Label();
            // Binding paths are plain strings; if the row has no property with this exact name,
            // the binding fails without an exception and the label stays empty.
            nameLabel.SetBinding(Label.TextProperty, "membername");
            nameLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentTitle");

            var fullViewImage = new Image();
            fullViewImage.SetDynamicResource(Image.StyleProperty, "Img_DoubleTrue");
            // The image is shown only when the bound "fullview" value is true, so that property is
            // expected to be a bool.
            fullViewImage.SetBinding(Image.IsVisibleProperty, "fullview");

            var nameStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            nameStack.Children.Add(nameLabel);
            nameStack.Children.Add(fullViewImage);

            var genderImage = new Image();
            genderImage.SetDynamicResource(Image.StyleProperty, "Img_Gender");

            var genderLabel = new Label();
            genderLabel.SetBinding(Label.TextProperty, "gendername");
            genderLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentLabel");

            var relationLabel = new Label();
            // StringFormat wraps the bound value in parentheses, so a relation value of R is shown
            // as "( R )".
            relationLabel.SetBinding(Label.TextProperty, new Binding("relation", stringFormat: "( {0} )"));
            relationLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentLabel");

            var genderStack = new StackLayout { Spacing = 1, Orientation = StackOrientation.Horizontal };
            genderStack.Children.Add(genderImage);
            genderStack.Children.Add(genderLabel);
            genderStack.Children.Add(relationLabel);

            var statusImage = new Image();
            statusImage.SetDynamicResource(Image.StyleProperty, "Img_MarriageStatus");

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "statusname");
            statusLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentLabel");

            var occupationLabel = new Label();
            occupationLabel.SetBinding(Label.TextProperty, new Binding("occupation", stringFormat: "( {0} )"));
            occupationLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentLabel");

            var statusStack = new StackLayout { Spacing = 1, Orientation = StackOrientation.Horizontal };
            statusStack.Children.Add(statusImage);
            statusStack.Children.Add(statusLabel);
            statusStack.Children.Add(occupationLabel);

            // Puts the gender/relation group and the marital-status/occupation group side by side
            // on one line under the name.
            var detailsStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
            detailsStack.Children.Add(genderStack);
            detailsStack.Children.Add(statusStack);

            // In-law / native details
            var husbandLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Red
            };
            husbandLabel.SetBinding(Label.TextProperty, "husbandname");

            // The literal " (" and ")" labels sit around the bound in-law text; with Spacing 0 on
            // their parent they touch it, so H, N and the brackets read as "H (N)".
            var openLabel = new Label { Text = " (" };
            openLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var inlawLabel = new Label();
            inlawLabel.SetBinding(Label.TextProperty, "inlaw_native");
            inlawLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
            inlawLabel.LineBreakMode = LineBreakMode.TailTruncation;

            var closeLabel = new Label { Text = ")" };
            closeLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var inlawStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0 };
            // One bool hides or shows the whole row, that is the husband name, the brackets and
            // the in-law text together.
            inlawStack.SetBinding(StackLayout.IsVisibleProperty, "view_inlaw_native");
            inlawStack.Children.Add(husbandLabel);
            inlawStack.Children.Add(openLabel);
            inlawStack.Children.Add(inlawLabel);
            inlawStack.Children.Add(closeLabel);

            // Native place and home location
            var nativeImage = new Image();
            nativeImage.SetDynamicResource(Image.StyleProperty, "Img_Native");

            var nativeLabel = new Label();
            nativeLabel.SetBinding(Label.TextProperty, "nativename");
            nativeLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
            nativeLabel.LineBreakMode = LineBreakMode.TailTruncation;

            var homeImage = new Image();
            homeImage.SetDynamicResource(Image.StyleProperty, "HomeLocation");

            var cityLabel = new Label();
            cityLabel.SetBinding(Label.TextProperty, "cityname");
            cityLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
            cityLabel.TextColor = Color.Red;

            var nativeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center
            };
            // Grid.Row and Grid.Column are attached properties stored on the stack itself; they
            // only take effect once the stack is added to locationGrid further down.
            Grid.SetRow(nativeStack, 0);
            Grid.SetColumn(nativeStack, 0);
            nativeStack.Children.Add(nativeImage);
            nativeStack.Children.Add(nativeLabel);
            nativeStack.Children.Add(homeImage);
            nativeStack.Children.Add(cityLabel);

            var localityLabel = new Label();
            localityLabel.SetBinding(Label.TextProperty, "home_locality");
            localityLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var adminAreaLabel = new Label();
            // The leading comma in the format joins the pieces, so locality L, admin area A and
            // country C read as "L ,A ,C", with the gaps coming from Spacing 2.
            adminAreaLabel.SetBinding(Label.TextProperty, new Binding("home_adminarea", stringFormat: ",{0}"));
            adminAreaLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
            adminAreaLabel.TextColor = Color.Red;

            var countryLabel = new Label();
            countryLabel.SetBinding(Label.TextProperty, new Binding("home_countryname", stringFormat: ",{0}"));
            countryLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var homeStack = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(homeStack, 0);
            Grid.SetColumn(homeStack, 1);
            homeStack.Children.Add(localityLabel);
            homeStack.Children.Add(adminAreaLabel);
            homeStack.Children.Add(countryLabel);

            // The two columns are 5* each, so only their ratio matters: native place and home
            // location each get half the width.
            var locationGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };
            locationGrid.Children.Add(nativeStack);
            locationGrid.Children.Add(homeStack);

            // Update information
            var updateCaption = new Label { Text = "Update : " };
            updateCaption.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var updateDateLabel = new Label();
            // The format uses a day-month abbreviation-year date and a 12-hour clock (hh) with an
            // AM/PM designator (tt), so the bound value must be formattable as a DateTime for the
            // pattern to apply.
            updateDateLabel.SetBinding(Label.TextProperty, new Binding("update_dt", stringFormat: "{0:dd-MMM-yyyy hh:mm tt}"));
            updateDateLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var updateDateStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            updateDateStack.Children.Add(updateCaption);
            updateDateStack.Children.Add(updateDateLabel);

            var byCaption = new Label { Text = "By : " };
            byCaption.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var updateByLabel = new Label();
            updateByLabel.SetBinding(Label.TextProperty, "updateby");
            updateByLabel.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");

            var updateByStack = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            updateByStack.Children.Add(byCaption);
            updateByStack.Children.Add(updateByLabel);

            var updateInfoStack = new StackLayout
            {
                StyleId = "STK_UpdateInfo",
                Orientation = StackOrientation.Vertical,
                Spacing = 2
            };
            // The update date and the updater name are hidden together when the bound "updateinfo"
            // value is false.
            updateInfoStack.SetBinding(StackLayout.IsVisibleProperty, "updateinfo");
            updateInfoStack.Children.Add(updateDateStack);
            updateInfoStack.Children.Add(updateByStack);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            Grid.SetRow(contentStack, 0);
            Grid.SetColumn(contentStack, 0);
            // The order of these children sets the vertical order of the card: name, details,
            // in-law line, location grid, then update info.
            contentStack.Children.Add(nameStack);
            contentStack.Children.Add(detailsStack);
            contentStack.Children.Add(inlawStack);
            contentStack.Children.Add(locationGrid);
            contentStack.Children.Add(updateInfoStack);

            // A single 10* column fills the whole width, so contentStack takes all the horizontal
            // space inside the frame.
            var contentGrid = new Grid
            {
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions = { new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) } }
            };
            contentGrid.Children.Add(contentStack);

            var frame = new Frame();
            frame.SetDynamicResource(Frame.StyleProperty, "ListViewFrame");
            // A binding set directly on the Frame outranks any BackgroundColor setter in the
            // ListViewFrame style, so each row's BackClr decides its colour.
            frame.SetBinding(Frame.BackgroundColorProperty, "BackClr");
            frame.Content = contentGrid;

            // LeftItems appear when the user swipes from left to right, and RightItems when the
            // user swipes the other way.
            var swipeView = new SwipeView
            {
                LeftItems = new SwipeItems { swpInfo, swpWhatsApp },
                RightItems = new SwipeItems { swpClearGeo, swpLogout },
                Content = frame
            };
            // Reveal mode keeps the items on screen after the swipe until the user taps one or
            // closes the view; Execute mode would instead invoke the item as soon as the swipe
            // finishes.
            swipeView.LeftItems.Mode = SwipeMode.Reveal;
            swipeView.RightItems.Mode = SwipeMode.Reveal;

            // Wrapping the SwipeView in a ViewCell gives a ListView a cell it can use as a row.
            return new ViewCell { View = swipeView };
        }
    }
}
