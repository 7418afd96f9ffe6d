using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views.Shopping
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CustomerOrders : ContentPage
    {
    }
}
