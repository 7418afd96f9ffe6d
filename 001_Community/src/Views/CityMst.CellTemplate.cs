/*
 * Builds the row layout for a city list: a cell with a city-name label and three status icons,
 * each bound to a flag on the row's data item. The template needs root set first, because each new
 * cell forwards its Appearing event to that page. Every icon hides itself through a data trigger
 * when its flag matches "False".
 */
namespace Community.Views {
    using Xamarin.Forms;
    
    
    public partial class CityMst : Xamarin.Forms.ContentPage {
        
        private sealed partial class CityCellTemplate {

            internal CityMst root;

            internal object LoadDataTemplate() {
                Xamarin.Forms.ViewCell cell = new Xamarin.Forms.ViewCell();
                // This reads root, so root must be assigned before the template creates a cell; a
                // null root throws here.
                cell.Appearing += this.root.Cell_Appearing;

                Xamarin.Forms.Grid grid = new Xamarin.Forms.Grid();
                // With only one row, the star height of 40 fills the whole cell height.
                grid.RowDefinitions.Add(new Xamarin.Forms.RowDefinition { Height = new Xamarin.Forms.GridLength(40, Xamarin.Forms.GridUnitType.Star) });
                // The star widths add up to 10, so the name column gets 8.5/10 = 85% of the width
                // and each icon column gets 0.5/10 = 5%.
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(8.5, Xamarin.Forms.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(0.5, Xamarin.Forms.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(0.5, Xamarin.Forms.GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new Xamarin.Forms.ColumnDefinition { Width = new Xamarin.Forms.GridLength(0.5, Xamarin.Forms.GridUnitType.Star) });

                Xamarin.Forms.Label cityLabel = new Xamarin.Forms.Label();
                Xamarin.Forms.Grid.SetColumn(cityLabel, 0);
                cityLabel.SetBinding(Xamarin.Forms.Label.TextProperty, "fullcityname");
                cityLabel.VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
                cityLabel.Margin = new Xamarin.Forms.Thickness(5, 0, 0, 0);
                // A dynamic resource keeps the style in step if the resource under that key is
                // replaced later.
                cityLabel.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, "ListViewContentTitle");
                grid.Children.Add(cityLabel);

                grid.Children.Add(CreateStatusImage(1, "ListViewNative", "isnative"));
                grid.Children.Add(CreateStatusImage(2, "ListViewResident", "isresident"));
                grid.Children.Add(CreateStatusImage(3, "ListViewSignup", "issignup"));

                cell.View = grid;
                return cell;
            }

            /// <summary>
            /// Places an image in the given column of row 0, styles it by resource key, and ties
            /// its visibility to bindingPath.
            /// </summary>
            private static Xamarin.Forms.Image CreateStatusImage(int column, string styleKey, string bindingPath) {
                Xamarin.Forms.Image image = new Xamarin.Forms.Image();
                Xamarin.Forms.Grid.SetRow(image, 0);
                Xamarin.Forms.Grid.SetColumn(image, column);
                image.SetDynamicResource(Xamarin.Forms.VisualElement.StyleProperty, styleKey);

                Xamarin.Forms.DataTrigger hideTrigger = new Xamarin.Forms.DataTrigger(typeof(Xamarin.Forms.Image));
                hideTrigger.Binding = new Xamarin.Forms.Binding(bindingPath);
                // The image is hidden only while the bound value matches "False". Any other value
                // leaves the default IsVisible of true.
                hideTrigger.Value = "False";
                hideTrigger.Setters.Add(new Xamarin.Forms.Setter {
                    Property = Xamarin.Forms.VisualElement.IsVisibleProperty,
                    Value = false
                });
                image.Triggers.Add(hideTrigger);

                return image;
            }
        }
    }
}
