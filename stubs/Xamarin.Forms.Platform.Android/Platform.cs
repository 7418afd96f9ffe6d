// Stands in for Xamarin.Forms.Platform.Android.Platform (the renderers' side of Forms), without
// views: it keeps the modal stack, sends Appearing/Disappearing to the pages that come on or leave
// the screen (checked every frame, 50 ms, on the main looper), and keeps the alerts, action sheets
// and prompts the pages ask for until they are answered; it is also the toolbar's menu.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    public class Platform : INavigation, IMenu
    {
        readonly Application application;
        readonly List<Page> modals = new List<Page>();
        List<Page> shown = new List<Page>();

        /// <summary>Open dialogs, oldest first: AlertArguments, ActionSheetArguments or PromptArguments.</summary>
        public List<object> Dialogs { get; } = new List<object>();

        public Platform(Application application)
        {
            this.application = application;
            application.NavigationProxy.Inner = this;
            application.PropertyChanging += (s, e) => { if (e.PropertyName == nameof(Application.MainPage)) modals.Clear(); };
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(this, Page.ActionSheetSignalName, (page, args) => Dialogs.Add(args));
            MessagingCenter.Subscribe<Page, PromptArguments>(this, Page.PromptSignalName, (page, args) => Dialogs.Add(args));
            var handler = new Handler(Looper.MainLooper);
            void Frame() { Update(); handler.PostDelayed(Frame, 50); }
            handler.Post(Frame);
        }

        /// <summary>The page on top: the last modal page, or the main page.</summary>
        public Page Top => modals.LastOrDefault() ?? application.MainPage;

        /// <summary>The pages on screen, outermost first: the top page and, inside it, the flyout and detail of a FlyoutPage and the current page of a NavigationPage or TabbedPage.</summary>
        public static IEnumerable<Page> Shown(Page page)
        {
            if (page == null) yield break;
            yield return page;
            var inner = page is FlyoutPage flyout ? new[] { flyout.Flyout, flyout.Detail }
                : page is IPageContainer<Page> container ? new[] { container.CurrentPage } : new Page[0];
            foreach (var p in inner.SelectMany(Shown)) yield return p;
        }

        /// <summary>One frame: pages that left the screen disappear, pages that came on it appear.</summary>
        public void Update()
        {
            var now = Shown(Top).ToList();
            foreach (var page in Enumerable.Reverse(shown).Except(now)) page.SendDisappearing();
            foreach (var page in now.Except(shown))
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            shown = now;
        }

        /// <summary>The back button: an open flyout drawer closes; else the top page may handle it, else a modal page is popped; false when the activity is to finish.</summary>
        public bool SendBackButtonPressed()
        {
            if (Shown(Top).OfType<FlyoutPage>().FirstOrDefault(f => f.IsPresented) is FlyoutPage drawer)
            {
                drawer.IsPresented = false;
                return true;
            }
            if (Top.SendBackButtonPressed()) return true;
            if (modals.Count == 0) return false;
            application.NavigationProxy.PopModalAsync();
            return true;
        }

        // The toolbar's menu: the toolbar items of the pages on screen; a menu item keeps the icon set on it (a badge).
        readonly System.Runtime.CompilerServices.ConditionalWeakTable<ToolbarItem, MenuItem> menuItems = new System.Runtime.CompilerServices.ConditionalWeakTable<ToolbarItem, MenuItem>();
        List<ToolbarItem> ToolbarItems => Shown(Top).SelectMany(p => p.ToolbarItems).ToList();
        public IMenuItem MenuItemOf(ToolbarItem item) => menuItems.GetValue(item, _ => new MenuItem());
        int IMenu.Size() => ToolbarItems.Count;
        IMenuItem IMenu.GetItem(int index) => MenuItemOf(ToolbarItems[index]);

        sealed class MenuItem : IMenuItem
        {
            public Drawable Icon { get; private set; }
            public IMenuItem SetIcon(Drawable icon) { Icon = icon; return this; }
        }

        IReadOnlyList<Page> INavigation.ModalStack => modals;
        IReadOnlyList<Page> INavigation.NavigationStack => new Page[0];

        Task INavigation.PushModalAsync(Page modal) => ((INavigation)this).PushModalAsync(modal, true);
        Task INavigation.PushModalAsync(Page modal, bool animated)
        {
            modals.Add(modal);
            return Task.CompletedTask;
        }

        Task<Page> INavigation.PopModalAsync() => ((INavigation)this).PopModalAsync(true);
        Task<Page> INavigation.PopModalAsync(bool animated)
        {
            var modal = modals.Last();
            modals.RemoveAt(modals.Count - 1);
            return Task.FromResult(modal);
        }

        static Exception Unsupported(string what) => new InvalidOperationException(what + " is not supported globally on Android, please use a NavigationPage.");
        void INavigation.InsertPageBefore(Page page, Page before) => throw Unsupported("InsertPageBefore");
        Task<Page> INavigation.PopAsync() => throw Unsupported("PopAsync");
        Task<Page> INavigation.PopAsync(bool animated) => throw Unsupported("PopAsync");
        Task INavigation.PopToRootAsync() => throw Unsupported("PopToRootAsync");
        Task INavigation.PopToRootAsync(bool animated) => throw Unsupported("PopToRootAsync");
        Task INavigation.PushAsync(Page root) => throw Unsupported("PushAsync");
        Task INavigation.PushAsync(Page root, bool animated) => throw Unsupported("PushAsync");
        void INavigation.RemovePage(Page page) => throw Unsupported("RemovePage");
    }
}
