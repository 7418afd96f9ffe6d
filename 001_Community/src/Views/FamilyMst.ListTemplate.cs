/*
 * Builds the row template for the ListDetail list and assigns it to ListDetail.ItemTemplate. Each
 * row is a ViewCell wrapping a SwipeView: swiping reveals Edit on the left and Move and Trash on
 * the right. The content is a grid showing the member's name, two detail values, the creation date
 * and creator, plus an arrow or a lock icon chosen from the item's isblocked value. The swipe
 * handlers and Cell_Appearing are page methods shared by every row.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class FamilyMst : ContentPage
    {
        void LoadDataTemplate()
        {
            // The factory lambda runs once for each row the list creates, so every row gets its
            // own swipe items, labels and images. The handlers attached inside are shared, and
            // each receives the specific SwipeItem or cell that raised the event as its sender.
            DataTemplate dataTemplate = new DataTemplate(() =>
            {

                SwipeItem swpresidentedit = new SwipeItem { Text = "Edit", BackgroundColor = Color.Red, StyleId = "SWP_Edit" };
                swpresidentedit.Invoked += SWP_Edit_Invoked;
                // Edit and Move both bind IsVisible to the row item's isEditVisible, so one flag
                // shows or hides both actions.
                swpresidentedit.SetBinding(SwipeItem.IsVisibleProperty, new Binding("isEditVisible"));

                SwipeItem swpresidentmove = new SwipeItem { Text = "Move", BackgroundColor = Color.Red, StyleId = "SWP_Move" };
                swpresidentmove.Invoked += SWP_Move_Invoked;
                swpresidentmove.SetBinding(SwipeItem.IsVisibleProperty, new Binding("isEditVisible"));

                SwipeItem swpresidenttra = new SwipeItem { Text = "Trash", BackgroundColor = Color.Red, StyleId = "SWP_Trash" };
                swpresidenttra.Invoked += SWP_Trash_Invoked;
                // Trash binds to a separate showtrash flag, so it can be visible while Edit and
                // Move are hidden, or the other way round.
                swpresidenttra.SetBinding(SwipeItem.IsVisibleProperty, new Binding("showtrash"));


                ViewCell viewCell = new ViewCell();
                // Cell_Appearing is attached per cell, so it fires each time a row is about to be
                // shown.
                viewCell.Appearing += Cell_Appearing;

                SwipeView swipelay = new SwipeView
                {
                };
                // Reveal mode leaves the swiped items open for a tap instead of invoking an action
                // as soon as the swipe ends.
                swipelay.LeftItems = new SwipeItems
                {
                    Mode = SwipeMode.Reveal
                };
                swipelay.LeftItems.Add(swpresidentedit);

                // Items are added in order, so Move comes before Trash on the right side.
                swipelay.RightItems = new SwipeItems
                {
                    Mode = SwipeMode.Reveal
                };
                swipelay.RightItems.Add(swpresidentmove);
                swipelay.RightItems.Add(swpresidenttra);

                #region Order Display

                // The single star row takes all of the row's height. The 9.5 and 0.5 star columns
                // split the width 95% to 5%, giving the text column nearly all the space and
                // leaving a narrow column for the icon.
                Grid grid = new Grid()
                {
                    RowDefinitions =
                    {
                        new RowDefinition { Height = new GridLength(40,GridUnitType.Star)  }
                    },
                    ColumnDefinitions =
                    {
                        new ColumnDefinition { Width = new GridLength(9.5,GridUnitType.Star)  },
                        new ColumnDefinition { Width = new GridLength(0.5,GridUnitType.Star)  },
                    }
                };

                // This vertical stack holds every text line and sits in column 0.
                StackLayout stackLayout11 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Margin = new Thickness(5, 5, 0, 5),
                };


                Label lblFamilyName = new Label()
                {
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                lblFamilyName.SetBinding(Label.TextProperty, new Binding("membername"));
                lblFamilyName.VerticalOptions = LayoutOptions.Center;
                lblFamilyName.SetDynamicResource(Label.StyleProperty, "ListViewContentTitle");

                stackLayout11.Children.Add(lblFamilyName);



                // The horizontal stack places the _counts and _point values side by side, 20 units
                // apart, under the name.
                StackLayout stackLayout12 = new StackLayout()
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 20,
                    Margin = new Thickness(5, 0, 0, 0),
                };

                Label lblorderno = new Label();
                lblorderno.SetBinding(Label.TextProperty, new Binding("_counts"));
                lblorderno.VerticalOptions = LayoutOptions.Center;
                lblorderno.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
                lblorderno.TextColor = Color.Gray;
                stackLayout12.Children.Add(lblorderno);

                Label lblorderdt = new Label();
                lblorderdt.SetBinding(Label.TextProperty, new Binding("_point"));
                lblorderdt.VerticalOptions = LayoutOptions.Center;
                lblorderdt.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
                lblorderdt.TextColor = Color.Gray;
                stackLayout12.Children.Add(lblorderdt);

                stackLayout11.Children.Add(stackLayout12);

                Label lblcompany = new Label();
                // HH gives a 24-hour hour while tt still appends AM or PM, so an afternoon time is
                // shown as, for example, "14:30 PM".
                lblcompany.SetBinding(Label.TextProperty, new Binding("createdate", stringFormat: "Start Dt. {0:dd-MMM-yyyy HH:mm tt}"));
                lblcompany.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
                lblcompany.Margin = new Thickness(5, 0, 0, 0);
                lblcompany.TextColor = Color.Gray;

                stackLayout11.Children.Add(lblcompany);

                Label lblehtercity = new Label();
                lblehtercity.SetBinding(Label.TextProperty, new Binding("createdby"));
                lblehtercity.SetDynamicResource(Label.StyleProperty, "ListViewContentDetails");
                lblehtercity.Margin = new Thickness(5, 0, 0, 0);
                lblehtercity.TextColor = Color.Gray;
                stackLayout11.Children.Add(lblehtercity);

                stackLayout11.SetValue(Grid.RowProperty, 0);
                stackLayout11.SetValue(Grid.ColumnProperty, 0);
                grid.Children.Add(stackLayout11);

                var imgSettings = new Image()
                {
                };
                // This trigger hides the arrow when the bound isblocked value matches "True".
                var rightarrow = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("isblocked"),
                    Value = "True",
                    Setters = {
                                                  new Setter {
                                                      Property = Image.IsVisibleProperty,
                                                      Value = false } }
                };

                // The arrow and the lock share the cell in column 1 and overlap. Their opposite
                // triggers make only one of them visible when isblocked matches either value.
                imgSettings.SetValue(Grid.RowProperty, 0);
                imgSettings.SetValue(Grid.ColumnProperty, 1);
                imgSettings.SetDynamicResource(Image.StyleProperty, "ListViewRightArrow");
                imgSettings.Triggers.Add(rightarrow);
                grid.Children.Add(imgSettings);
                var imgLock = new Image()
                {
                };
                // The lock is hidden when isblocked matches "False", so it shows only for blocked
                // items.
                var lockdata = new DataTrigger(typeof(Image))
                {
                    Binding = new Binding("isblocked"),
                    Value = "False",
                    Setters = {
                                                  new Setter {
                                                      Property = Image.IsVisibleProperty,
                                                      Value = false } }
                };

                imgLock.SetValue(Grid.RowProperty, 0);
                imgLock.SetValue(Grid.ColumnProperty, 1);
                imgLock.SetDynamicResource(Image.StyleProperty, "ListViewLock");
                imgLock.Triggers.Add(lockdata);
                grid.Children.Add(imgLock);

                // The grid becomes the swipeable content, so the swipe actions sit behind the
                // whole row.
                swipelay.Content = grid;
                #endregion

                viewCell.View = swipelay;

                return viewCell;
            }


            );

            // The template only takes effect once this assignment runs.
            ListDetail.ItemTemplate = dataTemplate;

        }
    }
}
