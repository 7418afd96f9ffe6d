/*
 * Builds the row template for a Login page list: a one-row, two-column grid with the bound
 * "dispname" on the left and the bound "custcareno" on the right, both styled by the
 * "ListViewContentSubTitle" resource. The bindings resolve against each row's item, so items need
 * those property names.
 */
using System;
using System.Runtime.CompilerServices;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Login : ContentPage
    {
        private ViewCell CreateDplistCell()
        {
            Grid grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            // Star widths 6.5 and 3.5 split the row 65% to 35% between name and number.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(6.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });

            StackLayout nameLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 2, 2, 5),
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            Label nameLabel = new Label();
            nameLabel.SetBinding(Label.TextProperty, "dispname");
            // A dynamic resource restyles the label if that resource is replaced later.
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            nameLayout.Children.Add(nameLabel);
            grid.Children.Add(nameLayout, 0, 0);

            Label careLabel = new Label();
            careLabel.SetBinding(Label.TextProperty, "custcareno");
            careLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            grid.Children.Add(careLabel, 1, 0);

            ViewCell cell = new ViewCell { View = grid };
            // Every created cell subscribes its own Appearing handler.
            cell.Appearing += Cell_Appearing;
            return cell;
        }
    }
}
