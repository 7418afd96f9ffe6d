/*
 * Builds, in code, the visual cell for one row of a list of member records, with each cell bound
 * to one row item through its BindingContext. The method wires swipe actions to a left set and a
 * right set and lays out a photo beside a column of detail rows. It wraps everything in a styled
 * frame and returns a fresh ViewCell each call. The cell carries its own name scope so that its
 * swipe items and update panel can be found by name. Visibility, text, images and background all
 * come from bindings to properties of the row item.
 */
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using System.Net.Http;
using Community.Views;

namespace Community.Views
{
    public partial class UpdatedRecord : ContentPage
    {
        /// <summary>
        /// Every binding path below is a property name on the row item and must match it exactly; a
        /// misspelt path does not throw, it just leaves the control empty or at its default. Each
        /// call builds a new control tree, so no control is shared between rows.
        /// </summary>
        private ViewCell CreateRecordCell()
        {
            // Swipe actions
            var editItem = new SwipeItem
            {
                Text = "Edit",
                BackgroundColor = Color.Red,
                StyleId = "SWP_Edit"
            };
            // The Invoked handler runs when the swipe completes; like the other bindings, the
            // isedit binding on this item resolves against the row item.
            editItem.Invoked += SWP_Edit_Invoked;
            // When isedit is false the only left item is hidden, so swiping right on that row
            // offers no action.
            editItem.SetBinding(SwipeItem.IsVisibleProperty, "isedit");

            // Execute mode runs the item as soon as the swipe passes the threshold, with no tap
            // needed, so a full swipe edits immediately.
            var leftItems = new SwipeItems { Mode = SwipeMode.Execute };
            leftItems.Add(editItem);

            var setLocationItem = new SwipeItem
            {
                Text = "Set Home",
                BackgroundColor = Color.Red,
                StyleId = "SWP_SetLocation"
            };
            setLocationItem.Invoked += SWP_SetLocation_Invoked;
            setLocationItem.SetBinding(SwipeItem.IsVisibleProperty, "islocation");

            // Reveal mode only uncovers Set Home and waits for a tap, unlike the left side.
            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(setLocationItem);

            // Photo
            var photo = new Image { HeightRequest = 100d };
            // HeightRequest fixes the photo at 100 units high; its width comes from the grid
            // column it sits in.
            photo.SetBinding(Image.SourceProperty, "pImg");
            Grid.SetRow(photo, 0);
            Grid.SetColumn(photo, 0);

            // Name row
            var nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "membername");
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");

            var fullViewImage = new Image();
            fullViewImage.SetDynamicResource(VisualElement.StyleProperty, "Img_DoubleTrue");
            // This badge shows only when the row item's fullview is true, sitting right after the
            // name.
            fullViewImage.SetBinding(VisualElement.IsVisibleProperty, "fullview");

            var nameRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            nameRow.Children.Add(nameLabel);
            nameRow.Children.Add(fullViewImage);

            // Gender and marital status row
            var genderImage = new Image();
            // SetDynamicResource looks the style up by key in the app's resource dictionaries and
            // reapplies it if that resource is replaced later; an unknown key leaves the default
            // look.
            genderImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Gender");

            var genderLabel = new Label();
            genderLabel.SetBinding(Label.TextProperty, "_gendername");
            genderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var genderStack = new StackLayout { Spacing = 1d, Orientation = StackOrientation.Horizontal };
            genderStack.Children.Add(genderImage);
            genderStack.Children.Add(genderLabel);

            var statusImage = new Image();
            statusImage.SetDynamicResource(VisualElement.StyleProperty, "Img_MarriageStatus");

            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "_statusname");
            statusLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

            var statusStack = new StackLayout { Spacing = 1d, Orientation = StackOrientation.Horizontal };
            statusStack.Children.Add(statusImage);
            statusStack.Children.Add(statusLabel);

            var genderStatusRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5d };
            genderStatusRow.Children.Add(genderStack);
            genderStatusRow.Children.Add(statusStack);

            // In-law row
            var husbandLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                TextColor = Color.Red
            };
            husbandLabel.SetBinding(Label.TextProperty, "husbandname");

            var openBracketLabel = new Label { Text = " (" };
            openBracketLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var inlawNativeLabel = new Label();
            inlawNativeLabel.SetBinding(Label.TextProperty, "inlaw_native");
            inlawNativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            inlawNativeLabel.LineBreakMode = LineBreakMode.TailTruncation;

            var closeBracketLabel = new Label { Text = ")" };
            closeBracketLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var inlawRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 0d };
            // Binding visibility on the whole row hides the husband name and both bracket labels
            // together, so a hidden in-law entry never leaves a stray " ()".
            inlawRow.SetBinding(VisualElement.IsVisibleProperty, "view_inlaw_native");
            inlawRow.Children.Add(husbandLabel);
            inlawRow.Children.Add(openBracketLabel);
            inlawRow.Children.Add(inlawNativeLabel);
            inlawRow.Children.Add(closeBracketLabel);

            // Native place and city row
            var nativeImage = new Image();
            nativeImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Native");

            var nativeLabel = new Label();
            nativeLabel.SetBinding(Label.TextProperty, "_nativename");
            nativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            nativeLabel.LineBreakMode = LineBreakMode.TailTruncation;

            var homeImage = new Image();
            homeImage.SetDynamicResource(VisualElement.StyleProperty, "HomeLocation");

            var cityLabel = new Label();
            cityLabel.SetBinding(Label.TextProperty, "cityname");
            cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var placeRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            placeRow.Children.Add(nativeImage);
            placeRow.Children.Add(nativeLabel);
            placeRow.Children.Add(homeImage);
            placeRow.Children.Add(cityLabel);

            // Update info
            var updateCaption = new Label { Text = "Update : " };
            updateCaption.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var updateDateLabel = new Label();
            // The hh and tt specifiers give a 12-hour clock with an AM/PM marker, so a time of
            // 14:05 is shown as 02:05 PM after the day, short month name and four-digit year.
            updateDateLabel.SetBinding(Label.TextProperty, "update_dt", stringFormat: "{0:dd-MMM-yyyy hh:mm tt}");
            updateDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var updateDateRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            updateDateRow.Children.Add(updateCaption);
            updateDateRow.Children.Add(updateDateLabel);

            var byCaption = new Label { Text = "By : " };
            byCaption.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var updateByLabel = new Label();
            updateByLabel.SetBinding(Label.TextProperty, "updateby");
            updateByLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var updateByRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2d };
            updateByRow.Children.Add(byCaption);
            updateByRow.Children.Add(updateByLabel);

            var updateInfo = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 2d,
                StyleId = "STK_UpdateInfo"
            };
            // The update date and updater rows appear or vanish together with the row item's
            // updateinfo flag.
            updateInfo.SetBinding(VisualElement.IsVisibleProperty, "updateinfo");
            updateInfo.Children.Add(updateDateRow);
            updateInfo.Children.Add(updateByRow);

            // Details column
            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0d
            };
            Grid.SetRow(details, 0);
            Grid.SetColumn(details, 1);
            details.Children.Add(nameRow);
            details.Children.Add(genderStatusRow);
            details.Children.Add(inlawRow);
            details.Children.Add(placeRow);
            details.Children.Add(updateInfo);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // The star widths split the row 2 to 8 between the two columns: in a 400-unit-wide
            // cell the photo column gets 80 and the details column 320.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            grid.Children.Add(photo);
            grid.Children.Add(details);

            var frame = new Frame();
            frame.SetDynamicResource(VisualElement.StyleProperty, "ListViewFrame");
            // A locally set binding outranks setters from the ListViewFrame style, so BackClr
            // decides each row's background even if the style sets one.
            frame.SetBinding(VisualElement.BackgroundColorProperty, "BackClr");
            frame.Content = grid;

            var swipeView = new SwipeView
            {
                LeftItems = leftItems,
                RightItems = rightItems,
                Content = frame
            };

            // The swipe view is the cell's whole content, so the swipe gestures act on the full
            // row.
            var cell = new ViewCell { View = swipeView };

            // A new scope per cell keeps the three registered names unique within that cell.
            // Registering the same name twice in one scope throws, and one shared scope would fail
            // on the second row.
            var nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            ((INameScope)nameScope).RegisterName("SWP_Edit", editItem);
            ((INameScope)nameScope).RegisterName("SWP_SetLocation", setLocationItem);
            ((INameScope)nameScope).RegisterName("STK_UpdateInfo", updateInfo);

            // Returning a fully built cell lets each row get its own independent tree of controls
            // and bindings.
            return cell;
        }
    }
}
