/*
 * Builds in code the list cell for one meeting row: a ViewCell with a one-cell grid holding a
 * community-name label above a horizontal row of four detail labels. Each label binds to a
 * property of the row's binding context and takes its style from the dynamic resource named by
 * DetailStyleKey, so a later change to that resource restyles existing cells. The root field must
 * be set before LoadDataTemplate runs, because each new cell's Appearing event is wired to root's
 * handler.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class Meetings
    {
        private sealed partial class MeetingCellTemplate
        {
            private const string DetailStyleKey = "ListViewContentDetails";

            internal Meetings root;

            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                // Subscribed once per created cell, so each recycled or new cell reports its own
                // appearance to the page.
                cell.Appearing += root.Cell_Appearing;

                var grid = new Grid
                {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

                var content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 0, 0, 5),
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };
                Grid.SetRow(content, 0);
                Grid.SetColumn(content, 0);

                var communityLabel = new Label();
                communityLabel.SetBinding(Label.TextProperty, new Binding("communityname"));
                communityLabel.SetDynamicResource(VisualElement.StyleProperty, DetailStyleKey);
                content.Children.Add(communityLabel);

                var details = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 0
                };
                // The first three formats append a comma, so a member name "Ann" shows as "Ann,".
                details.Children.Add(CreateDetailLabel("membername", "{0},", new Thickness(0)));
                details.Children.Add(CreateDetailLabel("nativename", "{0},", new Thickness(10, 0, 0, 0)));
                details.Children.Add(CreateDetailLabel("cityname", "{0},", new Thickness(10, 0, 0, 0)));
                // Renders a 12-hour time with its designator, for example 14:05 as "02:05 PM" in
                // an English culture.
                details.Children.Add(CreateDetailLabel("presenttime", "{0:hh:mm tt}", new Thickness(10, 0, 0, 0)));
                content.Children.Add(details);

                grid.Children.Add(content);
                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Stack Spacing is zero, so the margin passed here is the only gap between detail
            /// labels.
            /// </summary>
            private static Label CreateDetailLabel(string path, string stringFormat, Thickness margin)
            {
                var label = new Label();
                label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                label.SetDynamicResource(VisualElement.StyleProperty, DetailStyleKey);
                label.Margin = margin;
                return label;
            }
        }
    }
}
