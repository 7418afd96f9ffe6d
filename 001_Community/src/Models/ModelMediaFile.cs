/*
 * Picked media file with its path and type; _medianame loads the image from Path on the local file
 * system.
 */
using Xamarin.Forms;

namespace Community.Models
{

    public class ModelMediaFile
    {
        public string PreviewPath { get; set; }
        public string Path { get; set; }
        public MediaFileType Type { get; set; }
        public ImageSource _medianame => ImageSource.FromFile(Path);
    }
}
