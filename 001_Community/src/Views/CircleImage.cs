using Xamarin.Forms;

namespace Community.Views
{
    // The round profile picture of TroubleshootingView's read list: an Image that a renderer clips
    // to a circle.
    public class CircleImage : Image
    {
    }
}
