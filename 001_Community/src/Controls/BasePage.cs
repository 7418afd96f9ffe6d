/*
 * A generic page that passes its stored result to PageDisappearing subscribers when it disappears,
 * then removes them.
 */
using System;
using Xamarin.Forms;

namespace Community.Controls
{
    public class BasePage<T> : ContentPage
    {
        protected T _navigationResut;
        public event Action<T> PageDisappearing;
        public BasePage() { }
        protected override void OnDisappearing()
        {
            PageDisappearing?.Invoke(_navigationResut);
            // Every handler is unsubscribed, so each subscription fires at most once.
            if (PageDisappearing != null)
            {
                foreach (var handler in PageDisappearing.GetInvocationList())
                {
                    PageDisappearing -= handler as Action<T>;
                }
            }

            base.OnDisappearing();
        }
    }
}
