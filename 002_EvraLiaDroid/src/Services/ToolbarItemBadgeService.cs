/*
 * Draws a text badge on a native toolbar menu item. Init must be called with the activity before
 * SetBadge. The stored context supplies resources and is cast to Activity to find the toolbar
 * view. SetBadge runs on the UI thread and maps the Forms ToolbarItem to a native menu item by its
 * position on the page. Failures are swallowed silently.
 */
using System;
using Android.Content;
using AndroidX.AppCompat.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Community.Services;
using Android.Views;

[assembly: Xamarin.Forms.Dependency(typeof(EvraLia.Droid.Services.ToolbarItemBadgeService))]

namespace EvraLia.Droid.Services
{
    public class ToolbarItemBadgeService : IToolbarItemBadgeService
    {
        /// <summary>
        /// Static, so one context is shared by every instance the dependency service creates.
        /// </summary>
        static Context _context;

        public static void Init(Context context)
        {
            _context = context;
        }

        public void SetBadge(Page page, ToolbarItem item, string value, Xamarin.Forms.Color backgroundColor, Xamarin.Forms.Color textColor)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    int toolbarId = _context.Resources.GetIdentifier("toolbar", "id", _context.PackageName);
                    var toolbar = (_context as Android.App.Activity).FindViewById(toolbarId) as Toolbar;
                    // A null or empty value leaves any badge already shown unchanged.
                    if (toolbar != null && !string.IsNullOrEmpty(value))
                    {
                        // Relies on the native menu listing the items in the same order as
                        // page.ToolbarItems.
                        int index = page.ToolbarItems.IndexOf(item);
                        // Skips the item when its position is beyond the native menu, for example
                        // before the menu has been populated.
                        if (toolbar.Menu.Size() > index)
                        {
                            var menuItem = toolbar.Menu.GetItem(index);
                            BadgeDrawable.SetBadgeText(_context, menuItem, value, backgroundColor.ToAndroid(), textColor.ToAndroid());
                        }
                    }
                }
                catch (Exception exception)
                {
                }
            });
        }

    }
}
