/*
 * Builds, in code, the list cell template that PersonDetails uses to show who viewed a person:
 * community name, viewer name, native place, city, last view time and a view count.
 * CreateViewerTemplate wraps CreateViewerCell in a DataTemplate, so the list calls that factory
 * for each cell it creates. Every label reads its text through a binding on the item the list
 * assigns as the cell's BindingContext. Each new cell subscribes Cell_Appearing, which animates
 * the cell's content when the list shows it. Styles are attached by resource key, so look and
 * icons come from page or app resources.
 */
using System;
using Community.Models;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class PersonDetails : ContentPage
    {
        /// <summary>
        /// Animates the cell's root view to full opacity over 1000 ms whenever the list raises
        /// Appearing for that cell; sender is the ViewCell that subscribed in CreateViewerCell.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            ((ViewCell)sender).View.FadeTo(1, 1000);
        }

        private DataTemplate CreateViewerTemplate()
        {
            // Passes the method as a factory, so each realized cell is a fresh ViewCell with its
            // own controls and its own Appearing handler.
            return new DataTemplate(CreateViewerCell);
        }

        private object CreateViewerCell()
        {
            var cell = new ViewCell();
            cell.Appearing += Cell_Appearing;

            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5)
            };
            // One auto-height row; the two star columns split the width 8:2, so a 400-unit-wide
            // row gives the details 320 and the count 80.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });

            var details = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(5, 0, 0, 5),
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0
            };
            Grid.SetRow(details, 0);
            Grid.SetColumn(details, 0);

            var communityLabel = new Label();
            // Binding paths are plain property names on the list item and must match them exactly,
            // case included; a missing property leaves the label empty.
            communityLabel.SetBinding(Label.TextProperty, "communityfullname");
            // Dynamic resources are looked up by key and follow later changes to that resource.
            communityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(communityLabel);

            var viewerLabel = new Label();
            viewerLabel.SetBinding(Label.TextProperty, "viewby_membername");
            viewerLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(viewerLabel);

            var placeLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2
            };

            var nativeImage = new Image();
            // No Source is set here, so the icon shown comes only from this style.
            nativeImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Native");
            placeLayout.Children.Add(nativeImage);

            var nativeLabel = new Label();
            nativeLabel.SetBinding(Label.TextProperty, "nativename");
            nativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            placeLayout.Children.Add(nativeLabel);

            var cityImage = new Image();
            cityImage.SetDynamicResource(VisualElement.StyleProperty, "Img_City");
            placeLayout.Children.Add(cityImage);

            var cityLabel = new Label();
            cityLabel.SetBinding(Label.TextProperty, "cityname");
            cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            placeLayout.Children.Add(cityLabel);

            details.Children.Add(placeLayout);

            var lastViewLabel = new Label();
            // Formats lastview with day, short month name, year and a 12-hour time with AM/PM
            // designator, prefixed by "Dt.".
            lastViewLabel.SetBinding(Label.TextProperty, "lastview", stringFormat: "Dt. {0:dd-MMM-yyyy hh:mm tt}");
            lastViewLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            details.Children.Add(lastViewLabel);

            grid.Children.Add(details);

            var countLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 2,
                VerticalOptions = LayoutOptions.Center
            };
            Grid.SetRow(countLayout, 0);
            // Column 1 is the narrow 2-star column, keeping the eye icon and count to the right of
            // the details.
            Grid.SetColumn(countLayout, 1);

            var eyeImage = new Image();
            eyeImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Eye");
            countLayout.Children.Add(eyeImage);

            var countLabel = new Label();
            countLabel.SetBinding(Label.TextProperty, "viewcounts");
            countLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
            countLayout.Children.Add(countLabel);

            grid.Children.Add(countLayout);

            cell.View = grid;
            return cell;
        }
    }
}
