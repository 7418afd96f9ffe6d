using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Meetings : ContentPage
    {
        public Meetings ()
		{
			InitializeComponent ();

            // The template factory runs once per realized cell, so every row gets its own swipe
            // items and handlers; the handlers receive the item they were invoked on.
            this.ListViewProxy.ItemTemplate = new DataTemplate(() =>
            {
                SwipeItem SWP_Present = new SwipeItem();
                // StyleId gives each swipe item a fixed name that can identify it later, separate
                // from its display text.
                SWP_Present.StyleId = "SWP_Present";
                SwipeItem SWP_ShowQR = new SwipeItem();
                SWP_ShowQR.StyleId = "SWP_ShowQR";
                ViewCell NewMeeting_ViewCell = new ViewCell();
                // Appearing fires each time the cell comes on screen, including when a recycled
                // cell is reused, so its handler can run many times per row.
                NewMeeting_ViewCell.Appearing += Cell_Appearing;
                SwipeItems leftItems = new SwipeItems();
                // Reveal mode keeps the item open after the swipe until the user taps it, instead
                // of invoking it at the end of the swipe.
                leftItems.Mode = SwipeMode.Reveal;
                SWP_Present.Text = "Present";
                SWP_Present.BackgroundColor = Color.Red;
                SWP_Present.Invoked += SWP_Present_Invoked;
                leftItems.Add(SWP_Present);
                SwipeView SWP = new SwipeView();
                SWP.LeftItems = leftItems;
                SwipeItems rightItems = new SwipeItems();
                rightItems.Mode = SwipeMode.Reveal;
                SWP_ShowQR.Text = "QR Code";
                SWP_ShowQR.BackgroundColor = Color.Red;
                SWP_ShowQR.Invoked += SWP_ShowQR_Invoked;
                // The QR item is bound to the row's ismeetinglive, so the right swipe only offers
                // it while the meeting is live; when false the right side has no visible item.
                SWP_ShowQR.SetBinding(SwipeItem.IsVisibleProperty, "ismeetinglive");
                rightItems.Add(SWP_ShowQR);
                SWP.RightItems = rightItems;
                Grid grid = new Grid();
                // A single star row and column make the grid fill the cell; with one of each, the
                // star weights only matter if more rows or columns are added.
                grid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35*") });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10*") });

                Label titleLabel = new Label();
                titleLabel.SetBinding(Label.TextProperty, "meetingname");
                // A dynamic resource keeps the label restyled whenever the named style in the
                // resources changes.
                titleLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");

                Label startDateLabel = new Label();
                startDateLabel.SetBinding(Label.TextProperty, "_meetingdate");
                startDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

                Label toLabel = new Label
                {
                    Text = "To",
                };
                toLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

                Label endDateLabel = new Label();
                endDateLabel.SetBinding(Label.TextProperty, "_enddate");
                endDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");

                StackLayout stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Start,
                    Spacing = 0,
                    Children = 
                    {
                        titleLabel,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 5,
                            Margin = new Thickness(10, 0, 0, 0),
                            Children =
                            {
	                            startDateLabel,
	                            toLabel,
	                            endDateLabel
                            }
                        }
                    }
                };
                grid.Children.Add(stackLayout, 0, 0);
                SWP.Content = grid;
                NewMeeting_ViewCell.View = SWP;
                return NewMeeting_ViewCell;
            });
        }
    }
}
