/*
 * Builds in code the list cell for one community row. The cell is a SwipeView whose left side
 * reveals an edit action and whose right side reveals info, notification and new-signup actions,
 * around a two-column grid of bound labels and an arrow image. Each swipe item is registered in
 * the cell's own name scope and wired to a handler on the page. The background color, every label
 * text and the visibility of three items come from bindings to the row's item, so that item must
 * expose properties such as isEditVisible and isAdmin.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class ChangeCommunity : ContentPage
    {
        private ViewCell CreateCommunityCell()
        {
            var cell = new ViewCell();
            // Each cell gets its own NameScope, so every row can register the same names, such as
            // "SWP_Edit", without colliding with other rows.
            INameScope nameScope = new NameScope();
            NameScope.SetNameScope(cell, nameScope);
            // The page's handler is called whenever the row is given a different item.
            cell.BindingContextChanged += OnBindingContextChanged;

            var editItem = new SwipeItem { Text = "Edit", BackgroundColor = Color.Red, StyleId = "SWP_Edit" };
            nameScope.RegisterName("SWP_Edit", editItem);
            editItem.Invoked += SWP_Edit_Invoked;
            // Visibility follows the item's isEditVisible. If the property is missing, the binding
            // leaves IsVisible at its default of true.
            editItem.SetBinding(SwipeItem.IsVisibleProperty, "isEditVisible");
            // Reveal mode keeps the items open after a swipe, and an item runs only when it is
            // tapped.
            var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
            leftItems.Add(editItem);

            var infoItem = new SwipeItem { Text = "Info", BackgroundColor = Color.Red, StyleId = "SWP_Info" };
            nameScope.RegisterName("SWP_Info", infoItem);
            infoItem.Invoked += SWP_Info_Invoked;

            var notificationItem = new SwipeItem { Text = "Notification", BackgroundColor = Color.Red, StyleId = "SWP_Notification" };
            nameScope.RegisterName("SWP_Notification", notificationItem);
            notificationItem.Invoked += SWP_Notification_Invoked;
            // This item is bound to the same flag as the edit item, so the two show and hide
            // together.
            notificationItem.SetBinding(SwipeItem.IsVisibleProperty, "isEditVisible");

            var newSignupItem = new SwipeItem { Text = "View New", BackgroundColor = Color.Red, StyleId = "SWP_NewSignup" };
            nameScope.RegisterName("SWP_NewSignup", newSignupItem);
            newSignupItem.Invoked += SWP_NewSignup_Invoked;
            // Only rows whose item reports isAdmin as true show this action.
            newSignupItem.SetBinding(SwipeItem.IsVisibleProperty, "isAdmin");

            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(infoItem);
            rightItems.Add(notificationItem);
            rightItems.Add(newSignupItem);

            var grid = new Grid();
            grid.SetBinding(VisualElement.BackgroundColorProperty, "BackGrdClr");
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths of 9.5 and 0.5 split the row 95 to 5. On a 400-unit row, the text gets
            // 380 units and the arrow gets 20.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(9.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(0.5, GridUnitType.Star) });

            var content = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(5, 5, 0, 5)
            };
            Grid.SetRow(content, 0);
            Grid.SetColumn(content, 0);

            var nameLabel = new Label { VerticalOptions = LayoutOptions.Center, LineBreakMode = LineBreakMode.TailTruncation };
            nameLabel.SetBinding(Label.TextProperty, "communityname");
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");
            content.Children.Add(nameLabel);

            var details = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalOptions = LayoutOptions.Center
            };

            var aliasLabel = new Label { VerticalOptions = LayoutOptions.Center };
            aliasLabel.SetBinding(Label.TextProperty, "communityalias");
            aliasLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            // This is a local value, so this label's size and boldness win over whatever the
            // dynamic style sets.
            aliasLabel.FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
            aliasLabel.FontAttributes = FontAttributes.Bold;
            details.Children.Add(aliasLabel);

            var familiesLabel = new Label { VerticalOptions = LayoutOptions.Center };
            // The bound family count is placed after a fixed prefix in the format string. A value
            // of 12 shows the prefix followed by 12.
            familiesLabel.SetBinding(Label.TextProperty, "familys", stringFormat: "કુટુંબ : {0}");
            familiesLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(familiesLabel);

            var populationLabel = new Label { VerticalOptions = LayoutOptions.Center };
            populationLabel.SetBinding(Label.TextProperty, "population", stringFormat: "વસ્તી : {0}");
            populationLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(populationLabel);

            content.Children.Add(details);
            grid.Children.Add(content);

            var arrow = new Image();
            Grid.SetRow(arrow, 0);
            Grid.SetColumn(arrow, 1);
            arrow.SetDynamicResource(VisualElement.StyleProperty, "ListViewRightArrow");
            grid.Children.Add(arrow);

            // Swiping the grid reveals the item sets on either side.
            var swipeView = new SwipeView
            {
                LeftItems = leftItems,
                RightItems = rightItems,
                Content = grid
            };
            cell.View = swipeView;
            return cell;
        }
    }
}
