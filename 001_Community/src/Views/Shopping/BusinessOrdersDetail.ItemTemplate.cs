/*
 * Builds in code the row template for a list of order lines. Each row is a ViewCell wrapping a
 * SwipeView whose left-side Delete action shows only when the bound item's isdelete is true. The
 * row content is a two-column grid: the left column stacks brand, item name and a
 * quantity-and-rate line, and the right column shows the line amount.
 */
using Xamarin.Forms;
using Community.Models;
using Community.Services;
using SwipeView = Xamarin.Forms.SwipeView;

namespace Community.Views.Shopping
{
    public partial class BusinessOrdersDetail : ContentPage
    {
        private DataTemplate CreateOrderItemTemplate()
        {
			// The factory lambda runs for each cell the list creates, so every row gets its own
			// controls and its own Invoked and Appearing subscriptions.
			return new DataTemplate(() => {
				SwipeItem swp_delete = new SwipeItem{ Text = "Delete", BackgroundColor = Color.Red};
				swp_delete.Invoked += SWP_Delete_Invoked;
				swp_delete.StyleId ??= "SWP_Delete";

				// A false or missing isdelete on the bound item hides the swipe action for that
				// row.
				swp_delete.SetBinding(SwipeItem.IsVisibleProperty,new Binding("isdelete"));
				// In Reveal mode the swipe uncovers the Delete item beside the content instead of
				// running it immediately.
				SwipeItems swipeItems = new SwipeItems{Mode=SwipeMode.Reveal };
				swipeItems.Add(swp_delete);

				SwipeView swp_view = new SwipeView{ LeftItems= swipeItems };
				Grid grd_content = new Grid{ VerticalOptions=LayoutOptions.Center };
				// The grid has one row 35 units high. The star column takes whatever width the
				// fixed 70-unit amount column leaves.
				grd_content.RowDefinitions.Add(new RowDefinition{Height=(GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("35")});
				grd_content.ColumnDefinitions.Add(new ColumnDefinition{Width=(GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")});
				grd_content.ColumnDefinitions.Add(new ColumnDefinition{Width=(GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("70")});

				StackLayout stk_layout1 = new StackLayout{ Orientation=StackOrientation.Vertical,Margin=new Thickness(5,5,0,5),
					VerticalOptions=LayoutOptions.Center, Spacing=0};
				Grid.SetColumn(stk_layout1, 0);

				Label lbl_brandname=new Label();
				lbl_brandname.SetBinding(Label.TextProperty, new Binding("brandname"));
				lbl_brandname.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
				lbl_brandname.FontSize= Device.GetNamedSize(NamedSize.Micro, typeof(Label));
				stk_layout1.Children.Add(lbl_brandname);

				Label lbl_itemname=new Label();
				lbl_itemname.SetBinding(Label.TextProperty, new Binding("itemname"));
				lbl_itemname.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
				lbl_itemname.FontSize= Device.GetNamedSize(NamedSize.Micro, typeof(Label));
				stk_layout1.Children.Add(lbl_itemname);

				StackLayout stk_layout2 = new StackLayout{ Orientation=StackOrientation.Horizontal, Spacing=5};
				Label lbl_orderqty=new Label();
				// For example, orderqty 3 renders as "Qty : 3 x".
				lbl_orderqty.SetBinding(Label.TextProperty, new Binding("orderqty", stringFormat: "Qty : {0} x"));
				lbl_orderqty.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
				lbl_orderqty.FontSize= Device.GetNamedSize(NamedSize.Micro, typeof(Label));
				stk_layout2.Children.Add(lbl_orderqty);
				Label lbl_rate=new Label();
				// The custom format drops a zero integer part and pads to two decimals, so 12.5
				// shows as 12.50 and 0.5 as .50.
				lbl_rate.SetBinding(Label.TextProperty, new Binding("sellingprice", stringFormat: "Rate : {0:######.#0}"));
				lbl_rate.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
				lbl_rate.FontSize= Device.GetNamedSize(NamedSize.Micro, typeof(Label));
				stk_layout2.Children.Add(lbl_rate);
				stk_layout1.Children.Add(stk_layout2);
				
				grd_content.Children.Add(stk_layout1);

				// End alignment pushes the amount against the right edge of its 70-unit column.
				StackLayout stk_layout3 = new StackLayout{ HorizontalOptions=LayoutOptions.End,VerticalOptions=LayoutOptions.Center};
				Grid.SetColumn(stk_layout3, 1);
				Label lbl_total=new Label{ Margin=new Thickness(0,0,5,0)};
				lbl_total.SetBinding(Label.TextProperty, new Binding("itemamount", stringFormat: "{0:######.#0}"));
				lbl_total.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
				lbl_total.FontSize= Device.GetNamedSize(NamedSize.Micro, typeof(Label));
				stk_layout3.Children.Add(lbl_total);
				grd_content.Children.Add(stk_layout3);

				swp_view.Content=grd_content;

				ViewCell vcell = new ViewCell{ View= swp_view };
				vcell.Appearing += ViewCell_Appearing;

				return vcell;
			});
        }
    }
}
