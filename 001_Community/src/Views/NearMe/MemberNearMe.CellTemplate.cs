/*
 * Builds, in code, the list cell for one nearby member: a styled frame around a grid of three rows
 * and three columns whose children bind to properties of the row's data item. The photo fills the
 * first column. The name spans the top of the other two columns. Education and native name sit in
 * the middle column, and status and city sit in the right column. A distance line spans the
 * bottom. Styles are set as dynamic resources, so they follow later changes to the app's resource
 * dictionary.
 */
using Community.AppResources;
using Community.Models;
using Community.Services;
using Plugin.FirebasePushNotification;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.NearMe
{
    public partial class MemberNearMe : ContentPage
    {
        /// <summary>
        /// The method is static and takes no arguments, so it fits the factory shape a DataTemplate
        /// expects. Each call builds a new element tree whose bindings resolve against the
        /// BindingContext given to that cell.
        /// </summary>
        private static ViewCell CreateMemberCell()
        {
            var frame = new Frame();
            frame.SetDynamicResource(VisualElement.StyleProperty, "ListViewFrame");
            // The item's BackClr gives each row its own colour. Being a local binding, it takes
            // precedence over any background set by the ListViewFrame style.
            frame.SetBinding(VisualElement.BackgroundColorProperty, "BackClr");

            var grid = new Grid();
            // The top row sizes to the name label, and the remaining height splits equally between
            // rows two and three.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            // Columns share width in the ratio 1.5 : 3.5 : 5, so a 300-unit-wide grid gives them
            // 45, 105 and 150 units.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) });

            var photo = new Image { HeightRequest = 90 };
            Grid.SetRow(photo, 0);
            Grid.SetColumn(photo, 0);
            // The photo spans all three rows at a requested height of 90, keeping the text columns
            // beside it.
            Grid.SetRowSpan(photo, 3);
            photo.SetBinding(Image.SourceProperty, "pImg");
            grid.Children.Add(photo);

            var nameLabel = new Label { Margin = new Thickness(5, 5, 0, 0) };
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 1);
            Grid.SetColumnSpan(nameLabel, 2);
            nameLabel.SetBinding(Label.TextProperty, "membername");
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            grid.Children.Add(nameLabel);

            var leftColumn = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            Grid.SetRow(leftColumn, 1);
            Grid.SetColumn(leftColumn, 1);

            var educationRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            var educationIcon = new Image();
            educationIcon.SetDynamicResource(VisualElement.StyleProperty, "Img_Education");
            educationRow.Children.Add(educationIcon);
            var educationLabel = new Label();
            educationLabel.SetBinding(Label.TextProperty, "education");
            educationLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            educationRow.Children.Add(educationLabel);
            leftColumn.Children.Add(educationRow);

            var nativeRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            var nativeLabel = new Label();
            nativeLabel.SetBinding(Label.TextProperty, "_nativename");
            nativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            nativeRow.Children.Add(nativeLabel);
            leftColumn.Children.Add(nativeRow);

            grid.Children.Add(leftColumn);

            var rightColumn = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 0
            };
            Grid.SetRow(rightColumn, 1);
            Grid.SetColumn(rightColumn, 2);
            // This hides both status and city together when _isVisible is false. The left column
            // has no such binding and always shows.
            rightColumn.SetBinding(VisualElement.IsVisibleProperty, "_isVisible");

            var statusRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            var statusIcon = new Image();
            statusIcon.SetDynamicResource(VisualElement.StyleProperty, "Img_MarriageStatus");
            statusRow.Children.Add(statusIcon);
            var statusLabel = new Label();
            statusLabel.SetBinding(Label.TextProperty, "_statusname");
            statusLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            statusRow.Children.Add(statusLabel);
            rightColumn.Children.Add(statusRow);

            var cityRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            var cityIcon = new Image();
            cityIcon.SetDynamicResource(VisualElement.StyleProperty, "HomeLocation");
            cityRow.Children.Add(cityIcon);
            var cityLabel = new Label();
            cityLabel.SetBinding(Label.TextProperty, "cityname");
            cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            cityRow.Children.Add(cityLabel);
            rightColumn.Children.Add(cityRow);

            grid.Children.Add(rightColumn);

            var distanceRow = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                VerticalOptions = LayoutOptions.Start,
                Spacing = 2
            };
            Grid.SetRow(distanceRow, 2);
            Grid.SetColumn(distanceRow, 1);
            Grid.SetColumnSpan(distanceRow, 2);

            // The caption is read from resources once, when the cell is built, rather than bound.
            var distanceCaption = new Label { Text = AppResources.Resources.Distance };
            distanceCaption.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            distanceRow.Children.Add(distanceCaption);

            var distanceLabel = new Label();
            // The custom format prints no forced digits, so 12.345 becomes "12.35 mtr", 0.5
            // becomes ".5 mtr", and 0 becomes " mtr". Integer digits beyond five still appear, so
            // 123456 becomes "123456 mtr".
            distanceLabel.SetBinding(Label.TextProperty, new Binding("distance_mtr", stringFormat: "{0:#####.##} mtr"));
            distanceLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            distanceRow.Children.Add(distanceLabel);

            grid.Children.Add(distanceRow);

            frame.Content = grid;

            // The frame, with the grid as its content, is the cell's only view.
            return new ViewCell { View = frame };
        }
    }
}
