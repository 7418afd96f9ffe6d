/*
 * Sets up the page's list view so that each group header is a swipeable, 30-unit-high cell.
 * Swiping the header from the left reveals an Info item. Its content is a styled stack holding a
 * bound title label and an underline row. Item rows come from CreateCommunityCell.
 */
using Community.Helpers;
using Community.Models;
using Community.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangeCommunity : ContentPage
    {
        public ChangeCommunity()
        {
            // ListDetail is created from the XAML here, so the templates below must be assigned
            // after this call.
            InitializeComponent();

            #region List view for community setup grid
            // The factory runs once for each header the list creates, so every header gets its own
            // swipe item and Invoked subscription.
            ListDetail.GroupHeaderTemplate = new DataTemplate(() =>
            {
                SwipeItem swpGroup = new SwipeItem
                {
                    StyleId = "SWP_GroupInfo",
                    Text = "Info",
                    BackgroundColor = Color.Red
                };

                swpGroup.Invoked += SWP_GroupInfo_Invoked;

                SwipeView sw = new SwipeView
                {
                    LeftItems = { swpGroup }
                };

                var cell = new ViewCell();
                cell.Height = 30;
                cell.View = sw;
                {
                    StackLayout stack = new StackLayout();
                    {
                        // A dynamic resource is looked up by key and follows runtime changes to
                        // that resource.
                        stack.SetDynamicResource(StyleProperty, "ListViewGroupHeader");

                        // Label group 

                        Label lblCommunityGroup = new Label();
                        // This path resolves against each group object, which must expose
                        // CommunityGroupTitle.
                        lblCommunityGroup.SetBinding(Label.TextProperty, "CommunityGroupTitle");
                        lblCommunityGroup.SetDynamicResource(StyleProperty, "ListViewHeaderLabel");


                        stack.Children.Add(lblCommunityGroup);

                        // Row underline
                        StackLayout boxLine = new StackLayout();
                        boxLine.SetDynamicResource(StyleProperty, "GroupRowUnderLine");
                        stack.Children.Add(boxLine);

                    }
                    sw.Content = stack;
                }
                return cell;
            });
            // This method group acts as the factory and is called for each item cell.
            ListDetail.ItemTemplate = new DataTemplate(CreateCommunityCell);
            #endregion
        }
    }
}
