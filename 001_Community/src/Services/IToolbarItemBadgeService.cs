using Xamarin.Forms;

namespace Community.Services
{
    /// <summary>
    /// Implemented per platform to show a count on a page's toolbar item (the shopping cart).
    /// </summary>
    public interface IToolbarItemBadgeService
    {
        void SetBadge(Page page, ToolbarItem item, string value, Color backgroundColor, Color textColor);
    }
}
