/*
 * Builds a map pin template whose pins take position and label from each bound item's
 * last_position and membername properties.
 */
using Xamarin.Forms;
using Xamarin.Forms.Maps;

namespace Community.Views.NearMe
{
    public partial class MemberNearMe : ContentPage
    {
        private DataTemplate CreateMemberPinTemplate()
        {
            // The lambda is a factory, so each created item gets its own Pin.
            return new DataTemplate(() =>
            {
                var o = new Pin();
                o.SetBinding(Pin.PositionProperty, new Binding("last_position"));
                o.SetBinding(Pin.LabelProperty, new Binding("membername"));
                return o;
            });
        }
    }
}
