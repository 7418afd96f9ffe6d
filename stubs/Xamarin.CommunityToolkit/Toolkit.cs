// Stands in for the rest of Xamarin.CommunityToolkit that the app names: XCT.Init, toasts (kept
// with what the phone opened, for the screen or a test to read), ObservableObject, and the
// namespaces the app imports without using a type from them.
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.Helpers
{
    public static class XCT
    {
        public static void Init() { }
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtension
    {
        public static Task DisplayToastAsync(this VisualElement visualElement, string message, int durationMilliseconds = 3000)
        {
            Xamarin.Essentials.StandIn.Opened.Add("toast:" + message);
            return Task.CompletedTask;
        }
    }
}

namespace Xamarin.CommunityToolkit.ObjectModel
{
    public abstract class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

// A namespace is seen from another assembly only through a public type in it.
namespace Xamarin.CommunityToolkit { public static class NamespaceMarker { } }
namespace Xamarin.CommunityToolkit.Behaviors { public static class NamespaceMarker { } }
namespace Xamarin.CommunityToolkit.Effects { public static class NamespaceMarker { } }
