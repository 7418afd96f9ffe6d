/*
 * Builds the row template for the events list in code. Each row is a ViewCell holding a SwipeView,
 * with two action items on each side over a grid of four stacked labels. All label text and each
 * swipe item's visibility are bound by property name to the row's bound item. Handlers elsewhere
 * in the partial class react to the swipe items and to the cell appearing.
 */
using Community.Models;
using Community.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Events
{
    public partial class Events : ContentPage
    {
        /// <summary>
        /// Each call creates new views and subscribes the page's handlers again, so rows share only
        /// those handler methods.
        /// </summary>
        private ViewCell CreateEventCell()
        {
            var openItem = new SwipeItem
            {
                Text = "Open",
                BackgroundColor = Color.Red,
                StyleId = "SW_Open"
            };
            openItem.Invoked += SWP_Open_Invoked;
            // If the bound item has no showopen property, the binding fails quietly and the item
            // keeps its default visibility.
            openItem.SetBinding(SwipeItem.IsVisibleProperty, "showopen");

            var showQrItem = new SwipeItem
            {
                Text = "Show QR",
                BackgroundColor = Color.Red,
                StyleId = "SW_ShowQRCode"
            };
            showQrItem.Invoked += SW_ShowQRCode_Invoked;
            showQrItem.SetBinding(SwipeItem.IsVisibleProperty, "showqrcode");

            // Reveal mode leaves the items shown after a swipe until the user taps one or
            // dismisses them.
            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(openItem);
            rightItems.Add(showQrItem);

            var editItem = new SwipeItem
            {
                Text = "Edit",
                BackgroundColor = Color.Red,
                StyleId = "SWP_Edit"
            };
            editItem.Invoked += SWP_Edit_Invoked;
            editItem.SetBinding(SwipeItem.IsVisibleProperty, "isedit");

            // This item has no Invoked handler, so it acts as a count display whose text comes
            // from presentcount.
            var countsItem = new SwipeItem
            {
                BackgroundColor = Color.Blue,
                StyleId = "SWP_Counts"
            };
            countsItem.SetBinding(MenuItem.TextProperty, "presentcount");
            countsItem.SetBinding(SwipeItem.IsVisibleProperty, "showcounts");

            var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
            leftItems.Add(editItem);
            leftItems.Add(countsItem);

            var eventDateLabel = new Label();
            // The format gives a two-digit day, an abbreviated month name from the current
            // culture, and a four-digit year.
            eventDateLabel.SetBinding(Label.TextProperty, new Binding("eventdate", stringFormat: "{0:dd-MMM-yyyy}"));
            // As a dynamic resource, the style follows later changes to the ListViewContentDetails
            // entry.
            eventDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var notesLabel = new Label { VerticalOptions = LayoutOptions.Center };
            notesLabel.SetBinding(Label.TextProperty, "notes");
            notesLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var paxCountLabel = new Label();
            paxCountLabel.SetBinding(Label.TextProperty, "_paxcount");
            paxCountLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var endDateLabel = new Label();
            endDateLabel.SetBinding(Label.TextProperty, "_enddate");
            endDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(5, 5, 0, 5)
            };
            Grid.SetRow(details, 0);
            Grid.SetColumn(details, 0);
            details.Children.Add(eventDateLabel);
            details.Children.Add(notesLabel);
            details.Children.Add(paxCountLabel);
            details.Children.Add(endDateLabel);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // With only one column, ten star units take the full width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            grid.Children.Add(details);

            var swipeView = new SwipeView
            {
                RightItems = rightItems,
                LeftItems = leftItems,
                Content = grid
            };

            var cell = new ViewCell { View = swipeView };
            // Cell_Appearing runs whenever this row is about to come into view.
            cell.Appearing += Cell_Appearing;
            return cell;
        }
    }
}
