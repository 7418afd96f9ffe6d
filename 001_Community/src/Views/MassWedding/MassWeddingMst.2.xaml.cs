/*
 * Builds a code-only Xamarin.Forms page for managing mass-wedding configuration rows. A main list,
 * an add button, four hidden panels (the add form and three record lists) and a busy overlay are
 * stacked in one AbsoluteLayout. Each time the page appears it fills the organiser picker from
 * ClassSamajMst, reads the configured start date into min, and sets the date pickers' minimums
 * from it. It then splits MassWed_Config_Mst into three lists by comparing startdate with min and
 * enddate with today. Save writes the row to the local database first, then posts it through
 * MassWedService when the device is online and Menu_Rights allows it. The tables dt to dt4 and the
 * field min are shared by these methods, so min must be set before any Show_* method runs.
 */
using Community.AppResources;
using Community.Controls;
using Community.Models;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Community.Views.MassWedding
{
    public partial class MassWeddingMst : ContentPage
    {
        /// <summary>
        /// Holds the organiser rows behind PicCommunity. Get_CommunityNameOfSamaj refills this same
        /// table on every call, and GetSamajName() searches it in memory.
        /// </summary>
        private readonly DataTable dt = new DataTable();
        /// <summary>
        /// Holds the rows whose startdate is on or after min's date; it is refilled by
        /// Show_new_data and shown in ListNew.
        /// </summary>
        private readonly DataTable dt2 = new DataTable();
        /// <summary>
        /// Holds the rows whose startdate is before min's date and whose enddate is today or later;
        /// it is filled by Show_approved_data.
        /// </summary>
        private readonly DataTable dt3 = new DataTable();
        /// <summary>
        /// Holds the rows whose startdate is before min's date and whose enddate is before today;
        /// it is filled by Show_nointerest_data.
        /// </summary>
        private readonly DataTable dt4 = new DataTable();
        /// <summary>
        /// Read once from the "main" settings store when the page is constructed. It is used as
        /// comm_code in queries and inserts, and GetSamajName() matches it against sam_id.
        /// </summary>
        private readonly string com_mst = SQLite.DependencyService.SQLite.Database.GetItemByDataKey("main", DataKey.id).value;
        /// <summary>
        /// Also read at construction. It is interpolated into the configuration and organiser
        /// queries and saved with each new row.
        /// </summary>
        private readonly string countrycode = SQLite.DependencyService.SQLite.Database.GetItemByDataKey("main", DataKey.countrycode).value;
        private string max_allowed;
        /// <summary>
        /// Set in OnAppearing. Its date part is the boundary the three Show_* queries use to split
        /// records.
        /// </summary>
        private DateTime min;
        private DateTime minenddate;

        private Label RowCounts;
        private ListView ListDetail;
        private StackLayout FloatingActionButton;
        /// <summary>
        /// The add form panel. Like every panel from CreatePanel it starts hidden, and
        /// FloatingActionButton_Clicked shows it.
        /// </summary>
        private ContentView AddEdit_Data;
        private CustomDatePicker weddingdate;
        private CustomDatePicker startdate;
        private CustomDatePicker enddate;
        private CustomEditor details;
        private CheckBox allow_girls;
        private CheckBox allow_boys;
        private StackLayout StkCommunity;
        private CustomPicker PicCommunity;
        private Button BtnSave;
        private Button BtnDelete;
        private Button BtnClose;
        private ContentView ShowNew;
        private ListView ListNew;
        private Button BTN_CloseNew;
        private ContentView ShowApproved;
        private ListView ListApproved;
        private Button BTN_CloseApproved;
        private ContentView ShowNointerest;
        private ListView ListNoInterest;
        private Button BTN_CloseNoInterest;
        /// <summary>
        /// The busy overlay is added last to the AbsoluteLayout, so when visible it covers every
        /// other child.
        /// </summary>
        private ContentView overlay;

        public MassWeddingMst()
        {
            // Calls the code-built InitializeComponent below, so every control field exists before
            // OnAppearing touches it.
            InitializeComponent();
        }

        /// <summary>
        /// Builds the whole view tree in code. Children of the final AbsoluteLayout are drawn in
        /// the order added: main list, add button, add form, the three list panels, then the
        /// overlay. The picker's ItemsSource binding set here is replaced later, when
        /// GetSamajName_ItemSourceLogic assigns a DataView directly.
        /// </summary>
        private void InitializeComponent()
        {
            SetDynamicResource(VisualElement.StyleProperty, "ContBack");

            RowCounts = new Label { HorizontalOptions = LayoutOptions.End, Margin = new Thickness(0, 0, 10, 0) };
            RowCounts.SetDynamicResource(VisualElement.StyleProperty, "RowCounter");

            ListDetail = CreateList(150, ListDetail_ItemSelected, new DataTemplate(new ListDetailTemplate { root = this }.LoadDataTemplate));

            var detailLayout = new StackLayout { Spacing = 0, Children = { RowCounts, ListDetail } };
            AbsoluteLayout.SetLayoutBounds(detailLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(detailLayout, AbsoluteLayoutFlags.All);

            var addButton = new Button { ImageSource = "icon_add.png", BorderColor = Color.Transparent, BackgroundColor = Color.Transparent };
            addButton.Clicked += FloatingActionButton_Clicked;
            FloatingActionButton = new StackLayout { Children = { addButton } };
            AbsoluteLayout.SetLayoutFlags(FloatingActionButton, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(FloatingActionButton, new Rectangle(0.95, 1.75, 0.18, 0.5));

            weddingdate = CreateDatePicker();
            startdate = CreateDatePicker();
            enddate = CreateDatePicker();

            var weddingDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0),
                Children =
                {
                    CreateEntryLabel("Wedding Date"),
                    new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2, Children = { CreateEditorFrame(weddingdate) } }
                }
            };

            var startDateLabel = CreateEntryLabel("Reg. Start Date");
            startDateLabel.HorizontalOptions = LayoutOptions.Start;
            var registrationGrid = CreateTwoColumnGrid(
                new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, HorizontalOptions = LayoutOptions.Fill, Children = { startDateLabel, CreateEditorFrame(startdate) } },
                new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, HorizontalOptions = LayoutOptions.Fill, Children = { CreateEntryLabel("Reg. End Date"), CreateEditorFrame(enddate) } });

            details = new CustomEditor { Keyboard = Keyboard.Default, HeightRequest = 100 };
            details.SetDynamicResource(VisualElement.StyleProperty, "ObjEntry");
            var detailsLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0),
                Children = { CreateEntryLabel(AppResources.Resources.InformationTitle), CreateEditorFrame(details) }
            };

            var femaleLabel = CreateEntryLabel("Female ");
            femaleLabel.VerticalTextAlignment = TextAlignment.Center;
            allow_girls = new CheckBox { VerticalOptions = LayoutOptions.Center };
            allow_boys = new CheckBox { VerticalOptions = LayoutOptions.Center };
            var genderGrid = CreateTwoColumnGrid(
                new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, HorizontalOptions = LayoutOptions.Fill, Children = { femaleLabel, allow_girls } },
                new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, HorizontalOptions = LayoutOptions.Fill, Children = { CreateEntryLabel("Male"), allow_boys } });

            var organizedByLabel = CreateEntryLabel(AppResources.Resources.OrganizedBy);
            organizedByLabel.Margin = new Thickness(0, 10, 0, 0);
            organizedByLabel.HorizontalOptions = LayoutOptions.Start;
            PicCommunity = new CustomPicker { ItemDisplayBinding = new Binding("dispname") };
            PicCommunity.SetBinding(Picker.ItemsSourceProperty, new Binding("ClassSamajMst"));
            PicCommunity.SetDynamicResource(VisualElement.StyleProperty, "ObjPicker");
            StkCommunity = new StackLayout { Orientation = StackOrientation.Vertical, Spacing = 0, Children = { organizedByLabel, CreateEditorFrame(PicCommunity) } };

            BtnSave = CreateThemeButton(AppResources.Resources.BTNSave, BtnSave_Clicked);
            BtnDelete = CreateThemeButton(AppResources.Resources.BTNDelete, BtnDelete_Clicked);
            BtnClose = CreateThemeButton(AppResources.Resources.BTNClose, BtnClose_Clicked);
            var buttonLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0),
                Children = { BtnSave, BtnDelete, BtnClose }
            };

            AddEdit_Data = CreatePanel(weddingDateLayout, registrationGrid, detailsLayout, genderGrid, StkCommunity, buttonLayout);

            ListNew = CreateList(350, ListNew_ItemSelected, new DataTemplate(new ListNewTemplate { root = this }.LoadDataTemplate));
            BTN_CloseNew = CreateThemeButton("Close", BTN_CloseNew_Clicked);
            ShowNew = CreatePanel(ListNew, BTN_CloseNew);

            ListApproved = CreateList(350, ListNew_ItemSelected, new DataTemplate(new ListApprovedTemplate { root = this }.LoadDataTemplate));
            BTN_CloseApproved = CreateThemeButton("Close", BTN_CloseApproved_Clicked);
            ShowApproved = CreatePanel(ListApproved, BTN_CloseApproved);

            ListNoInterest = CreateList(350, ListNoInterest_ItemSelected, new DataTemplate(new ListNoInterestTemplate { root = this }.LoadDataTemplate));
            BTN_CloseNoInterest = CreateThemeButton("Close", BTN_CloseNoInterest_Clicked);
            ShowNointerest = CreatePanel(ListNoInterest, BTN_CloseNoInterest);

            var indicator = new ActivityIndicator { IsRunning = true };
            indicator.SetDynamicResource(VisualElement.StyleProperty, "ThemeActivityIndicator");
            overlay = new ContentView
            {
                IsVisible = false,
                Content = new StackLayout
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { indicator }
                }
            };
            overlay.SetDynamicResource(VisualElement.StyleProperty, "ThemeOverlayWaiting");

            Content = new AbsoluteLayout
            {
                Children = { detailLayout, FloatingActionButton, AddEdit_Data, ShowNew, ShowApproved, ShowNointerest, overlay }
            };
        }

        /// <summary>
        /// Styles the label through the EntryLabel dynamic resource, so its look is changed in app
        /// resources rather than here.
        /// </summary>
        private static Label CreateEntryLabel(string text)
        {
            var label = new Label { Text = text };
            label.SetDynamicResource(VisualElement.StyleProperty, "EntryLabel");
            return label;
        }

        /// <summary>
        /// Wraps any view (picker, editor or date picker) in a Frame styled by the EditorFrame
        /// resource.
        /// </summary>
        private static Frame CreateEditorFrame(View content)
        {
            var frame = new Frame { Content = content };
            frame.SetDynamicResource(VisualElement.StyleProperty, "EditorFrame");
            return frame;
        }

        private static CustomDatePicker CreateDatePicker()
        {
            // The format only affects how the date is displayed. Saved values come from Date and
            // are formatted separately when stored.
            var picker = new CustomDatePicker { Format = "dd-MMM-yyyy" };
            picker.SetDynamicResource(VisualElement.StyleProperty, "ObjDatePicker");
            return picker;
        }

        private static Grid CreateTwoColumnGrid(View left, View right)
        {
            // The two columns have equal star widths (5 and 5), so each child gets half the width
            // of the single auto-height row.
            var grid = new Grid
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 5),
                RowDefinitions = { new RowDefinition { Height = GridLength.Auto } },
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
                }
            };
            // The left view goes in column 0 and the right view in column 1 of row 0.
            grid.Children.Add(left, 0, 0);
            grid.Children.Add(right, 1, 0);
            return grid;
        }

        /// <summary>
        /// The handler is subscribed here. Attaching it again elsewhere would make one click run it
        /// twice.
        /// </summary>
        private static Button CreateThemeButton(string text, EventHandler clicked)
        {
            var button = new Button { Text = text };
            button.SetDynamicResource(VisualElement.StyleProperty, "ThemeButton");
            button.Clicked += clicked;
            return button;
        }

        /// <summary>
        /// HasUnevenRows lets each templated row size itself. The height argument caps the list:
        /// 150 for the main list, 350 inside panels.
        /// </summary>
        private static ListView CreateList(double height, EventHandler<SelectedItemChangedEventArgs> itemSelected, DataTemplate template)
        {
            var list = new ListView
            {
                HeightRequest = height,
                Margin = new Thickness(5),
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None
            };
            list.ItemSelected += itemSelected;
            list.SetDynamicResource(VisualElement.StyleProperty, "ThemeListView");
            list.ItemTemplate = template;
            return list;
        }

        /// <summary>
        /// Stacks the given views, in argument order, inside a white card.
        /// </summary>
        private static ContentView CreatePanel(params View[] children)
        {
            var content = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0)
            };
            foreach (var child in children)
            {
                content.Children.Add(child);
            }

            // The card sits in a vertical ScrollView so tall content such as the add form still
            // fits. The returned view has a tinted backdrop, starts hidden, and callers show it by
            // setting IsVisible.
            var panel = new ContentView
            {
                BackgroundColor = Color.FromHex("#C0808080"),
                IsVisible = false,
                Content = new ScrollView { Orientation = ScrollOrientation.Vertical, Content = content }
            };
            // Proportional bounds of 0,0,1,1 with the All flag make the panel cover the whole
            // AbsoluteLayout.
            AbsoluteLayout.SetLayoutBounds(panel, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(panel, AbsoluteLayoutFlags.All);
            return panel;
        }

        /// <summary>
        /// Runs on every appearance, so the picker and all three lists are reloaded each time the
        /// user returns to the page.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Queued on the main thread because the body sets picker and list properties directly.
            // The order inside matters: min must be final before the minimums and the Show_*
            // queries read it.
            Device.BeginInvokeOnMainThread(() =>
            {
                var c1 = MassWedService.Refreshdata(true, true);
                // Fills PicCommunity and dt. With no key argument, a country that has only one
                // organiser ends up with nothing selected.
                GetSamajName_ItemSourceLogic("1");
                // Passing true keeps the time of day. If no start date is stored (empty or "0"),
                // the fallback is the current moment.
                min = GetMinimumconfiguration_Start(true, $"Select startdate,enddate From MassWed_Config_Mst where countrycode ={countrycode} and comm_code={com_mst}");
                // min is then replaced by the value ServiceConfigMst.GetStartenddate returns for
                // the country.
                min = ServiceConfigMst.GetStartenddate(
                    countrycode, d: min);
                var min1 = min;
                DateTime min2 = new DateTime();
                // If min falls on today, one second is added. For example, a min of 10:15:00 today
                // becomes a minimum of 10:15:01; on any other day min is used unchanged.
                if (min1.Date == DateTime.Now.Date)
                {
                    min2 = min1.AddSeconds(1);
                }
                else
                {
                    min2 = min1;
                }
                // All three pickers share this minimum, so none of them offers an earlier date.
                weddingdate.MinimumDate = min2;
                startdate.MinimumDate = min2;
                enddate.MinimumDate = min2;
                // Passing false returns the stored Enddate as parsed, or today's midnight when
                // there is none.
                minenddate = GetMinimumconfiguration_End(false, $"Select Count,enddate From MassWed_Config_Mst where countrycode ={countrycode} and comm_code={com_mst}");
                // Together these three queries place each row with Count above 0 and non-NULL
                // dates in exactly one list, because their conditions are complements on startdate
                // and enddate.
                Show_new_data();
                Show_approved_data();
                Show_nointerest_data();
                overlay.IsVisible = false;
            });
        }

        /// <summary>
        /// Reads one string value from the query. Empty or "0" means nothing is configured, and the
        /// result falls back to the current moment (isMinutes) or today's midnight. Otherwise the
        /// text goes through Convert.ToDateTime, which parses with the current culture and throws
        /// FormatException on text it can't read. isMinutes false keeps only the date part.
        /// </summary>
        public static DateTime GetMinimumconfiguration_Start(bool isMinutes, string query)
        {
            var min = MassWedDatabase.Database.QuerySingleRecordOnDataBase<string>(query);
            if (min == "0" || string.IsNullOrEmpty(min))
            {
                if (isMinutes)
                {
                    return DateTime.Now;
                }
                else
                {
                    return DateTime.Now.Date;
                }
            }
            else
            {
                var minDate = Convert.ToDateTime(min);

                if (isMinutes)
                {
                    return minDate;
                }
                else
                {
                    return minDate.Date;
                }
            }
        }

        /// <summary>
        /// Reads a MassWeddingMst_Config record and uses its Enddate. With no Enddate, the result
        /// is now plus one day (isMinutes) or today's midnight. Otherwise the parsed Enddate is
        /// returned with its time kept, whatever isMinutes is.
        /// </summary>
        public static DateTime GetMinimumconfiguration_End(bool isMinutes, string query)
        {
            var min = MassWedDatabase.Database.QuerySingleRecordOnDataBase<MassWeddingMst_Config>(query);
            if (min.Enddate == null)
            {
                if (isMinutes)
                {
                    // 24 * 60 minutes is one day ahead of the current moment.
                    return DateTime.Now.AddMinutes(24 * 60);
                }
                else
                {
                    return DateTime.Now.Date;
                }
            }
            else
            {
                var minDate = Convert.ToDateTime(min.Enddate);

                if (isMinutes)
                {
                    return minDate;
                }
                else
                {
                    return minDate;
                }
            }
        }

        /// <summary>
        /// Runs on a worker thread via Task.Run. The local insert comes first, so the row stays in
        /// the local table even when the upload is skipped or its response reports failure.
        /// </summary>
        private async void BtnSave_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                try
                {
                    // The new Count is one more than the highest stored for this country and
                    // community, or 1 when none exist. For example, existing counts 1 and 3 give
                    // 4.
                    string maxcountraw = $"Select (ifnull(max(Count),0)+1) From MassWed_Config_Mst where countrycode ={countrycode} and comm_code={com_mst}";
                    var a = MassWedDatabase.Database.QuerySingleRecordOnDataBase<int>(maxcountraw);
                    string insertrow = "Insert Into MassWed_Config_Mst (countrycode,comm_code,bride_boys,bride_girls,samaj_id,Count,startdate,enddate,Details,weddingdate)" +
                    "values(?,?,?,?,?,?,?,?,?,?)";
                    // If the picker has no selection, the cast gives null and indexing it throws.
                    // The catch block below then shows the error text.
                    var samajId = ((DataRowView)PicCommunity.SelectedItem)["sam_id"].ToString();
                    // Booleans and dates are stored as their default interpolated strings
                    // ("True"/"False" and current-culture date text), while the post object below
                    // sends the booleans as bool.
                    MassWedDatabase.Database.Execute(insertrow, countrycode, com_mst, $"{allow_boys.IsChecked}", $"{allow_girls.IsChecked}", samajId, a, $"{startdate.Date}", $"{enddate.Date}", $"{details.Text}", $"{weddingdate.Date}");
                    MassWeddingMst_Postparameter post = new MassWeddingMst_Postparameter()
                    {
                        bride_boys = allow_boys.IsChecked,
                        bride_girls = allow_girls.IsChecked,
                        samaj_id = samajId,
                        count = a,
                        startdate = $"{startdate.Date}",
                        enddate = $"{enddate.Date}",
                        Details = $"{details.Text}",
                        countrycode = countrycode,
                        comm_code = $"{com_mst}",
                        weddingdate = $"{weddingdate.Date}"
                    };
                    BaseViewModel a1 = new BaseViewModel();
                    // Uploading happens only when the device reports internet access. When
                    // offline, the locally inserted row is kept and the offline success alert is
                    // shown.
                    bool isConnected = Connectivity.NetworkAccess == NetworkAccess.Internet;
                    if (isConnected)
                    {
                        // When Menu_Rights(1) returns false, no alert appears and the form stays
                        // open.
                        if (await a1.Menu_Rights(1))
                        {
                            var a2 = await MassWedService.Insert(post);
                            UserDialogs.Instance.HideLoading();
                            if (a2.Success == true)
                            {
                                // Re-reads the local table so the new row appears in ListNew
                                // before the server's message is shown.
                                Device.InvokeOnMainThreadAsync(() => Show_new_data());
                                await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert("Confirmation", $" {a2.Message}", "OK"));

                                Device.InvokeOnMainThreadAsync(() => AddEdit_Data.IsVisible = false);
                                Device.InvokeOnMainThreadAsync(() => overlay.IsVisible = false);
                                await Device.InvokeOnMainThreadAsync(() => MassWeddingMst.IsRefresh(SelectType.NEW));
                            }
                            else
                            {
                                await Application.Current.MainPage.DisplayAlert("Alert", $" {a2.Message}", "OK");
                            }
                        }
                    }
                    else
                    {
                        // In the offline branch, the list is reloaded, the overlay and form are
                        // hidden, and then the alert is shown.
                        await Device.InvokeOnMainThreadAsync(() => Show_new_data());
                        await Device.InvokeOnMainThreadAsync(() => overlay.IsVisible = false);
                        await Device.InvokeOnMainThreadAsync(() => AddEdit_Data.IsVisible = false);
                        await Application.Current.MainPage.DisplayAlert("Confirmation", $" Data Saved sucessfully", "OK");
                        GC.Collect();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception in the steps above, whether from the database, a missing
                    // picker selection or the upload, ends here and is reported as an alert.
                    UserDialogs.Instance.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.Resources.Alert, $" Error: {ex.Message}", "OK");
                }
            });
        }

        /// <summary>
        /// Asks for confirmation in an action sheet whose destruction button is BTNOK. Only that
        /// choice passes ListNew.SelectedItem, converted to int, to MassWedService.Delete. On
        /// success, the message alert is awaited first and ListNew is reloaded after it.
        /// </summary>
        private async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                try
                {
                    var actionSheet = await Device.InvokeOnMainThreadAsync(() =>
                    Application.Current.MainPage.DisplayActionSheet(AppResources.Resources.Confirmation, AppResources.Resources.BTNCancel, AppResources.Resources.BTNOK, AppResources.Resources.Registration));

                    // The check compares against the same localized resource strings passed to the
                    // sheet, so both must use the same keys.
                    if (actionSheet == AppResources.Resources.BTNOK)
                    {
                        UserDialogs.Instance.ShowLoading(AppResources.Resources.Waitingmessag);
                        var a = await MassWedService.Delete(Convert.ToInt32(ListNew.SelectedItem));
                        UserDialogs.Instance.HideLoading();
                        if (a.Success)
                        {
                            await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(AppResources.Resources.Confirmation, $" {a.Message}", "OK"));
                            await Device.InvokeOnMainThreadAsync(() => Show_new_data());
                        }
                        else
                        {
                            await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(AppResources.Resources.Alert, $" {a.Message}", "OK"));
                        }
                    }
                    else if (actionSheet == AppResources.Resources.BTNCancel)
                    {
                        // Cancel hides the overlay and re-enables the form inputs. Choosing the
                        // Registration option matches neither branch and does nothing.
                        await Device.InvokeOnMainThreadAsync(() => OverlayHidden(false));
                    }
                }
                catch (Exception ex)
                {
                    // Errors from the sheet, the service or the conversion are shown, then the
                    // inputs are re-enabled.
                    UserDialogs.Instance.HideLoading();
                    await Application.Current.MainPage.DisplayAlert(AppResources.Resources.Error, $" {ex.Message}", "OK");
                    OverlayHidden(false);
                }
            });
        }

        /// <summary>
        /// Clears ListNew's selection and then hides the add form, so the form ends hidden whatever
        /// state it was in.
        /// </summary>
        private async void BtnClose_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                AddEdit_Data.IsVisible = true;
                overlay.IsVisible = false;
                await Device.InvokeOnMainThreadAsync(() => ListNew.SelectedItem = null);
                await Device.InvokeOnMainThreadAsync(() => AddEdit_Data.IsVisible = false);
            });
        }

        /// <summary>
        /// Clears the selection at once, so main list rows only flash when tapped and can be tapped
        /// again.
        /// </summary>
        private void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Each of the three panel Close handlers clears ListNew's selection and hides its own
        /// panel.
        /// </summary>
        private async void BTN_CloseNew_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                AddEdit_Data.IsVisible = true;
                overlay.IsVisible = false;
                await Device.InvokeOnMainThreadAsync(() => ListNew.SelectedItem = null);
                await Device.InvokeOnMainThreadAsync(() => ShowNew.IsVisible = false);
            });
        }

        private async void BTN_CloseApproved_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                AddEdit_Data.IsVisible = true;
                overlay.IsVisible = false;
                await Device.InvokeOnMainThreadAsync(() => ListNew.SelectedItem = null);
                await Device.InvokeOnMainThreadAsync(() => ShowApproved.IsVisible = false);
            });
        }

        private async void BTN_CloseNoInterest_Clicked(object sender, EventArgs e)
        {
            await Task.Run(async () =>
            {
                AddEdit_Data.IsVisible = true;
                overlay.IsVisible = false;
                await Device.InvokeOnMainThreadAsync(() => ListNew.SelectedItem = null);
                await Device.InvokeOnMainThreadAsync(() => ShowNointerest.IsVisible = false);
            });
        }

        /// <summary>
        /// Shared by ListNew and ListApproved; it only clears the tapped row's selection.
        /// </summary>
        private void ListNew_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            ((ListView)sender).SelectedItem = null;
        }

        /// <summary>
        /// Opens the add form only when the user's own community (com_mst) is found in dt with a
        /// display name; otherwise an information alert is shown. Every input is then reset: picker
        /// cleared and enabled, all three dates set to now, details emptied, both boxes unchecked,
        /// Delete hidden and Save relabelled.
        /// </summary>
        private async void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            // The parameterless GetSamajName searches the in-memory dt, so
            // GetSamajName_ItemSourceLogic must have filled it first, as OnAppearing does.
            if (string.IsNullOrEmpty(GetSamajName()?.CommName))
            {
                await Device.InvokeOnMainThreadAsync(() => Application.Current.MainPage.DisplayAlert(AppResources.Resources.InformationTitle, AppResources.Resources.DefaultCommissinPopuptext, "OK"));
                return;
            }
            // The overlay stays visible while the form is open. Save, Close and the Cancel path of
            // Delete hide it again.
            overlay.IsVisible = true;
            await Device.InvokeOnMainThreadAsync(() => BtnSave.Text = "Save");
            await Device.InvokeOnMainThreadAsync(() => overlay.InputTransparent = false);
            await Device.InvokeOnMainThreadAsync(() => AddEdit_Data.IsVisible = true);
            await Device.InvokeOnMainThreadAsync(() => BtnDelete.IsVisible = false);
            await Device.InvokeOnMainThreadAsync(() => PicCommunity.SelectedItem = null);
            await Device.InvokeOnMainThreadAsync(() => PicCommunity.IsEnabled = true);
            await Device.InvokeOnMainThreadAsync(() => weddingdate.Date = DateTime.Now);
            await Device.InvokeOnMainThreadAsync(() => startdate.Date = DateTime.Now);
            await Device.InvokeOnMainThreadAsync(() => enddate.Date = DateTime.Now);
            await Device.InvokeOnMainThreadAsync(() => details.Text = null);
            await Device.InvokeOnMainThreadAsync(() => allow_girls.IsChecked = false);
            await Device.InvokeOnMainThreadAsync(() => allow_boys.IsChecked = false);
        }

        #region Method

        public class UpdateTimer_MassWedding
        {
            /// <summary>
            /// Static, so one value is shared by the whole app rather than kept per page.
            /// </summary>
            public static string logstatus { get; set; }
        }

        internal enum SelectType
        {
            NEW,
            View
        }

        internal static void IsRefresh(SelectType selectType)
        {
            switch (selectType)
            {
                case SelectType.NEW:
                    {
                        break;
                    }
                case SelectType.View:
                    {
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Shows or hides the overlay and sets the form inputs to the opposite state: true shows
        /// the overlay and disables them, false hides it and enables them. The three buttons are
        /// not changed.
        /// </summary>
        private void OverlayHidden(bool entry)
        {
            overlay.IsVisible = entry;
            StkCommunity.IsEnabled = !entry;
            weddingdate.IsEnabled = !entry;
            startdate.IsEnabled = !entry;
            enddate.IsEnabled = !entry;
            details.IsEnabled = !entry;
            allow_girls.IsEnabled = !entry;
            allow_boys.IsEnabled = !entry;
        }

        public static bool IsValidated()
        {
            return true;
        }

        /// <summary>
        /// Binds the picker to the DefaultView of the shared dt (dt_l21 is that same table), then
        /// sorts that view by dispname. The ToTable copy is only used for its row count. With more
        /// than one row the first item is selected. With one row or none, the first is selected
        /// only for key "ModifyRecords"; otherwise the selection is cleared.
        /// </summary>
        public void GetSamajName_ItemSourceLogic(string v, string key = "")
        {
            DataTable dt_l21 = Get_CommunityNameOfSamaj(countrycode, $"Select sam_id,dispname,name_of_the_samaj from ClassSamajMst where countrycode={countrycode}");

            PicCommunity.ItemsSource = dt_l21.DefaultView;
            DataView dv = dt_l21.DefaultView;
            dv.Sort = "dispname";
            DataTable dt_l2 = dv.ToTable();
            if (dt_l2.Rows.Count > 1)
            {
                PicCommunity.SelectedIndex = 0;
            }
            else
            {
                if (key == "ModifyRecords")
                {
                    PicCommunity.SelectedIndex = 0;
                }
                else
                {
                    PicCommunity.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// Adds the three columns on the first call only; untyped DataTable columns default to
        /// string. Rows are then cleared and refilled, so the table always reflects the latest
        /// query.
        /// </summary>
        public DataTable Get_CommunityNameOfSamaj(string countrycode, string qry)
        {
            if (dt.Columns.Count == 0)
            {
                dt.Columns.Add("sam_id");
                dt.Columns.Add("dispname");
                dt.Columns.Add("name_of_the_samaj");
            }
            dt.Clear();
            // Each item is read as a DbDataReader by column name, so the query must select sam_id,
            // dispname and name_of_the_samaj.
            var entityData = MassWedDatabase.Database.ExecuteReaderOnDataBase(qry);
            foreach (System.Data.Common.DbDataReader item in entityData)
            {
                var dr = dt.NewRow();
                dr["sam_id"] = item["sam_id"];
                dr["dispname"] = item["dispname"];
                dr["name_of_the_samaj"] = item["name_of_the_samaj"];
                dt.Rows.Add(dr);
            }
            return dt;
        }

        /// <summary>
        /// Lists rows with Count above 0 whose startdate is on or after min's date. The bound is a
        /// quoted literal built from min with Constants.GetDateFormat().
        /// </summary>
        private void Show_new_data()
        {
            var mstquery = $"select * from MassWed_Config_Mst where Count >0 and startdate >={ToSqlLiteral(min.Date.ToString(Constants.GetDateFormat()))}";
            // Rows are cleared on every call, and columns are added only on the first. Later
            // appearances reuse the same schema.
            dt2.Clear();
            if (dt2.Columns.Count == 0)
            {
                dt2.Columns.Add("Count");
                dt2.Columns.Add("name_of_the_samaj");
                dt2.Columns.Add("dispname");
                dt2.Columns.Add("bride_boys");
                dt2.Columns.Add("bride_girls");
                dt2.Columns.Add("Details");
                dt2.Columns.Add("startdate");
                dt2.Columns.Add("enddate");
                dt2.Columns.Add("weddingdate");
            }
            var entityData = MassWedDatabase.Database.ExecuteReaderOnDataBase(mstquery);

            foreach (System.Data.Common.DbDataReader item in entityData)
            {
                var parameter = item;
                var dr = dt2.NewRow();
                dr["Count"] = parameter["Count"];
                // GetSamajName is called twice per record with the same arguments, once for each
                // name.
                dr["name_of_the_samaj"] = GetSamajName(parameter["countrycode"], parameter["comm_code"], parameter["samaj_id"]).name_of_the_samaj;
                dr["dispname"] = GetSamajName(parameter["countrycode"], parameter["comm_code"], parameter["samaj_id"]).dispname;
                dr["bride_boys"] = parameter["bride_boys"];
                dr["bride_girls"] = parameter["bride_girls"];
                dr["Details"] = parameter["Details"];
                dr["startdate"] = parameter["startdate"];
                dr["enddate"] = parameter["enddate"];
                dr["weddingdate"] = parameter["weddingdate"];
                dt2.Rows.Add(dr);
            }

            // ListNew is bound to the DefaultView of dt2, so the refilled rows are what the list
            // shows.
            DataView dv1 = dt2.DefaultView;
            ListNew.ItemsSource = dv1;
        }

        /// <summary>
        /// Lists rows with Count above 0 whose startdate is before min's date and whose enddate is
        /// today or later. Both bounds are quoted literals in the Constants.GetDateFormat() format.
        /// </summary>
        public void Show_approved_data()
        {
            var mstquery = $"select * from MassWed_Config_Mst where Count >0 and startdate <{ToSqlLiteral(min.Date.ToString(Constants.GetDateFormat()))} and  enddate >={ToSqlLiteral(DateTime.Now.Date.ToString(Constants.GetDateFormat()))}";
            dt3.Clear();
            if (dt3.Columns.Count == 0)
            {
                dt3.Columns.Add("Count");
                dt3.Columns.Add("name_of_the_samaj");
                dt3.Columns.Add("dispname");
                dt3.Columns.Add("bride_boys");
                dt3.Columns.Add("bride_girls");
                dt3.Columns.Add("Details");
                dt3.Columns.Add("startdate");
                dt3.Columns.Add("enddate");
                dt3.Columns.Add("weddingdate");
            }
            var entityData = MassWedDatabase.Database.ExecuteReaderOnDataBase(mstquery);

            foreach (System.Data.Common.DbDataReader item in entityData)
            {
                var parameter = item;
                var dr = dt3.NewRow();
                dr["Count"] = parameter["Count"];
                dr["name_of_the_samaj"] = GetSamajName(parameter["countrycode"], parameter["comm_code"], parameter["samaj_id"]).name_of_the_samaj;
                dr["dispname"] = GetSamajName(parameter["countrycode"], parameter["comm_code"], parameter["samaj_id"]).dispname;
                dr["bride_boys"] = parameter["bride_boys"];
                dr["bride_girls"] = parameter["bride_girls"];
                dr["Details"] = parameter["Details"];
                dr["startdate"] = parameter["startdate"];
                dr["enddate"] = parameter["enddate"];
                dr["weddingdate"] = parameter["weddingdate"];
                dt3.Rows.Add(dr);
            }

            DataView dv1 = dt3.DefaultView;
            ListApproved.ItemsSource = dv1;
        }

        /// <summary>
        /// Lists rows with Count above 0 whose startdate is before min's date and whose enddate is
        /// before today. This is the complement of Show_approved_data on enddate.
        /// </summary>
        public void Show_nointerest_data()
        {
            var mstquery = $"select * from MassWed_Config_Mst where Count >0 and startdate <{ToSqlLiteral(min.Date.ToString(Constants.GetDateFormat()))} and enddate <{ToSqlLiteral(DateTime.Now.Date.ToString(Constants.GetDateFormat()))}";
            dt4.Clear();
            if (dt4.Columns.Count == 0)
            {
                dt4.Columns.Add("Count");
                dt4.Columns.Add("name_of_the_samaj");
                dt4.Columns.Add("dispname");
                dt4.Columns.Add("bride_boys");
                dt4.Columns.Add("bride_girls");
                dt4.Columns.Add("Details");
                dt4.Columns.Add("startdate");
                dt4.Columns.Add("enddate");
                dt4.Columns.Add("weddingdate");
            }
            var entityData = MassWedDatabase.Database.ExecuteReaderOnDataBase(mstquery);

            foreach (System.Data.Common.DbDataReader item in entityData)
            {
                var parameter = item;
                var dr = dt4.NewRow();
                dr["Count"] = parameter["Count"];
                dr["name_of_the_samaj"] = GetSamajName(parameter["countrycode"], parameter["comm_code"], parameter["samaj_id"]).name_of_the_samaj;
                dr["dispname"] = GetSamajName(parameter["countrycode"], parameter["comm_code"], parameter["samaj_id"]).dispname;
                dr["bride_boys"] = parameter["bride_boys"];
                dr["bride_girls"] = parameter["bride_girls"];
                dr["Details"] = parameter["Details"];
                dr["startdate"] = parameter["startdate"];
                dr["enddate"] = parameter["enddate"];
                dr["weddingdate"] = parameter["weddingdate"];
                dt4.Rows.Add(dr);
            }

            DataView dv1 = dt4.DefaultView;
            ListNoInterest.ItemsSource = dv1;
        }

        /// <summary>
        /// Finds the dt row whose first column (sam_id) equals com_mst. Equals on the stored object
        /// matches only an equal string. The method returns null when dt is empty or no row
        /// matches, and FloatingActionButton_Clicked treats that as no community.
        /// </summary>
        public ClassSamajMst GetSamajName()
        {
            return dt.AsEnumerable().Where(x => x.ItemArray[0].Equals(com_mst)).Select(x => new ClassSamajMst { dispname = $"{x.ItemArray[1]}", name_of_the_samaj = $"{x.ItemArray[2]}" }).FirstOrDefault();
        }

        /// <summary>
        /// Fetches the display name and full name for one record, looked up by country and sam_id,
        /// with both values quoted by ToSqlLiteral.
        /// </summary>
        public ClassSamajMst GetSamajName(object countrycode, object comm_code, object sam_code)
        {
            var query = $"select dispname,name_of_the_samaj from ClassSamajMst where countrycode={ToSqlLiteral(countrycode)} and sam_id ={ToSqlLiteral(sam_code)}";
            return MassWedDatabase.Database.QueryOnDataBase<ClassSamajMst>(query);
        }

        /// <summary>
        /// Wraps the value in single quotes and doubles any quote inside it, so it's becomes
        /// 'it''s'. InvariantCulture keeps numbers free of culture-specific separators.
        /// </summary>
        private static string ToSqlLiteral(object value)
        {
            return "'" + Convert.ToString(value, CultureInfo.InvariantCulture).Replace("'", "''") + "'";
        }

        #endregion Method
    }
}
