
/*
 * Builds the row template for the member list and handles the row's two swipe actions. Each row
 * shows a member's name with native place and city below it, inside a swipe view with Accept
 * revealed from the left and Delete from the right. Cell_Appearing copies the row's bound member
 * onto both swipe items each time the row appears, so the two handlers can read the member
 * straight from the invoked item. Accept opens an edit page for that member after a short delay.
 * Delete removes the member from the database and from the list, and leaves the page once no
 * members remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace Community.Views.MassWedding
{
    public partial class MassWeddingMst : ContentPage
    {
        /// <summary>
        /// The factory runs once per created cell, so each row gets its own swipe items and its own
        /// handler subscriptions.
        /// </summary>
        private DataTemplate CreateMemberTemplate()
        {
            return new DataTemplate(() =>
            {
                ViewCell cell = new ViewCell();
                // Each time a row appears, that row's item is passed on to the row's swipe items.
                cell.Appearing += Cell_Appearing;

                SwipeItem acceptItem = new SwipeItem
                {
                    StyleId = "SWP_Accept",
                    Text = "Accept",
                    BackgroundColor = Color.Red
                };
                acceptItem.Invoked += SWP_Accept_Invoked;
                // Reveal mode slides the item into view next to the content and waits for a tap,
                // rather than running the action as soon as the swipe completes.
                SwipeItems leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
                leftItems.Add(acceptItem);

                SwipeItem deleteItem = new SwipeItem
                {
                    StyleId = "SWP_Delete",
                    Text = "Delete",
                    BackgroundColor = Color.Red
                };
                deleteItem.Invoked += SWP_Delete_Invoked;
                SwipeItems rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
                rightItems.Add(deleteItem);

                Grid grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // With a single column, the star weight of 10 still takes the full row width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

                StackLayout outerStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Margin = new Thickness(5, 5, 0, 5)
                };
                Grid.SetRow(outerStack, 0);
                Grid.SetColumn(outerStack, 0);

                Label nameLabel = new Label { VerticalOptions = LayoutOptions.Center };
                nameLabel.SetBinding(Label.TextProperty, "membername");
                // The style is looked up by resource key, so it follows later changes to that
                // resource; the font size set next is a local value and takes precedence over the
                // style's.
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");
                nameLabel.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
                outerStack.Children.Add(nameLabel);

                StackLayout detailStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };

                Label nativeLabel = new Label();
                // The bound value is placed into the format, so a native name N shows as "Native :
                // N".
                nativeLabel.SetBinding(Label.TextProperty, new Binding("nativename", stringFormat: "Native : {0}"));
                nativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                nativeLabel.Margin = new Thickness(5, 0, 0, 0);
                nativeLabel.TextColor = Color.Gray;
                detailStack.Children.Add(nativeLabel);

                Label cityLabel = new Label();
                cityLabel.SetBinding(Label.TextProperty, new Binding("cityname", stringFormat: "City : {0}"));
                cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                cityLabel.Margin = new Thickness(5, 0, 0, 0);
                cityLabel.TextColor = Color.Gray;
                detailStack.Children.Add(cityLabel);

                outerStack.Children.Add(detailStack);
                grid.Children.Add(outerStack);

                SwipeView swipeView = new SwipeView
                {
                    LeftItems = leftItems,
                    RightItems = rightItems,
                    Content = grid
                };
                cell.View = swipeView;
                return cell;
            });
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell cell = (ViewCell)sender;
            // Rows whose view is not a SwipeView are left untouched; OfType keeps only SwipeItem
            // entries from the combined left and right collections.
            if (cell.View is SwipeView swipeView)
                foreach (SwipeItem item in swipeView.LeftItems.Concat(swipeView.RightItems).OfType<SwipeItem>())
                    item.BindingContext = cell.BindingContext;
        }

        private void SWP_Accept_Invoked(object sender, EventArgs e)
        {
            MemberClass member = ((SwipeItem)sender).BindingContext as MemberClass;
            // The delay and the push run on a pool thread, so the navigation has to be marshalled
            // back to the main thread; the page opens about 500 ms after the tap.
            Task.Run(async () =>
            {
                await Task.Delay(500);
                await Device.InvokeOnMainThreadAsync(() => this.Navigation.PushAsync(new MassWeddingEdit(member)));
            }
            );
        }
        public void SWP_Delete_Invoked(object sender, System.EventArgs e)
        {
            try
            {
                MemberClass member = ((SwipeItem)sender).BindingContext as MemberClass;
                // A swipe item with no member bound to it makes the delete a silent no-op.
                if (member == null)
                    return;
                // The database row is deleted before the in-memory entry, so a throw here leaves
                // the list as it was and falls through to the catch.
                DBSERVICE.deleteMember_Data(member.memberregno);
                memberClassList.Remove(member);
                massWeddingLstVw.IsRefreshing = false;
                // Removing the last member pops this page; the pop is not awaited.
                if (memberClassList.Count <= 0)
                    Navigation.PopAsync();
            }
            catch
            {
                // Any exception is swallowed, and only the list's refresh indicator is cleared.
                massWeddingLstVw.IsRefreshing = false;
            }
        }
    }
}
