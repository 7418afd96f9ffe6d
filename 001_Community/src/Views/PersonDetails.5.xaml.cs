using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    public partial class PersonDetails : ContentPage
    {
        
    }
}
