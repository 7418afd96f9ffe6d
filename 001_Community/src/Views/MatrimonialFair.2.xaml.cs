/*
 * Builds a page that lists active events in LstActiveEvents, with a new CommunityViewModel as the
 * page's binding context. The list's row template is built in code. Each row is a SwipeView whose
 * content stacks labels bound to fields of that row's item. Its right-hand swipe items, Paid and
 * UnPaid, send taps to SWP_Paid_Invoked and SWP_Unpaid_Invoked, and every created cell also raises
 * Cell_Appearing.
 */
using ZXing;
using Xamarin.Forms;
using Xamarin.Essentials;
using Community.Models;
using Community.AppResources;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFair : ContentPage
    {

        /// <summary>
        /// The view model is created once in the constructor and serves as the page's binding
        /// context.
        /// </summary>
        CommunityViewModel model;

        public MatrimonialFair()
        {
            
            // This must run before LstActiveEvents is used, because it loads the XAML that creates
            // the named elements.
            InitializeComponent();

            model = new CommunityViewModel();

            BindingContext = model;

            // The factory runs once for each cell the list creates, so each row gets its own
            // labels and swipe items while all rows share the same handlers.
            LstActiveEvents.ItemTemplate = new DataTemplate(() =>
            {

                // StyleId tags each swipe item so the two can be told apart.
                SwipeItem swpPaid = new SwipeItem { StyleId = "SWP_Paid" };
                SwipeItem swpUnpaid = new SwipeItem { StyleId = "SWP_Unpaid" };

                SwipeItems swpItems = new SwipeItems();

                // These are declared without values and assigned inside the initializer below, so
                // bindings can be attached once the view tree exists.
                Label lblCommunityName;
                Label lblOrganized;
                Label lblRemarks;
                Label lblCountPaid;
                Label lblCountUnpaid;
                Label lblEndDate;

                // The single grid row "*" and single column "10*" each take all the available
                // space, so the stack fills the cell.
                ViewCell cell = new ViewCell()
                {
                    View = new SwipeView
                    {
                        RightItems = swpItems,

                        Content = new Grid
                        {
                            RowDefinitions =
                        {
                            new RowDefinition{Height= (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*")}
                        },

                            ColumnDefinitions =
                        {
                            new ColumnDefinition{Width= (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10*")}
                        },

                        Children =
                        {
                          new StackLayout {
                              Orientation = StackOrientation.Vertical,
                              Spacing = 0,
                              Margin = new Thickness(5, 5, 0, 5),
                              Children =
                             {
                            (lblCommunityName = new Label()),
                            (lblOrganized = new Label()),
                            (lblRemarks = new Label
                            {
                                VerticalOptions = LayoutOptions.Center
                            }),
                            new StackLayout {
                                Orientation = StackOrientation.Horizontal,
                                Spacing = 5,
                                Children = {
                                    (lblCountPaid = new Label()),
                                    (lblCountUnpaid = new Label())
                                }
                            },
                            (lblEndDate = new Label()),
                             }
                          }
                        }
                      },
                     }
                };

                #region BINDINGS

                // Binding paths resolve against each row's item, not against the page's view
                // model.
                lblCommunityName.SetBinding(Label.TextProperty, "communityname");
                // SetDynamicResource looks up the style by key in the resources and reapplies it
                // if that resource changes.
                lblCommunityName.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");

                // The string format wraps the value in parentheses, so organized "Club" shows
                // "(Club)".
                lblOrganized.SetBinding(Label.TextProperty, new Binding("organized", stringFormat: "({0})"));
                lblOrganized.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

                lblRemarks.SetBinding(Label.TextProperty, "remarks");
                lblRemarks.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

                // The paid and unpaid counts sit side by side in the horizontal stack, 5 units
                // apart.
                lblCountPaid.SetBinding(Label.TextProperty, "_count_paid");
                lblCountPaid.SetDynamicResource(VisualElement.StyleProperty, "GrayLabel");

                lblCountUnpaid.SetBinding(Label.TextProperty, "_count_unpaid");
                lblCountUnpaid.SetDynamicResource(VisualElement.StyleProperty, "GrayLabel");

                lblEndDate.SetBinding(Label.TextProperty, "_enddate");
                lblEndDate.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

                #endregion

                #region EVENTS

                cell.Appearing += Cell_Appearing;
                // Reveal keeps the items visible after a swipe and waits for a tap, instead of
                // invoking an item on a full swipe.
                swpItems.Mode = SwipeMode.Reveal;

                swpPaid.SetValue(MenuItem.TextProperty, "Paid");
                swpPaid.SetValue(SwipeItem.BackgroundColorProperty, Color.Red);
                swpPaid.Invoked += SWP_Paid_Invoked;
                // Paid is added before UnPaid, which sets their order in the collection.
                swpItems.Add(swpPaid);

                swpUnpaid.SetValue(MenuItem.TextProperty, "UnPaid");
                swpUnpaid.SetValue(SwipeItem.BackgroundColorProperty, Color.Red);
                swpUnpaid.Invoked += SWP_Unpaid_Invoked;
                swpItems.Add(swpUnpaid);

                #endregion

                // The built cell is returned to the list, which then binds it to its row's item.
                return cell;
            });
        }
    }
}
