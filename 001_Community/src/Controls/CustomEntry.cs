/*
 * Subclasses Entry without adding any behavior; the constructor is empty.
 */
using Xamarin.Forms;
namespace Community.Controls
{
    public class CustomEntry : Entry
    {
        public CustomEntry()
        {
        }
    }
}
