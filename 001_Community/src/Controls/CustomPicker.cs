/*
 * Subclasses Picker without adding any behavior; the constructor is empty.
 */
using Xamarin.Forms;
namespace Community.Controls
{
    public class CustomPicker : Picker
    {
        public CustomPicker()
        {
        }
    }
}
