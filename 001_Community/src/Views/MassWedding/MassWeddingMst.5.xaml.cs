/*
 * Code-behind for a mass wedding list page: the constructor builds a MassWeddingVM that becomes
 * the binding context, and the tap handlers change its filter and mode properties. Row cells are
 * built in code with a swipe-to-delete item, and invoking it sets the view model's deleting flag
 * and broadcasts a Delete message with this page as sender. Each handler catches any exception and
 * shows its message in an alert instead of letting it propagate.
 */
using Community.AppResources;
using Community.Models;
using System;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Community.Views.MassWedding
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePath("Views/MassWedding/MassWeddingMst.xaml")]
    public partial class MassWeddingMst : ContentPage
    {
        #region Congtructor
        public MassWeddingMst()
        {
            InitializeComponent();
            // The view model is given the page's Navigation and DisplayAlert, and the same
            // instance is kept in _voMasswedding so the handlers change the bound state directly.
            BindingContext = _voMasswedding = new MassWeddingVM(Navigation, DisplayAlert);
        }
        #endregion

        #region Global Members        
        MassWeddingVM _voMasswedding;
        #endregion

        #region Control Events
        private void Approve_Tapped(object sender, EventArgs e)
        {
            try
            {
                _voMasswedding.SearchCriteria = Verbiages.All;
                // Comparing with != true means false, and null if the property is nullable, both
                // select "Pending"; only true clears the filter to an empty string.
                _voMasswedding.ApprovedByFilter =
                _voMasswedding.HideUnapproved != true ? "Pending" : "";
            }
            catch (Exception M)
            {
                DisplayAlert(Verbiages.Alert,
                    string.Concat(Verbiages.ParseErrorx030x504c, M.Message), Verbiages.Cancel);
            }
        }
        private void ServiceProvider_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Provider mode and the Service criteria are set together, and nothing here resets
                // IsProvider.
                _voMasswedding.IsProvider = true;
                _voMasswedding.SearchCriteria = Verbiages.Service;
            }
            catch (Exception M)
            {
                DisplayAlert(Verbiages.Alert,
                    string.Concat(Verbiages.ParseErrorx030x504c, M.Message), Verbiages.Cancel);
            }
        }
        private void Add_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Tapping add only shows the not-registered alert and leaves the view model
                // untouched.
                DisplayAlert(Verbiages.Alert,
                    Verbiages.ProfileIsNotRegistered, Verbiages.Cancel);
            }
            catch (Exception M)
            {
                DisplayAlert(Verbiages.Alert,
                    string.Concat(Verbiages.ParseErrorx030x504c, M.Message), Verbiages.Cancel);
            }
        }

        private void SWP_Delete_Invoked(object sender, EventArgs e)
        {
            try
            {
                // The flag is raised before the message is sent, so Delete subscribers can already
                // see it; it is not cleared here.
                _voMasswedding.IsDeleting = true;
                MessagingCenter.Send(this, Verbiages.Delete);
            }
            catch (Exception M)
            {
                DisplayAlert(Verbiages.Alert,
                    string.Concat(Verbiages.ParseErrorx030x504c, M.Message), Verbiages.Cancel);
            }
        }

        private void Cell_Appearing(object sender, EventArgs e)
        {
            try
            {
                ViewCell _vcell = sender as ViewCell;
                SwipeView _swpView = _vcell?.View as SwipeView;
                SwipeItem _swpDelete = _vcell?.FindByName("SWP_Delete") as SwipeItem;
                // Both checks restrict the change to cells whose view is a SwipeView and whose
                // name scope registers SWP_Delete, as cells from CreateMemberCell do; any other
                // cell is left as is.
                if (_swpView != null && _swpDelete != null)
                {
                    // The right-side collection, holding the delete item, is also assigned as the
                    // left items, so the same items are revealed from either swipe direction.
                    _swpView.LeftItems = _swpView.RightItems;
                }
            }
            catch (Exception M)
            {
                DisplayAlert(Verbiages.Alert,
                    string.Concat(Verbiages.ParseErrorx030x504c, M.Message), Verbiages.Cancel);
            }
        }
        #endregion

        #region Templates
        private ViewCell CreateMemberCell()
        {
            SwipeItem _swpDelete = new SwipeItem
            {
                Text = "Delete",
                BackgroundColor = Color.Red
            };
            // Every cell's delete item routes to the same page handler.
            _swpDelete.Invoked += SWP_Delete_Invoked;

            SwipeItems _swpItems = new SwipeItems { Mode = SwipeMode.Reveal };
            _swpItems.Add(_swpDelete);

            Label _lblName = new Label { VerticalOptions = LayoutOptions.Center };
            _lblName.SetBinding(Label.TextProperty, new Binding("membername"));
            _lblName.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");
            _lblName.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));

            Label _lblNative = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                TextColor = Color.Gray
            };
            // The stringFormat wraps the bound value, so a nativename of Pune is shown as "Native
            // : Pune".
            _lblNative.SetBinding(Label.TextProperty, new Binding("nativename", stringFormat: "Native : {0}"));
            _lblNative.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            Label _lblCity = new Label
            {
                Margin = new Thickness(5, 0, 0, 0),
                TextColor = Color.Gray
            };
            _lblCity.SetBinding(Label.TextProperty, new Binding("cityname", stringFormat: "City : {0}"));
            _lblCity.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            StackLayout _stkDetails = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 5
            };
            _stkDetails.Children.Add(_lblNative);
            _stkDetails.Children.Add(_lblCity);

            Label _lblApproved = new Label { Margin = new Thickness(5, 0, 0, 0) };
            _lblApproved.SetBinding(Label.TextProperty, new Binding("_approvedby"));
            _lblApproved.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");

            StackLayout _stkContent = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(5, 5, 0, 5)
            };
            Grid.SetRow(_stkContent, 0);
            Grid.SetColumn(_stkContent, 0);
            _stkContent.Children.Add(_lblName);
            _stkContent.Children.Add(_stkDetails);
            _stkContent.Children.Add(_lblApproved);

            Grid _grid = new Grid();
            _grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            // With a single star column, the weight of 10 has no relative effect and the content
            // takes the full width.
            _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });
            _grid.Children.Add(_stkContent);

            SwipeView _swpView = new SwipeView
            {
                RightItems = _swpItems,
                Content = _grid
            };

            ViewCell _vcell = new ViewCell { View = _swpView };
            // A separate name scope per cell lets Cell_Appearing find SWP_Delete by name; without
            // the registration the lookup finds nothing and the items are not mirrored.
            NameScope _scope = new NameScope();
            NameScope.SetNameScope(_vcell, _scope);
            ((INameScope)_scope).RegisterName("SWP_Delete", _swpDelete);
            // StyleId receives the same name only when it is unset, so an existing value is kept.
            if (_swpDelete.StyleId == null)
            {
                _swpDelete.StyleId = "SWP_Delete";
            }
            // Appearing fires each time the cell is shown, so the mirroring can repeat, and
            // reassigning the same collection gives the same result.
            _vcell.Appearing += Cell_Appearing;
            return _vcell;
        }
        #endregion
    }
}
