/*
 * Nested data classes for the dashboard page, plus a builder for the template of each dashboard
 * menu tile. StartApp gathers five lists: alerts, events, pending relations, matrimonial fairs and
 * mass weddings. EventPerson tracks how many of a person's places are still unused. The template
 * builds a fresh tile and binds its color, icon and caption to the item's BackGrdClr, _iconfile
 * and title properties.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Forms.Maps;
using Xamarin.Essentials;
using Plugin.FirebasePushNotification;
using Newtonsoft.Json;
using System.Net.Http.Headers;
using Plugin.Media;
using Community.AppResources;
using Xamarin.CommunityToolkit.Extensions;
using Plugin.Screenshot;
using Community.Controls;
using ZXing.Net.Mobile.Forms;
using Community.Models;
using ZXing;

namespace Community.Views
{
    public partial class DashBoard : ContentPage
    {

        #region model Classes

        /// <summary>
        /// Each list stays null until it is assigned, so readers should check for null before
        /// iterating.
        /// </summary>
        class StartApp
        {
            public List<ModelAlert> alert { get; set; }
            public List<ModelGetEvent> events { get; set; }
            public List<ModelPendingRelation> pendingrelations { get; set; }
            public List<ModelMatrimonialFair> matrimonialfairs { get; set; }
            public List<ModelStartMassWedding> masswedding { get; set; }
        }

        class EventPerson
        {
            public int personid { get; set; }
            public string membername { get; set; }
            public int noofpax { get; set; }
            /// <summary>
            /// Computed on every read, e.g. noofpax 5 and presents 2 gives 3; it is not clamped, so
            /// presents above noofpax yields a negative number.
            /// </summary>
            public int leftpax { get { return noofpax - presents; } }
            public int presents { get; set; }
        }

        class ModelStartMassWedding
        {
            public int? id { get; set; }
            public string personid { get; set; }
            public int weddingid { get; set; }
            public DateTime weddingdate { get; set; }
            public string details { get; set; }
            public string organizedby { get; set; }
            public string membername { get; set; }
            public string msg { get; set; }
        }

        class ShareAppMsg
        {
            public string msg { get; set; }
        }
        #endregion

        DataTemplate CreateDashboardItemTemplate()
        {
            // The factory runs once per displayed item, so each tile gets its own Grid and child
            // views.
            return new DataTemplate(() =>
            {
                var grid = new Grid { BackgroundColor = Color.Transparent };
                // The two fixed rows make each tile 80 units tall, 50 for the icon and 30 for the
                // caption, while the single star column fills the width.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(30) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                var frame = new Frame();
                // The frame spans both rows and is added first, so the icon and caption draw on
                // top of it.
                Grid.SetRowSpan(frame, 2);
                Grid.SetColumn(frame, 0);
                frame.SetDynamicResource(VisualElement.StyleProperty, "Frame_Dashboard_Menu");
                // The bound background color is a local value, so it takes precedence over any
                // background set by the Frame_Dashboard_Menu style.
                frame.SetBinding(VisualElement.BackgroundColorProperty, "BackGrdClr");
                grid.Children.Add(frame);

                var icon = new Image
                {
                    HorizontalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 5, 0, 0),
                    WidthRequest = 48
                };
                Grid.SetRow(icon, 0);
                Grid.SetColumn(icon, 0);
                // Binding paths are matched by name at runtime, so a misspelled or renamed item
                // property leaves the icon empty without an exception.
                icon.SetBinding(Image.SourceProperty, "_iconfile");
                grid.Children.Add(icon);

                var title = new Label
                {
                    Margin = new Thickness(0, 2, 0, 5),
                    HorizontalOptions = LayoutOptions.Center,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                Grid.SetRow(title, 1);
                Grid.SetColumn(title, 0);
                title.SetBinding(Label.TextProperty, "title");
                // Dynamic resources update when the resource dictionary changes, and the directly
                // set text color wins over any color in LabelTitleBold.
                title.SetDynamicResource(Label.TextColorProperty, "DashboardTextColor");
                title.SetDynamicResource(VisualElement.StyleProperty, "LabelTitleBold");
                grid.Children.Add(title);

                return grid;
            });
        }
    }
}
