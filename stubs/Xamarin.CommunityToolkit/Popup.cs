// Stands in for Xamarin.CommunityToolkit Popup and ShowPopupAsync: with no renderer to float a
// dialog, the popup's content is shown as a modal page until the popup is dismissed.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public abstract class BasePopup : VisualElement
    {
        public View Content { get; set; }

        /// <summary>
        /// HorizontalOptions, VerticalOptions and Size are stored but never read in this stub, so
        /// the page shows the content full screen; the toolkit uses them to size and place the
        /// floating popup.
        /// </summary>
        public LayoutOptions HorizontalOptions { get; set; }

        public LayoutOptions VerticalOptions { get; set; }

        public Size Size { get; set; }

        public bool IsLightDismissEnabled { get; set; } = true;

        // A tap outside the popup, or the back button, when IsLightDismissEnabled.
        public abstract void LightDismiss();
    }

    public abstract class Popup<T> : BasePopup
    {
        readonly TaskCompletionSource<T> result = new TaskCompletionSource<T>();

        public Task<T> Result => result.Task;

        public void Dismiss(T result) => this.result.TrySetResult(result);

        public override void LightDismiss() => Dismiss(default);
    }

    public class Popup : Popup<object>
    {
    }
}

namespace Xamarin.CommunityToolkit.Extensions
{
    using Xamarin.CommunityToolkit.UI.Views;

    public static class NavigationExtensions
    {
        public static async Task<T> ShowPopupAsync<T>(this INavigation navigation, Popup<T> popup)
        {
            await navigation.PushModalAsync(new PopupPage(popup));
            var result = await popup.Result;
            await navigation.PopModalAsync();
            return result;
        }

        class PopupPage : ContentPage
        {
            readonly BasePopup popup;

            public PopupPage(BasePopup popup)
            {
                this.popup = popup;
                BindingContext = popup.BindingContext;
                Content = popup.Content;
            }

            protected override bool OnBackButtonPressed()
            {
                if (popup.IsLightDismissEnabled) popup.LightDismiss();
                return true;
            }
        }
    }
}
