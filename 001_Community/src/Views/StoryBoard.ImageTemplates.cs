/*
 * Builds two Xamarin.Forms templates for media items: a read-only image sending single taps to
 * ImageViewerTapped_Tapped, and an editable variant that also attaches the item's mediaid to the
 * tap and overlays a red "Deleted" label bound to isdeleted. Each factory runs per item, so every
 * image gets its own recognizer.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class StoryBoard : ContentPage
    {
        private DataTemplate CreateImageViewerTemplate()
        {
            return new DataTemplate(() =>
            {
                var imageViewerTapped = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                imageViewerTapped.Tapped += ImageViewerTapped_Tapped;

                var image = new Image { HeightRequest = 150d };
                image.SetBinding(Image.SourceProperty, "_medianame");
                image.GestureRecognizers.Add(imageViewerTapped);

                return image;
            });
        }

        private DataTemplate CreateImageAddEditTemplate()
        {
            return new DataTemplate(() =>
            {
                var imageAddEditTapped = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
                imageAddEditTapped.Tapped += ImageAddEditTapped_Tapped;
                // Binding mediaid to CommandParameter lets the tap carry the tapped item's id,
                // which the viewer template does not pass.
                imageAddEditTapped.SetBinding(TapGestureRecognizer.CommandParameterProperty, "mediaid");

                var image = new Image { HeightRequest = 150d };
                image.SetBinding(Image.SourceProperty, "_medianame");
                image.GestureRecognizers.Add(imageAddEditTapped);

                var deletedLabel = new Label
                {
                    Text = "Deleted",
                    TextColor = Color.Red
                };
                deletedLabel.SetBinding(VisualElement.IsVisibleProperty, "isdeleted");

                // With no rows or columns defined, both children share one cell, so the
                // later-added label draws over the image.
                var grid = new Grid();
                grid.Children.Add(image);
                grid.Children.Add(deletedLabel);

                return grid;
            });
        }
    }
}
