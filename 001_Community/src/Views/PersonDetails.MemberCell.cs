/*
 * Builds, in code, a list row that shows one member of a person: a ViewCell holding a two-column
 * grid with a photo on the left and a vertical stack of text on the right. The text stack has the
 * name, then rows for gender plus maternal home, marriage status and city. Each text row pairs an
 * icon with a label. Every binding is a property path resolved against the row's item, and every
 * style is looked up by resource key. The cell's Appearing event goes to the owning page's
 * Cell_Appearing, so `root` must be set before a cell is built.
 */
#pragma warning disable 1591

using Xamarin.Forms;

namespace Community.Views {
    
    
    public partial class PersonDetails : global::Xamarin.Forms.ContentPage {
        
        private sealed partial class MemberCellTemplate {
            /// <summary>
            /// Owning page; if it is still null when LoadDataTemplate runs, the Appearing
            /// subscription fails before any cell is returned.
            /// </summary>
            internal PersonDetails root;
            /// <summary>
            /// Each call builds a fresh ViewCell and view tree, so rows never share controls; bound
            /// values come from whatever item becomes the cell's BindingContext.
            /// </summary>
            internal object LoadDataTemplate() {
                var cell = new ViewCell();
                cell.Appearing += root.Cell_Appearing;

                var grid = new Grid {
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 0, 5)
                };
                // Star widths 2 and 8 split the row 20%/80%; for example, a 300-unit-wide row
                // gives the photo 60 and the details 240.
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });

                // Only the height is fixed at 75; the column share limits the photo's width.
                var photo = new Image { HeightRequest = 75.0 };
                Grid.SetRow(photo, 0);
                Grid.SetColumn(photo, 0);
                photo.SetBinding(Image.SourceProperty, "pImg");
                grid.Children.Add(photo);

                var detailsStack = new StackLayout {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 0, 0, 5),
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0d
                };
                Grid.SetRow(detailsStack, 0);
                Grid.SetColumn(detailsStack, 1);

                var nameLabel = new Label();
                nameLabel.SetBinding(Label.TextProperty, "membername");
                // A dynamic resource is re-applied whenever the keyed style changes, unlike a
                // one-time StaticResource lookup.
                nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
                detailsStack.Children.Add(nameLabel);

                var genderStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 2d
                };
                var genderIcon = new Image();
                genderIcon.SetDynamicResource(VisualElement.StyleProperty, "Img_Gender");
                genderStack.Children.Add(genderIcon);
                var genderLabel = new Label();
                genderLabel.SetBinding(Label.TextProperty, "_gendername");
                genderLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                genderStack.Children.Add(genderLabel);
                // Maternal home sits on the gender row, offset 5 units to the left, and is
                // truncated with an ellipsis instead of wrapping, so the row stays one line high.
                var maternalHomeLabel = new Label();
                maternalHomeLabel.SetBinding(Label.TextProperty, "_maternalhome");
                maternalHomeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                maternalHomeLabel.Margin = new Thickness(5, 0, 0, 0);
                maternalHomeLabel.LineBreakMode = LineBreakMode.TailTruncation;
                genderStack.Children.Add(maternalHomeLabel);
                detailsStack.Children.Add(genderStack);

                var statusStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 2d
                };
                var statusIcon = new Image();
                statusIcon.SetDynamicResource(VisualElement.StyleProperty, "Img_MarriageStatus");
                statusStack.Children.Add(statusIcon);
                var statusLabel = new Label();
                statusLabel.SetBinding(Label.TextProperty, "_statusname");
                statusLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                statusStack.Children.Add(statusLabel);
                detailsStack.Children.Add(statusStack);

                var cityStack = new StackLayout {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 2d
                };
                var cityIcon = new Image();
                cityIcon.SetDynamicResource(VisualElement.StyleProperty, "HomeLocation");
                cityStack.Children.Add(cityIcon);
                var cityLabel = new Label();
                cityLabel.SetBinding(Label.TextProperty, "cityname");
                cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                cityStack.Children.Add(cityLabel);
                detailsStack.Children.Add(cityStack);

                grid.Children.Add(detailsStack);
                // The grid becomes the cell's whole visible content; nothing else is added to the
                // cell.
                cell.View = grid;
                return cell;
            }
        }
    }
}
