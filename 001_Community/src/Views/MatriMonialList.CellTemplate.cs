/*
 * Builds the row layout for the matrimonial member list in code. A template factory creates one
 * ViewCell per list item, with a profile image on the left and a vertical stack of detail rows on
 * the right. Each shown value comes from a binding to a property of the row item, named by a
 * string. Each style comes from a dynamic resource key. So the item model and the app's resource
 * dictionaries must both supply matching names. The only behaviour wired up here is the cell's
 * Appearing handler; the rest is layout.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Controls;
using Community.Models;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.FirebasePushNotification;
using System.Net.Http;
using Community.AppResources;
using Xamarin.Essentials;
using Newtonsoft.Json;
namespace Community.Views
{
    public partial class MatriMonialList : ContentPage
    {
        /// <summary>
        /// Returns a template rather than a finished cell. The lambda runs each time the list asks
        /// the template for new content, so every created cell gets its own view tree and its own
        /// Appearing subscription.
        /// </summary>
        DataTemplate LoadDataTemplate() =>
                new DataTemplate(() =>
                {
                    var cell = new ViewCell();
                    // The handler is attached once per created cell, before its view is built. A
                    // cell that the list reuses keeps this same subscription.
                    cell.Appearing += Cell_Appearing;

                    // The single row is auto height, so it takes the height of its tallest child.
                    // The two star columns split the width 2:8, giving the photo a fifth and the
                    // details four fifths. For example, a 400-unit-wide row gives columns of 80
                    // and 320.
                    var grid = new Grid { VerticalOptions = LayoutOptions.Center, Margin = new Thickness(0, 0, 0, 5) };
                    grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });

                    var profileImage = new Image { HeightRequest = 100 };
                    // Binding paths are plain strings resolved against the row item at runtime. A
                    // path the item lacks does not throw; the target just stays empty. Renaming a
                    // model property therefore needs the matching string changed here too.
                    profileImage.SetBinding(Image.SourceProperty, "pImg");
                    grid.Children.Add(profileImage, 0, 0);

                    var details = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Margin = new Thickness(5, 0, 0, 5),
                        VerticalOptions = LayoutOptions.Center,
                        Spacing = 0
                    };

                    var nameLabel = new Label();
                    nameLabel.SetBinding(Label.TextProperty, "membername");
                    // SetDynamicResource looks the key up in the resource dictionaries and keeps
                    // tracking it, so replacing that style resource later restyles cells that
                    // already exist. An absent key leaves the default look.
                    nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");
                    details.Children.Add(nameLabel);

                    // The bare braces after each detail stack only scope the child variables. The
                    // stack is added to the details column after its block, so rows appear in the
                    // order they are added: name, education, age, height and weight, native place,
                    // then location and counts.
                    var iGrid1 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 2
                    };
                    {
                        var educationImage = new Image();
                        educationImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Education");
                        iGrid1.Children.Add(educationImage);

                        var educationLabel = new Label();
                        educationLabel.SetBinding(Label.TextProperty, "education");
                        educationLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid1.Children.Add(educationLabel);
                    }
                    details.Children.Add(iGrid1);

                    var iGrid2 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 2
                    };
                    {
                        var birthdateImage = new Image();
                        birthdateImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Birthdate");
                        iGrid2.Children.Add(birthdateImage);

                        var ageLabel = new Label();
                        ageLabel.SetBinding(Label.TextProperty, "dob_age");
                        ageLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid2.Children.Add(ageLabel);
                    }
                    details.Children.Add(iGrid2);

                    // This row has no leading icon of its own. Its 18-unit left margin (Thickness
                    // is left, top, right, bottom) offsets it instead.
                    var iGrid3 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 4,
                        Margin = new Thickness(18, 0, 0, 0)
                    };
                    {
                        // The Height and Weight captions are read once from the localized
                        // resources when the cell is built. They are not bound, so they do not
                        // change if the culture changes after cells exist.
                        var heightTitle = new Label { Text = AppResources.Resources.Height };
                        heightTitle.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid3.Children.Add(heightTitle);

                        var heightLabel = new Label();
                        heightLabel.SetBinding(Label.TextProperty, "height");
                        heightLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid3.Children.Add(heightLabel);

                        var weightTitle = new Label { Text = AppResources.Resources.Weight, Margin = new Thickness(10, 0, 0, 0) };
                        weightTitle.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid3.Children.Add(weightTitle);

                        var weightLabel = new Label();
                        weightLabel.SetBinding(Label.TextProperty, "weight");
                        weightLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid3.Children.Add(weightLabel);
                    }
                    details.Children.Add(iGrid3);

                    var iGrid13 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 2
                    };
                    // Visibility of the whole native-place row follows the item's _isVisible
                    // value. When it is false, the row collapses and takes no space in the
                    // vertical stack.
                    iGrid13.SetBinding(VisualElement.IsVisibleProperty, "_isVisible");
                    {
                        var nativeImage = new Image();
                        nativeImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Native");
                        iGrid13.Children.Add(nativeImage);

                        var nativeLabel = new Label { LineBreakMode = LineBreakMode.TailTruncation };
                        nativeLabel.SetBinding(Label.TextProperty, "_nativename");
                        nativeLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid13.Children.Add(nativeLabel);

                        var maternalLabel = new Label
                        {
                            Margin = new Thickness(5, 0, 0, 0),
                            LineBreakMode = LineBreakMode.TailTruncation
                        };
                        maternalLabel.SetBinding(Label.TextProperty, "_maternalhome");
                        maternalLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid13.Children.Add(maternalLabel);
                    }
                    details.Children.Add(iGrid13);

                    // This inner grid splits 8:2, the mirror of the outer one. The counts stack
                    // takes the left four fifths and the liking icon the right fifth.
                    var iGrid14 = new Grid { };
                    iGrid14.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
                    iGrid14.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                    iGrid14.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
                    var iGrid15 = new StackLayout
                    {
                        Orientation = StackOrientation.Horizontal,
                        Spacing = 2,
                        HorizontalOptions = LayoutOptions.Start
                    };

                    {
                        var locationImage = new Image();
                        locationImage.SetDynamicResource(VisualElement.StyleProperty, "HomeLocation");
                        // Here the same _isVisible value hides only the location icon and the
                        // city. The eye icon, view count and viewed-from image stay shown, so this
                        // row never disappears entirely.
                        locationImage.SetBinding(VisualElement.IsVisibleProperty, "_isVisible");
                        iGrid15.Children.Add(locationImage);

                        var cityLabel = new Label();
                        cityLabel.SetBinding(Label.TextProperty, "cityname");
                        cityLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        cityLabel.SetBinding(VisualElement.IsVisibleProperty, "_isVisible");
                        iGrid15.Children.Add(cityLabel);

                        var eyeImage = new Image { Margin = new Thickness(15, 0, 0, 0) };
                        eyeImage.SetDynamicResource(VisualElement.StyleProperty, "Img_Eye");
                        iGrid15.Children.Add(eyeImage);

                        var viewCountLabel = new Label();
                        viewCountLabel.SetBinding(Label.TextProperty, "_viewcounts");
                        viewCountLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                        iGrid15.Children.Add(viewCountLabel);

                        var viewFromImage = new Image
                        {
                            WidthRequest = 16,
                            Margin = new Thickness(15, 0, 0, 0)
                        };
                        // Image sources are bound directly from the item, so _viewfrom and
                        // _likingstatus must hold values the Image can use as a source.
                        viewFromImage.SetBinding(Image.SourceProperty, "_viewfrom");
                        iGrid15.Children.Add(viewFromImage);

                        iGrid14.Children.Add(iGrid15, 0, 0);

                        var likingImage = new Image
                        {
                            WidthRequest = 16,
                            Margin = new Thickness(0, 0, 10, 0),
                            HorizontalOptions = LayoutOptions.End
                        };
                        likingImage.SetBinding(Image.SourceProperty, "_likingstatus");
                        // HorizontalOptions End pins the icon to the right edge of its column, and
                        // the 10-unit right margin keeps it off the border.
                        iGrid14.Children.Add(likingImage, 1, 0);
                    }
                    details.Children.Add(iGrid14);

                    grid.Children.Add(details, 1, 0);
                    // The finished grid becomes the cell's view; the cell, not the grid, is what
                    // the template hands back to the list.
                    cell.View = grid;
                    return cell;
                });
    }
}
