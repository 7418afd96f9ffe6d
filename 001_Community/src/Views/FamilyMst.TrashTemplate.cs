/*
 * Builds, in code, a list cell for a trashed family member: a swipe view with a Restore item on
 * the left and a Delete item on the right, wrapped around a grid that shows the member's name and
 * deletion time. Each swipe item is also registered under its StyleId name in a name scope
 * attached to the cell, so it can be looked up by name later.
 */
using Community.Services;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;
using Community.Models;
using Community.Controls;

using System.Web;
using System.Security.Cryptography;


using Community.AppResources;
using ZXing.QrCode.Internal;

namespace Community.Views
{
  public partial class FamilyMst : ContentPage
  {
    /// <summary>
    /// Each call makes fresh swipe items and subscribes their handlers, so no two cells share an
    /// item.
    /// </summary>
    ViewCell CreateFamilyCell()
    {
      var swpRestore = new SwipeItem
      {
        StyleId = "SWP_Restore",
        Text = "Restore",
        BackgroundColor = Color.Red
      };
      swpRestore.Invoked += SWP_Restore_Invoked;

      var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
      leftItems.Add(swpRestore);

      var swpDelete = new SwipeItem
      {
        StyleId = "SWP_Delete",
        Text = "Delete",
        BackgroundColor = Color.Red
      };
      swpDelete.Invoked += SWP_Delete_Invoked;

      var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
      rightItems.Add(swpDelete);

      var grid = new Grid();
      grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
      // With only one column, the 10-star width just fills the whole row.
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(10, GridUnitType.Star) });

      var stack = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        Spacing = 0,
        Margin = new Thickness(5, 5, 0, 5)
      };
      Grid.SetRow(stack, 0);
      Grid.SetColumn(stack, 0);

      var lblName = new Label { VerticalOptions = LayoutOptions.Center };
      lblName.SetBinding(Label.TextProperty, "membername");
      lblName.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentTitle");
      lblName.FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
      stack.Children.Add(lblName);

      var lblDeleted = new Label();
      // Prefixes the bound deleteon value with a label and shows it as day, short month name, year
      // and time.
      lblDeleted.SetBinding(Label.TextProperty, "deleteon", stringFormat: "Delete Dt. {0:dd-MMM-yyyy HH:mm tt}");
      lblDeleted.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
      lblDeleted.Margin = new Thickness(5, 0, 0, 0);
      lblDeleted.TextColor = Color.Gray;
      stack.Children.Add(lblDeleted);

      grid.Children.Add(stack);

      var swipe = new SwipeView
      {
        LeftItems = leftItems,
        RightItems = rightItems,
        Content = grid
      };

      var cell = new ViewCell { View = swipe };
      // Each cell gets its own scope, so every cell can register the same two names without a
      // clash.
      var scope = new NameScope();
      NameScope.SetNameScope(cell, scope);
      ((INameScope)scope).RegisterName("SWP_Restore", swpRestore);
      ((INameScope)scope).RegisterName("SWP_Delete", swpDelete);
      // The Appearing handler is attached per cell, after the names are registered.
      cell.Appearing += Cell_Appearing;

      return cell;
    }
  }
}
