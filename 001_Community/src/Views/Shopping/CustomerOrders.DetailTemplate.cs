/*
 * Builds, in code, the list cell for one order line, with fields bound by name to the row's data.
 * The left column stacks the item name over a quantity and rate line, and the right column holds
 * the line amount. The grid is wrapped in a SwipeView. Appearing is routed to the owning page, so
 * root must be set before LoadDataTemplate runs.
 */
using Community.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Shopping
{
    public partial class CustomerOrders : ContentPage
    {
        private sealed partial class OrderDetailCellTemplate
        {
            internal CustomerOrders root;
            internal object LoadDataTemplate()
            {
                Label CreateDetailsLabel(string path, string stringFormat)
                {
                    var label = new Label();
                    // Paths resolve against the cell's BindingContext, the row item; a missing
                    // property leaves the label empty.
                    label.SetBinding(Label.TextProperty, new Binding(path, stringFormat: stringFormat));
                    label.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                    // The local FontSize takes precedence over any FontSize set by the dynamic
                    // style.
                    label.FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));
                    return label;
                }

                var cell = new ViewCell();
                // A null root throws here, before any view is built.
                cell.Appearing += root.ViewCell_Appearing;

                var grid = new Grid { VerticalOptions = LayoutOptions.Center };
                // The single row is fixed at 35 units tall.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(35) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // The amount column is a fixed 70 units, and the details column takes the rest.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(70) });

                var detailsStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Margin = new Thickness(5, 5, 0, 5),
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0
                };
                Grid.SetColumn(detailsStack, 0);
                detailsStack.Children.Add(CreateDetailsLabel("itemname", null));

                var quantityStack = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };
                // For example, orderqty 3 renders as "Qty : 3 x".
                quantityStack.Children.Add(CreateDetailsLabel("orderqty", "Qty : {0} x"));
                quantityStack.Children.Add(CreateDetailsLabel("sellingprice", "Rate : {0:######.#0}"));
                detailsStack.Children.Add(quantityStack);
                grid.Children.Add(detailsStack);

                var amountStack = new StackLayout
                {
                    HorizontalOptions = LayoutOptions.End,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(amountStack, 1);
                // The trailing "0" forces two decimals, so 12.5 renders as "12.50".
                var amountLabel = CreateDetailsLabel("itemamount", "{0:######.#0}");
                amountLabel.Margin = new Thickness(0, 0, 5, 0);
                amountStack.Children.Add(amountLabel);
                grid.Children.Add(amountStack);

                var swipeView = new SwipeView { Content = grid };
                cell.View = swipeView;
                return cell;
            }
        }
    }
}
