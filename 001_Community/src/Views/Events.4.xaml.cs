/*
 * Builds the event list's rows in code. Each row is a SwipeView whose content is a grid of four
 * labels, with Confirmation and Pending on its right side and Edit and a count item on its left.
 * Each swipe item's visibility is bound to a flag on the row's item, so rows offer different
 * actions. Tapping a row opens a detail page. Swiping either checks the pax count and logs
 * analytics, or opens a page filled from a new model copied field by field from the row. Every
 * handler clears the list's selection through the main thread so the same row can be tapped again.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Community.Views;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Events : ContentPage
    {
        public Events()
        {
            InitializeComponent();
            BindingContext = new EventListViewModel();
            // The factory runs for each cell the list creates, so every cell gets its own swipe
            // items with the handlers attached; each item's binding context is that cell's row.
            LVW_Events.ItemTemplate = new DataTemplate(() =>
            {

                var swpconfirmation = new SwipeItem
                {
                    StyleId = "SWP_Confirmation",
                    Text = "Confirmation",
                    BackgroundColor = Color.Red,

                };
                // IsVisible follows the row item's "showconfirmation" value, so a row shows this
                // action only when its model sets that flag.
                swpconfirmation.SetBinding(SwipeItem.IsVisibleProperty, "showconfirmation");
                swpconfirmation.Invoked += SWP_Confirmation_Invoked;


                var swppending = new SwipeItem
                {
                    StyleId = "SWP_Pending",
                    Text = "Pending",
                    BackgroundColor = Color.Red,
                };
                swppending.SetBinding(SwipeItem.IsVisibleProperty, "showpending");
                swppending.Invoked += SWP_Pending_Invoked;

                var swpedit = new SwipeItem
                    {
                        StyleId = "SWP_Edit",
                        Text = "Edit",
                        BackgroundColor = Color.Red,
                    };
                swpedit.SetBinding(SwipeItem.IsVisibleProperty, "isedit");
                swpedit.Invoked += SWP_Edit_Invoked;

                // The count item has no fixed text and no Invoked handler; its text comes from
                // "presentcount", and Cell_Appearing gives it an icon when that text is blank.
                var swpcounts = new SwipeItem
                {
                    StyleId = "SWP_Counts",
                    BackgroundColor = Color.Blue,
                };
                swpcounts.SetBinding(SwipeItem.TextProperty, "presentcount");
                swpcounts.SetBinding(SwipeItem.IsVisibleProperty, "showcounts");


                // RightItems appear when the row is swiped from right to left, and LeftItems when
                // it is swiped from left to right.
                var SWP = new SwipeView
                {
                    RightItems = new SwipeItems()
                {
                        swpconfirmation,
                        swppending,
                },
                    LeftItems = new SwipeItems
                {
                        swpedit,
                        swpcounts
                },
                };

                Grid mainGrid = new Grid();

                // One star row and one proportional column make a single cell that fills the row,
                // so the stacked labels take the full width.
                mainGrid.RowDefinitions.Add(new RowDefinition { Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("*") });
                mainGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("10*") });

                StackLayout stackVertically = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    Spacing = 0,
                    Margin = new Thickness(5, 5, 0, 5),
                };
                Grid.SetRow(stackVertically, 0);
                Grid.SetColumn(stackVertically, 0);

                Label tourNameLabel = new Label();
                // Shows the row's eventdate as a two-digit day, a three-letter month and a
                // four-digit year, separated by dashes.
                tourNameLabel.SetBinding(Label.TextProperty, "eventdate", stringFormat: "{0:dd-MMM-yyyy}");
                tourNameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                stackVertically.Children.Add(tourNameLabel);

                // The notes label has a fixed requested height of 150; HasUnevenRows, set below,
                // lets the list size each row from its content.
                Label dateLabel = new Label
                {
                    HeightRequest = 150,
                    VerticalOptions = LayoutOptions.Center,
                };
                dateLabel.SetBinding(Label.TextProperty, "notes");
                dateLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                stackVertically.Children.Add(dateLabel);

                Label priceLabel = new Label();
                priceLabel.SetBinding(Label.TextProperty, "_paxcount");
                priceLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                stackVertically.Children.Add(priceLabel);

                Label enddate = new Label();
                enddate.SetBinding(Label.TextProperty, "_enddate");
                enddate.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentDetails");
                stackVertically.Children.Add(enddate);
                mainGrid.Children.Add(stackVertically);

                SWP.Content = mainGrid;

                var viewCell = new ViewCell
                {
                    View = SWP,
                };
                // Appearing fires each time the cell comes into view, so icons are set again
                // whenever a cell is shown.
                viewCell.Appearing += Cell_Appearing;
                return viewCell;
            });
            // Row taps are handled in OnItemSelected, and swipes in the Invoked handlers.
            LVW_Events.ItemSelected += OnItemSelected;
            LVW_Events.HasUnevenRows = true;
        }

        public async void Handle_MenuClicked(object sender, System.EventArgs e)
        {
        
        }
#region Event Handlers

        

        /// <summary>
        /// Expects the cell built by the template above: the casts assume the sender is a ViewCell
        /// whose View is a SwipeView. Any swipe item whose text is null, empty or whitespace gets
        /// an icon instead, "slide_indicator" on the right side and "swipe" on the left.
        /// </summary>
        public void Cell_Appearing(object sender, EventArgs e)
        {
            ViewCell viewCell = (ViewCell)sender;
            SwipeView swipeView = (SwipeView)viewCell.View;
            foreach (SwipeItem swipeItem in swipeView.RightItems)
            {
                if (string.IsNullOrWhiteSpace(swipeItem.Text))
                {
                    swipeItem.IconImageSource = "slide_indicator";
                }
            }

            foreach (SwipeItem swipeItem in swipeView.LeftItems)
            {
                if (string.IsNullOrWhiteSpace(swipeItem.Text))
                {
                    swipeItem.IconImageSource = "swipe";
                }
            }
        }


        void SWP_Confirmation_Invoked(object sender, EventArgs e)
        {

            // Swipe handlers act on the row that was swiped, taken from the swipe item's binding
            // context, so they do not depend on LVW_Events.SelectedItem.
            var m = (EventsModel)((SwipeItem)sender).BindingContext;
            var item1 = m;
            // The clear is queued on the main thread, so it runs after this handler has returned.
            Device.BeginInvokeOnMainThread(() =>
            {
                LVW_Events.SelectedItem = null;
            });
            // A pax count of exactly zero only shows a short red toast; any other value, negative
            // included, goes on to log analytics.
            if (item1.paxcount == 0)
            {
                Services.CrossDialogService.Current.ShowToast(text: LanguageResource.nopaxentered, backgroundColor: Color.FromHex("#ff4747"), duration: ToastDuration.Short);

            }
            else
            {
                var data = new Dictionary<string, object>();
                data.Clear();
                // All three keys carry the same value; for paxcount 4 the event is sent with
                // StartRes=4, StartToTravelRes=4 and PaxCount=4.
                data.Add("StartRes", item1.paxcount);
                data.Add("StartToTravelRes", item1.paxcount);
                data.Add("PaxCount", item1.paxcount);
                Services.FirebaseEventAnalyticsService.SetEvent("PAXCOUNT_BY_GUIDE", data);

                // The screen view is logged after the pax count event, and only when the count is
                // non-zero.
                Services.FirebaseEventAnalyticsService.SetScreenView("EVENTS", Services.FirbaseScreenName.Events);
                    LVW_Events.SelectedItem = null;
             
            }
        }
        /// <summary>
        /// Opens ActivityPendingAddPage modally with a new EventsPendingModel that copies nine
        /// fields from the swiped row; the row's own model object is not handed to the page.
        /// </summary>
        async void SWP_Pending_Invoked(object sender, EventArgs e)
        {

            var m = (EventsModel)((SwipeItem)sender).BindingContext;
            await Navigation.PushModalAsync(new ActivityPendingAddPage
            {
                BindingContext = new EventsPendingModel
                {
                    agentregid = m.agentregid,
                    eventdate = m.eventdate,
                    city = m.city,
                    guidename = m.guidename,
                    rlat = m.rlat,
                    rlong = m.rlong,
                    activityid = m.activityid,
                    koders = m.koders,
                    senderid = m.senderid,
                }
            });
        }

        /// <summary>
        /// Pushes ActivityUploadPage onto the navigation stack, not modally, and does not await it.
        /// ActivityTitle is copied from Notes, while notes is copied from notes.
        /// </summary>
        void SWP_Edit_Invoked(object sender, EventArgs e)
        {

            var m = (EventsModel)((SwipeItem)sender).BindingContext;
            var item1 = m;
            Device.BeginInvokeOnMainThread(() =>
            {
                LVW_Events.SelectedItem = null;
            });
            Navigation.PushAsync(new ActivityUploadPage
            {
                BindingContext = new EventsModel
                {
                    agentregid = item1.agentregid,
                    agentid = item1.agentid,
                    eventdate = item1.eventdate,
                    guidetype = item1.guidetype,
                    notes = item1.notes,
                    city = item1.city,
                    guidename = item1.guidename,
                    agentreg = item1.agentreg,
                    activityid = item1.activityid,
                    ActivityTitle = item1.Notes,
                }
            });
        }
#endregion
        #region Methods
        /// <summary>
        /// Reads the selection from LVW_Events rather than from args. Clearing the selection below
        /// raises this event again with no selected item, and the null check ends that second call.
        /// </summary>
        async void OnItemSelected(object sender, SelectedItemChangedEventArgs args)
        {
            var m = (EventsModel)LVW_Events.SelectedItem;
            var item1 = m;
            if (item1 == null)
                return;
            Device.BeginInvokeOnMainThread(() =>
         {
             LVW_Events.SelectedItem = null;
         });

            // A row whose agentregid is 0 also logs the swipe tooltip screen view before the
            // detail page opens.
            if (item1.agentregid == 0)
            {
                Services.FirebaseEventAnalyticsService.SetScreenView("ACT_SWIPE_TO_VIEW_ACTIVITIES", 
                    Services.FirbaseScreenName.FirebaseSwipeTooltip);
            }

            // The detail page gets a new EventsModel with the row's fields, including paxcount,
            // actsource and ActivityTitle taken from Notes.
            await Navigation.PushModalAsync(new SessionDetailPanel
            {
                BindingContext = new EventsModel
                {
                    agentregid = m.agentregid,
                    eventdate = m.eventdate,
                    Title = m.Title,
                    city = m.city,
                    guidename = m.guidename,
                    rlat = m.rlat,
                    rlong = m.rlong,
                    activityid = m.activityid,
                    koders = m.koders,
                    senderid = m.senderid,
                    paxcount = item1.paxcount,
                    ActivityTitle = item1.Notes,
                    actsource = item1.actsource
                }
            }) ;
        }
        #endregion
    }
}
