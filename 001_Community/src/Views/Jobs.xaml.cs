/*
 * Builds in code the list cell for one job entry. The cell is a two-row grid: the top row shows
 * category and company, and the bottom row shows requirement and last date. Each label is bound by
 * property name to the cell's binding context and styled through dynamic resources. The nested
 * template calls back into its owning page through root, so every new cell's Appearing event
 * reaches the page's handler.
 */
using Community.AppResources;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static System.Net.WebRequestMethods;

namespace Community.Views
{
    public partial class Jobs : ContentPage
    {
        private sealed partial class JobCellTemplate
        {
            /// <summary>
            /// Must be set before LoadDataTemplate runs, because the Appearing subscription reads
            /// it and a null value throws there.
            /// </summary>
            internal Jobs root;

            /// <summary>
            /// Returns a new ViewCell on each call, so every row gets its own labels and its own
            /// handler subscription.
            /// </summary>
            internal object LoadDataTemplate()
            {
                var cell = new ViewCell();
                cell.Appearing += root.Cell_Appearing;
                // The two star rows split the cell height evenly. The lone column takes the full
                // width whatever its weight.
                var grid = new Grid
                {
                    RowDefinitions =
                {
                    new RowDefinition{Height = GridLength.Star},
                    new RowDefinition{Height = GridLength.Star},
                },
                    ColumnDefinitions =
                {
                    new ColumnDefinition{Width = new GridLength(10, GridUnitType.Star)},
                }
                };
                var stackLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0
                };
                var categoryLabel = new Label { Margin = new Thickness(5, 0, 0, 0) };
                categoryLabel.SetBinding(Label.TextProperty, "categoryname");
                categoryLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");
                stackLayout.Children.Add(categoryLabel);
                var companyLabel = new Label { Margin = new Thickness(20, 0, 0, 0), FontAttributes = FontAttributes.Bold,
                    FontSize = Device.GetNamedSize(NamedSize.Subtitle, typeof(Label)) };
                companyLabel.SetBinding(Label.TextProperty, "compname");
                companyLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
                stackLayout.Children.Add(companyLabel);
                grid.Children.Add(stackLayout, 0, 0);
                var stackLayout2 = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(20, 0 , 0, 0),
                    Spacing = 0
                };
                // Long requirement text is limited to two lines and cut at the end.
                var requirementLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation, MaxLines = 2 };
                requirementLabel.SetBinding(Label.TextProperty, "requirement");
                requirementLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
                stackLayout2.Children.Add(requirementLabel);
                var lastDateLabel = new Label();
                lastDateLabel.SetBinding(Label.TextProperty, "_lastdate");
                lastDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
                stackLayout2.Children.Add(lastDateLabel);
                grid.Children.Add(stackLayout2, 0, 1);
                cell.View = grid;
                return cell;
            }
        }
    }
}
