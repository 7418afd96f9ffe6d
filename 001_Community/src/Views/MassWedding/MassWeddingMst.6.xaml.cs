/*
 * Shows a list of mass-wedding participants and sends the user to a separate add/update page. The
 * constructor creates a service bound to this page and sets a view model as the binding context.
 * Each time the page appears, it reloads participants through the service when the cached list is
 * missing, flagged for update or shorter than one page, and it shows the add button only to
 * admins. Each row is built by ParticipantCellTemplate as a swipe view whose Delete item calls
 * back into this page. When a row appears, Cell_Appearing decides whether that row keeps its
 * delete action.
 */
using Community.AppResources;
using Community.Helpers;
using Community.Models;
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Community.Views.MassWedding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MassWeddingMst : ContentPage
    {
        #region ---------------------- Fields ---------------------
        /// <summary>
        /// Built with this page as its argument; it loads the participant list and deletes entries
        /// by request id.
        /// </summary>
        private readonly MassWeddingServiceImpl _vmmassWeddingService;
        #endregion

        #region ConstructorParameters
        public MassWeddingMst()
        {
            _vmmassWeddingService = new MassWeddingServiceImpl(this);
            // The binding context is set before InitializeComponent, so bindings created while the
            // XAML loads resolve against the view model.
            BindingContext = viewModel = new MassWeddingViewModel();
            InitializeComponent();
            
            
            
        }
        #endregion

        #region -------------Events--------------
        protected override void OnAppearing()
        {
            try
            {
                #region ------------ Invisible Element start -----------
                DisplayInvisibleElements();
                #endregion ------------ Invisible Element End -----------
                MassWeddingModel.IsSwipeBusy = false;
                // The null test comes first, so Count is never read on a null list. With PageSize
                // 20 and 12 cached rows, the third test is true and the list is fetched again.
                if (MassWeddingModel.LstMarriageBookModel == null ||
                    MassWeddingModel.UpdateList == true ||
                    MassWeddingModel.PageSize > MassWeddingModel.LstMarriageBookModel.Count)
                {
                    // Drops the cached list, then asks the service to fetch the participants
                    // again.
                    MassWeddingModel.LstMarriageBookModel = null;
                    _vmmassWeddingService.MassWeddingParticipantList();
                }
                // Only a stored isAdmin value of 1 counts as admin; any other number hides the add
                // button.
                if(Convert.ToInt64(Preferences.Get("isAdmin", "")) == 1)
                {
                    btnAddNew.IsVisible = IsAdd = true;
                }
                else
                {
                    btnAddNew.IsVisible= IsAdd = false;
                }
               
                    base.OnAppearing();
                
            }
            catch (Exception ex)
            {
                // Errors are logged, not rethrown, so a failure here does not escape the page's
                // lifecycle call.
                ExceptionHandling.LogException(ex);
            }
        }
        #endregion 

        #region ------------- Methods ---------------
        private void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            // The swipe item's binding context is the row's MarriageBooking, and only its
            // requestid reaches the service.
            MarriageBooking item = (MarriageBooking)((SwipeItem)sender).BindingContext;
            _vmmassWeddingService.MassWeddingDelete(item.requestid);
        }

        private void WeddingMember_Tapped(object sender, EventArgs e)
        {
            try
            {
                // This reads the booking from CommandParameter, not from BindingContext as the
                // delete handler does.
                MarriageBooking item = (MarriageBooking)((SwipeItem)sender).CommandParameter;
                // Runs with the row's request id before the edit page is built.
                AppUtils.Richieveitems(item.requestid);
                // Replaces the whole MainPage instead of pushing onto a navigation stack, so this
                // list page is not left underneath.
                Application.Current.MainPage = new MassWeddingAddUpdateMst(WeddingUpdate);
            }
            catch (Exception ex)
            {
                ExceptionHandling.LogException(ex);
            }


        }


        private void Cell_Appearing(object sender, EventArgs e)
        {
            try
            {
                var cell = sender as Cell;
                  // Admins, and the member whose stored MemberId equals the row's memberid, get
                  // the delete action added; for everyone else the first context action is
                  // removed.
                  if (Convert.ToInt64(Preferences.Get("isAdmin", "")) == 1 ||
                   Preferences.Get("MemberId", "").Equals(((MarriageBooking)cell.BindingContext).memberid))
                    cell.ContextActions.Add(SWP_Delete);
                else
                    cell.ContextActions.RemoveAt(0);
            }
            catch (Exception ex)
            {
                ExceptionHandling.LogException(ex);
            }
        }

        private void btnAddNew_Clicked(object sender, EventArgs e)
        {
            // Clears the swipe busy flag before this page is replaced by the add page.
            MassWeddingModel.IsSwipeBusy= false;
            Application.Current.MainPage = new MassWeddingAddUpdateMst(WeddingNew);

        }
        #endregion

        #region ------------- Participant Cell Template ---------------
        private sealed partial class ParticipantCellTemplate
        {
            /// <summary>
            /// Builds one row: a swipe view with a Delete item revealed from the right, over labels
            /// bound to membername, nativename and cityname. For example, a nativename of Pune
            /// displays as "Native : Pune".
            /// </summary>
            internal object LoadDataTemplate()
            {
                var deleteItem = new SwipeItem
                {
                    Text = "Delete",
                    BackgroundColor = Color.Red
                };
                // Each row's Delete item is wired to the page's delete handler, which reads the
                // booking from the item's binding context.
                deleteItem.Invoked += root.SWP_Delete_Invoked;

                var swipeItems = new SwipeItems
                {
                    Mode = SwipeMode.Reveal
                };
                // In Reveal mode, swiping exposes the Delete item and leaves it showing until it
                // is invoked or the swipe closes.
                swipeItems.Add(deleteItem);

                var memberNameLabel = new Label
                {
                    VerticalOptions = LayoutOptions.Center,
                    FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label))
                };
                memberNameLabel.SetBinding(Label.TextProperty, new Binding("membername"));
                memberNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");

                var nativeNameLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    TextColor = Color.Gray
                };
                nativeNameLabel.SetBinding(Label.TextProperty, new Binding("nativename", stringFormat: "Native : {0}"));
                nativeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

                var cityNameLabel = new Label
                {
                    Margin = new Thickness(5, 0, 0, 0),
                    TextColor = Color.Gray
                };
                cityNameLabel.SetBinding(Label.TextProperty, new Binding("cityname", stringFormat: "City : {0}"));
                cityNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

                var detailsLayout = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Spacing = 5
                };
                detailsLayout.Children.Add(nativeNameLabel);
                detailsLayout.Children.Add(cityNameLabel);

                var contentLayout = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Margin = new Thickness(5, 5, 0, 5)
                };
                Grid.SetRow(contentLayout, 0);
                Grid.SetColumn(contentLayout, 0);
                contentLayout.Children.Add(memberNameLabel);
                contentLayout.Children.Add(detailsLayout);

                var grid = new Grid();
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
                // With a single star column, the 10 weight has no other column to share with, so
                // the content takes the full width.
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
                grid.Children.Add(contentLayout);

                var swipeView = new SwipeView
                {
                    RightItems = swipeItems,
                    Content = grid
                };

                var cell = new ViewCell();
                var nameScope = new NameScope();
                // Each cell gets its own name scope, so the name SWP_Delete resolves to this row's
                // item and not to another row's.
                NameScope.SetNameScope(cell, nameScope);
                ((INameScope)nameScope).RegisterName("SWP_Delete", deleteItem);
                // StyleId is set to the same name only when nothing set it earlier.
                if (deleteItem.StyleId == null)
                {
                    deleteItem.StyleId = "SWP_Delete";
                }
                // The page's appearing handler runs for each cell as it comes into view.
                cell.Appearing += root.Cell_Appearing;
                cell.View = swipeView;
                return cell;
            }
        }
        #endregion
    }
}
