using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;

namespace EvraLia.Droid.Services
{
    /// <summary>
    /// The badge that ToolbarItemBadgeService puts on a toolbar menu item: a drawable holding the text
    /// and its colours, set as the item's icon (it was called but missing from the sources).
    /// </summary>
    public class BadgeDrawable : Drawable
    {
        public string Text { get; private set; }
        public Android.Graphics.Color BackgroundColor { get; private set; }
        public Android.Graphics.Color TextColor { get; private set; }

        public static void SetBadgeText(Context context, IMenuItem item, string text, Android.Graphics.Color backgroundColor, Android.Graphics.Color textColor)
        {
            var badge = item.Icon as BadgeDrawable ?? new BadgeDrawable();
            badge.Text = text;
            badge.BackgroundColor = backgroundColor;
            badge.TextColor = textColor;
            item.SetIcon(badge);
        }

        public override string ToString() => Text;
    }
}
