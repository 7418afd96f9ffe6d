/*
 * Builds the row layout for the customer orders list in code, returning a new ViewCell on each
 * call. The cell holds a SwipeView around a one-cell grid, which stacks the business name, then
 * the order number and date, then the net amount, then the seller city and status. Each label
 * takes its text from a lowercase property of the row's binding context, with a fixed prefix added
 * through the binding's string format. Swiping reveals a red call item: its visibility follows
 * callvisible, and tapping it runs SWP_Call_Invoked. ViewCell_Appearing runs when the cell
 * appears.
 */
using System.Net.Http;
using Newtonsoft.Json;
using ZXing.Net.Mobile.Forms;
using Xamarin.Essentials;
using Xamarin.Forms;
using Community.Models;

namespace Community.Views.Shopping
{
    public partial class CustomerOrders : ContentPage
    {
        /// <summary>
        /// Each call creates new controls and attaches the handlers again, so rows never share a
        /// view tree.
        /// </summary>
        object LoadDataTemplate()
        {
            Grid gridData = new Grid();
            gridData.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

            // With only one column, the weight of 10 has no effect: a lone star column takes the
            // whole width.
            gridData.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

            SwipeView swipeView = new SwipeView();

            SwipeItems swipeItemsLeft = new SwipeItems();
            // In Reveal mode the call item stays visible after the swipe and waits for a tap,
            // instead of running as soon as the swipe ends.
            swipeItemsLeft.Mode = SwipeMode.Reveal;

            SwipeItem swpItemCall = new SwipeItem
            {
                StyleId = "SWP_Call",
                IconImageSource = "icon_call.png",
                BackgroundColor = Color.Red
            };
            swpItemCall.Invoked += SWP_Call_Invoked;
            // When callvisible is false the call item is hidden, and since it is the only left
            // item, a swipe then reveals nothing.
            swpItemCall.SetBinding(SwipeItem.IsVisibleProperty, new Binding("callvisible"));

            swipeItemsLeft.Add(swpItemCall);

            swipeView.LeftItems = swipeItemsLeft;

            // The converters accept the same strings used in XAML, and "Large" becomes the
            // platform's named large font size.
            Label lblBusinessName = new Label { FontSize = (double)new FontSizeConverter().ConvertFromInvariantString("Large"), VerticalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("Center"), VerticalOptions = LayoutOptions.Center };
            lblBusinessName.SetBinding(Label.TextProperty, new Binding("businessname"));
            // The style is looked up by key at runtime, so later changes to the
            // ListViewContentTitle entry restyle the label.
            lblBusinessName.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");

            Label lblOrderId = new Label();
            // This column index applies to the inner grid the label is placed in below, not to
            // gridData.
            Grid.SetColumn(lblOrderId, 0);
            // The string format wraps the bound value, so an orderid of 1024 displays as "Order
            // No. : 1024".
            lblOrderId.SetBinding(Label.TextProperty, new Binding("orderid", stringFormat: "Order No. : {0}"));
            lblOrderId.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            Label lblOrderDate = new Label();
            // In the 4:6 inner grid the date gets 60 percent of the width, for example 240 of 400
            // points.
            Grid.SetColumn(lblOrderDate, 1);
            lblOrderDate.SetBinding(Label.TextProperty, new Binding("orderdate", stringFormat: "Ord. Dt. {0:dd-MMM-yyyy HH:mm tt}"));
            lblOrderDate.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            lblOrderDate.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");

            Label lblNetAmount = new Label();
            lblNetAmount.SetBinding(Label.TextProperty, new Binding("netamount", stringFormat: "Net Amount : {0}"));
            lblNetAmount.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            Label lblSellerCity = new Label();
            Grid.SetColumn(lblSellerCity, 0);
            lblSellerCity.SetBinding(Label.TextProperty, new Binding("sellercity", stringFormat: "Seller From : {0}"));
            lblSellerCity.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            Label lblStatus = new Label();
            // Seller city and status split their row evenly through the 5:5 columns.
            Grid.SetColumn(lblStatus, 1);
            lblStatus.SetBinding(Label.TextProperty, new Binding("statusname", stringFormat: "Status : {0}"));
            lblStatus.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            lblStatus.FontAttributes = (FontAttributes)new FontAttributesConverter().ConvertFromInvariantString("Bold");
            lblStatus.HorizontalTextAlignment = (TextAlignment)new TextAlignmentConverter().ConvertFromInvariantString("End");

            // Margin values run left, top, right, bottom, so the block has no right inset.
            StackLayout stkAppStatus = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 5, 0, 5),
                Spacing = 0,
                Children =
                {
                    new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Spacing = 0,
                        Children =
                        {
                            lblBusinessName,
                            new Grid{
                                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(6, GridUnitType.Star) }
                                },
                                Children =
                                {
                                    lblOrderId,
                                    lblOrderDate
                                }
                            },
                            lblNetAmount,
                            new Grid{
                                RowDefinitions = { new RowDefinition { Height = new GridLength(1, GridUnitType.Star) } },
                                ColumnDefinitions = {
                                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                                },
                                Children =
                                {
                                    lblSellerCity,
                                    lblStatus
                                }
                            }
                        }
                    }
                }
            };
            // These calls place the block in gridData's only cell, which is also where it would go
            // by default.
            Grid.SetRow(stkAppStatus, 0);
            Grid.SetColumn(stkAppStatus, 0);

            gridData.Children.Add(stkAppStatus);

            swipeView.Content = gridData;

            ViewCell viewCell = new ViewCell
            {
                View = swipeView
            };
            // Appearing is raised when the cell is shown, so the handler runs for each row that is
            // displayed.
            viewCell.Appearing += ViewCell_Appearing;

            return viewCell;
        }
    }
}
