/*
 * Builds, in code, the row template for a list on the Troubleshooting page. Each ViewCell holds a
 * one-cell grid that wraps a vertical stack of labels bound to an item's fields, with a nested
 * horizontal row of icons and place names. Bindings resolve against the BindingContext the list
 * gives the cell, and every element takes its style from a dynamic resource looked up by key.
 */
using Community.AppResources;
using Community.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Troubleshooting : ContentPage
    {
        public Troubleshooting()
        {
            // InitializeComponent loads the page's compiled XAML and must run before any element
            // declared there is touched.
            InitializeComponent();
        }

        private ViewCell CreateItemCell()
        {
            var cell = new ViewCell();
            // Gives each cell its own name scope, so names registered inside one cell do not
            // collide with the page's or other cells' names.
            NameScope.SetNameScope(cell, new NameScope());
            // Cell_Appearing runs each time this cell is about to come into view.
            cell.Appearing += Cell_Appearing;

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // With a single column, the 10-star weight is 10 of 10 star units, so the details
            // stack fills the full row width.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 0, 5),
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            Grid.SetRow(details, 0);
            Grid.SetColumn(details, 0);

            var fullNameLabel = new Label();
            // The path is looked up on the item bound to the cell; if the item has no such
            // property, the label stays empty.
            fullNameLabel.SetBinding(Label.TextProperty, new Binding("communityfullname"));
            // A dynamic resource is re-applied if the ListViewContentDetails style is replaced
            // later.
            fullNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(fullNameLabel);

            var memberNameLabel = new Label();
            memberNameLabel.SetBinding(Label.TextProperty, new Binding("membername"));
            memberNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(memberNameLabel);

            var placeRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };

            // Only a style is set on this image and nothing is bound, so it looks the same in
            // every row.
            var nativeImage = new Image();
            nativeImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Native");
            placeRow.Children.Add(nativeImage);

            var nativeNameLabel = new Label();
            nativeNameLabel.SetBinding(Label.TextProperty, new Binding("nativename"));
            nativeNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            placeRow.Children.Add(nativeNameLabel);

            var cityImage = new Image();
            cityImage.SetDynamicResource(VisualElement.StyleProperty, "Img_City");
            placeRow.Children.Add(cityImage);

            var cityNameLabel = new Label();
            cityNameLabel.SetBinding(Label.TextProperty, new Binding("cityname"));
            cityNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            placeRow.Children.Add(cityNameLabel);

            details.Children.Add(placeRow);

            var readDateLabel = new Label();
            // The format prints day, abbreviated month and four-digit year, then a 12-hour time
            // with an AM/PM marker, after the literal prefix, using the current culture.
            readDateLabel.SetBinding(Label.TextProperty, new Binding("readdatetime", stringFormat: "Dt. {0:dd-MMM-yyyy hh:mm tt}"));
            readDateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(readDateLabel);

            grid.Children.Add(details);
            // The grid becomes the cell's only view, with the details stack as its sole child.
            cell.View = grid;
            return cell;
        }
    }
}
