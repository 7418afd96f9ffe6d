/*
 * Builds the list-row template for family members on the FamilyDetails page, entirely in code.
 * CreateMemberTemplate hands the framework a factory, and CreateMemberCell assembles each row: a
 * photo, the member name and two columns of icon-and-value details bound to the row's member, all
 * wrapped in a SwipeView. Swiping either way reveals action buttons whose visibility is bound to
 * per-member flags. CreateDetailRow and CreateDetailLabel share the binding and style setup for
 * the detail lines.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class FamilyDetails : ContentPage
    {
        /// <summary>
        /// The factory delegate is called for each cell the list needs, so every row gets its own
        /// controls and its own event subscriptions instead of sharing one view tree.
        /// </summary>
        private DataTemplate CreateMemberTemplate()
        {
            return new DataTemplate(CreateMemberCell);
        }

        private ViewCell CreateMemberCell()
        {
            var cell = new ViewCell();
            // Subscribed per cell, so Cell_Appearing receives the specific cell each time that row
            // appears.
            cell.Appearing += Cell_Appearing;

            // IsVisible bindings resolve against the member bound to this row, so each row offers
            // only the actions its own flags allow.
            var setMain = new SwipeItem { Text = "Set Main", BackgroundColor = Color.Red, StyleId = "SWP_setmain" };
            setMain.Invoked += SWP_setmain_Invoked;
            setMain.SetBinding(SwipeItem.IsVisibleProperty, "issetmain");

            var move = new SwipeItem { Text = "Move", BackgroundColor = Color.Red, StyleId = "SWP_move" };
            move.Invoked += SWP_move_Invoked;
            move.SetBinding(SwipeItem.IsVisibleProperty, "ismove");

            var seperate = new SwipeItem { Text = "Seperate", BackgroundColor = Color.Red, StyleId = "SWP_seperate" };
            seperate.Invoked += SWP_seperate_Invoked;
            seperate.SetBinding(SwipeItem.IsVisibleProperty, "isseperate");

            // Reveal mode uncovers the buttons and leaves them open for a tap; no action runs just
            // from the swipe itself.
            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(setMain);
            rightItems.Add(move);
            rightItems.Add(seperate);

            // Left-side actions, bound the same way as the right-side ones but to the addinfair
            // and showicard flags.
            var addInFair = new SwipeItem { Text = "Add in Fair", BackgroundColor = Color.Red, StyleId = "SWP_AddinFair" };
            addInFair.Invoked += SWP_AddinFair_Invoked;
            addInFair.SetBinding(SwipeItem.IsVisibleProperty, "addinfair");

            var iCard = new SwipeItem { Text = "ICard", BackgroundColor = Color.Red, StyleId = "SWP_ICard" };
            iCard.Invoked += SWP_ICard_Invoked;
            iCard.SetBinding(SwipeItem.IsVisibleProperty, "showicard");

            var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
            leftItems.Add(addInFair);
            leftItems.Add(iCard);

            // Star widths 1.5, 4 and 4.5 sum to 10, so the photo gets 15% of the width and the
            // detail columns 40% and 45%. Row 0 fits the name, and row 1, the only star row, takes
            // all remaining height whatever its weight of 40.
            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(40, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });

            var photo = new Image { HeightRequest = 100 };
            Grid.SetRow(photo, 0);
            Grid.SetColumn(photo, 0);
            // Spanning both rows keeps the photo beside the name and both detail columns.
            Grid.SetRowSpan(photo, 2);
            photo.SetBinding(Image.SourceProperty, "pImg");
            grid.Children.Add(photo);

            var name = new Label { Margin = new Thickness(5, 5, 0, 0) };
            Grid.SetRow(name, 0);
            Grid.SetColumn(name, 1);
            // The name spans both detail columns, so a long name has the full text width.
            Grid.SetColumnSpan(name, 2);
            name.SetBinding(Label.TextProperty, "membername");
            // A dynamic resource is looked up by key in the resources and re-applied if that
            // resource changes later.
            name.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            grid.Children.Add(name);

            var leftDetails = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 0, 0, 5)
            };
            Grid.SetRow(leftDetails, 1);
            Grid.SetColumn(leftDetails, 1);
            leftDetails.Children.Add(CreateDetailRow("Img_Education", "education", null));
            leftDetails.Children.Add(CreateDetailRow("Img_MarriageStatus", "_statusname", null));

            // Maternal home uses a localized text title instead of an icon; the ": {0}" format
            // puts a colon before the bound value.
            var maternalHome = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 5 };
            var maternalHomeTitle = new Label { Text = AppResources.Resources.MaternalHome };
            maternalHomeTitle.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            maternalHome.Children.Add(maternalHomeTitle);
            maternalHome.Children.Add(CreateDetailLabel("maternalhome", ": {0}"));
            leftDetails.Children.Add(maternalHome);
            grid.Children.Add(leftDetails);

            var rightDetails = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Margin = new Thickness(5, 5, 0, 5),
                Spacing = 0
            };
            Grid.SetRow(rightDetails, 1);
            Grid.SetColumn(rightDetails, 2);
            rightDetails.Children.Add(CreateDetailRow("Img_Gender", "_gendername", null));
            // Formats the birth date as two-digit day, abbreviated month name and four-digit year,
            // separated by hyphens.
            rightDetails.Children.Add(CreateDetailRow("Img_Birthdate", "dob", "{0:dd-MMM-yyyy}"));
            rightDetails.Children.Add(CreateDetailRow("MobileIcon", "_mobileno", null));
            grid.Children.Add(rightDetails);

            var swipeView = new SwipeView
            {
                RightItems = rightItems,
                LeftItems = leftItems,
                Content = grid
            };

            cell.View = swipeView;
            return cell;
        }

        /// <summary>
        /// The icon's appearance comes only from the style named by iconStyle; a null stringFormat
        /// shows the bound value unformatted.
        /// </summary>
        private StackLayout CreateDetailRow(string iconStyle, string path, string stringFormat)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            var icon = new Image();
            icon.SetDynamicResource(VisualElement.StyleProperty, iconStyle);
            row.Children.Add(icon);
            row.Children.Add(CreateDetailLabel(path, stringFormat));
            return row;
        }

        /// <summary>
        /// Every detail value uses the ListViewContentDetails style, matching the maternal-home
        /// title.
        /// </summary>
        private Label CreateDetailLabel(string path, string stringFormat)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
            label.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            return label;
        }
    }
}
