/*
 * Builds a grouped list's header template: each header shows the group's CommunityName above an
 * underline, styled through named dynamic resources.
 */
using Xamarin.Forms;

namespace Community.Views
{
    public partial class NewSignup
    {
        #region"Functionality"
        /// <summary>
        /// Group Header Template
        /// </summary>
        /// <returns></returns>
        public DataTemplate Create_GroupHeaderTemplate()
        {
            // The factory runs once per header, so each group gets its own controls instead of
            // sharing one view.
            return new DataTemplate(() =>
            {
                StackLayout header = new StackLayout();
                header.SetDynamicResource(VisualElement.StyleProperty, "ListViewGroupHeader");

                Label L_CommunityName = new Label();
                L_CommunityName.SetBinding(Label.TextProperty, "CommunityName");
                L_CommunityName.SetDynamicResource(VisualElement.StyleProperty, "ListViewHeaderLabel");
                header.Children.Add(L_CommunityName);

                // This layout has no children, so the visible line comes only from the
                // GroupRowUnderLine style.
                StackLayout underLine = new StackLayout();
                underLine.SetDynamicResource(VisualElement.StyleProperty, "GroupRowUnderLine");
                header.Children.Add(underLine);

                return new ViewCell { Height = 30, View = header };
            });
        }
        #endregion
    }
}
