using System;
using Xamarin.Forms;

namespace Community.Controls
{
    /// <summary>
    /// An image the user can enlarge with two fingers; it never shrinks below its own size.
    /// </summary>
    public class PinchToZoomImage : Image
    {
        public PinchToZoomImage()
        {
            var pinch = new PinchGestureRecognizer();
            pinch.PinchUpdated += (s, e) =>
            {
                if (e.Status == GestureStatus.Running)
                    Scale = Math.Max(1, Scale * e.Scale);
            };
            GestureRecognizers.Add(pinch);
        }
    }
}
