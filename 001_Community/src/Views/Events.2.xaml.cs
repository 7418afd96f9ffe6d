/*
 * Code-built Xamarin.Forms page that lists events for a type code and layers four full-screen
 * panels over the list: an add/edit form, a QR code view, a presented-person view and a waiting
 * overlay. OnAppearing loads rows through EventsViewModel, which holds the row collection, busy
 * flag and validation result. Tap, button and refresh handlers switch panels by setting IsVisible.
 * The form buttons are disabled while a date picker's calendar is open and re-enabled when it
 * closes.
 */
using Community.AppResources;
using Community.Controls;
using Community.Helpers;
using Community.Models;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Linq;
using System.Threading.Tasks;
using ZXing.Common;
using ZXing.Net.Mobile.Forms;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Events : ContentPage
    {
        /// <summary>
        /// Read by OnAppearing and passed to LoadDetailData, which writes the trimmed value back,
        /// so the caller must set it before the page appears or trimming throws.
        /// </summary>
        public string SelectedTypeCode;
        EventsViewModel _viewModel;
        /// <summary>
        /// Last picker tapped in each of the three date fields, kept so a later tap can move the
        /// calendar open/close handlers from the old control to the new one.
        /// </summary>
        CustomDatePicker _CurrenteventDateControl;
        CustomDatePicker _CurrentstartDateControl;
        CustomDatePicker _CurrentendDateControl;

        /// <summary>
        /// Filled by InitializeComponent; each stays null until that method has run.
        /// </summary>
        Label RowCounts;
        ListView ListDetail;
        StackLayout FloatingActionButton;
        ContentView AddEdit_Data;
        CustomDatePicker eventdate;
        CustomDatePicker startdate;
        CustomEditor notes;
        CustomDatePicker enddate;
        CustomEntry amountperpax;
        Button BtnSave;
        Button BtnDelete;
        Button BtnClose;
        ContentView SCR_ViewQR;
        Label AppName;
        ZXingBarcodeImageView QRCode;
        Label StartDate;
        Grid BTNBar;
        Button BtnQRClose;
        StackLayout Stk_Present02;
        Label lblBarPresent;
        Button BtnQRShare;
        ContentView SCR_Presented;
        Label lblMName;
        Label LeftPax;
        Label BtnClosePax;
        TapGestureRecognizer btnClosePresented;
        ContentView overlay;

        public Events()
        {
            // Must run first, because the Android branch below and every handler use the controls
            // it creates.
            InitializeComponent();
            _viewModel = new EventsViewModel(Navigation, "Type");
            if (Device.RuntimePlatform == Device.Android)
            {
                // Overrides the SeparatorVisibility.None that InitializeComponent sets, so
                // separators show on Android only.
                ListDetail.SeparatorVisibility = SeparatorVisibility.Default;
            }
        }

        protected override async void OnAppearing()
        {
            await LoadDetailData(SelectedTypeCode);
        }

        async Task LoadDetailData(string _TypeCode)
        {
            try
            {
                // A null code throws here, and the catch below reports the exception's message
                // instead of loading rows.
                SelectedTypeCode = _TypeCode.Trim();
                _viewModel.SelectedCode = SelectedTypeCode;
                _viewModel.DataRows.Clear();
                ListDetail.ItemsSource = _viewModel.DataRows;
                // The command captures SelectedTypeCode and is assigned before LoadData is
                // awaited.
                _viewModel.LoadDetailData = new Command(async (e) => await _viewModel.GetDetailData(SelectedTypeCode));
                await _viewModel.LoadData();
                // Height grows with row count, for example 3 rows give 600.
                ListDetail.HeightRequest = _viewModel.DataRows.Count * 200;
                // Each run adds another ShowRowCounts subscription, so RowCounts shows the text
                // the view model sends.
                _viewModel.DisplayRows.ClasscountEvent += ShowRowCounts;
                // Setting the context to the view model lets the IsRefreshing binding to IsBusy
                // take effect.
                ListDetail.BindingContext = _viewModel;
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }
        void ShowRowCounts(string LeftItems)
        {
            RowCounts.Text = LeftItems;
        }

        async void ListDetail_Refreshing(object sender, EventArgs e)
        {
            try
            {
                // Returns early while a load is running.
                if (_viewModel.IsBusy == true) return;
                ListDetail.IsRefreshing = true;
                _viewModel.DataRows.Clear();
                ListDetail.ItemsSource = _viewModel.DataRows;
                // Same capture as in LoadDetailData, so a refresh reloads the code stored when the
                // page last appeared.
                _viewModel.LoadDetailData = new Command(async () => await _viewModel.GetDetailData(SelectedTypeCode));
                await _viewModel.LoadData();
                ListDetail.EndRefresh();
                ListDetail.BindingContext = _viewModel;
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }

        async void ListDetail_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            try
            {
                // Clearing the selection further down raises this event again with no item, and
                // this guard ends that second call.
                if (ListDetail.SelectedItem == null)
                    return;

                // A selected item that is not an EventsModel gives null here, and reading EventId
                // then throws into the catch.
                var _EventsModel = ((ListView)sender).SelectedItem as EventsModel;

                // A positive EventId means a saved event, so the form opens in edit mode with
                // Delete shown; anything else only clears the selection.
                if (_EventsModel.EventId > 0)
                {
                    BtnDelete.IsVisible = true;
                    AddEdit_Data.IsVisible = true;
                    FloatingActionButton.IsVisible = false;
                    await StartValuesEdit(_EventsModel);
                }
                else
                {
                    ListDetail.SelectedItem = null;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage(ex.Message);
            }
        }
        async void FloatingActionButton_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Shows the form and hides the add button before TransactionAddData runs.
                AddEdit_Data.IsVisible = true;
                FloatingActionButton.IsVisible = false;

                await TransactionAddData();
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }
        /// <summary>
        /// Moves the calendar open handler onto the tapped event-date picker and gives the
        /// previously tapped picker the close handler. Tapping the same picker twice leaves it with
        /// both handlers.
        /// </summary>
        void FirstTime_Tapped(object sender, EventArgs e)
        {
            if (_CurrenteventDateControl != null)
            {
                _CurrenteventDateControl.CalendarVisibilityChanged -= EventsDatePickerOpen;
                _CurrenteventDateControl.CalendarVisibilityChanged += EventsDatePickerClose;
                _CurrenteventDateControl = null;
                _CurrenteventDateControl = (CustomDatePicker)sender;
                _CurrenteventDateControl.CalendarVisibilityChanged += EventsDatePickerOpen;
            }
            else
            {
                _CurrenteventDateControl = (CustomDatePicker)sender;
                _CurrenteventDateControl.CalendarVisibilityChanged += EventsDatePickerOpen;
            }
        }
        /// <summary>
        /// Same handler move as FirstTime_Tapped, for the start-date picker.
        /// </summary>
        void SecondTime_Tapped(object sender, EventArgs e)
        {
            if (_CurrentstartDateControl != null)
            {
                _CurrentstartDateControl.CalendarVisibilityChanged -= EventsDatePickerOpen;
                _CurrentstartDateControl.CalendarVisibilityChanged += EventsDatePickerClose;
                _CurrentstartDateControl = null;
                _CurrentstartDateControl = (CustomDatePicker)sender;
                _CurrentstartDateControl.CalendarVisibilityChanged += EventsDatePickerOpen;
            }
            else
            {
                _CurrentstartDateControl = (CustomDatePicker)sender;
                _CurrentstartDateControl.CalendarVisibilityChanged += EventsDatePickerOpen;
            }

        }
        /// <summary>
        /// Same handler move as FirstTime_Tapped, for the end-date picker.
        /// </summary>
        void ThirdTime_Tapped(object sender, EventArgs e)
        {
            if (_CurrentendDateControl != null)
            {
                _CurrentendDateControl.CalendarVisibilityChanged -= EventsDatePickerOpen;
                _CurrentendDateControl.CalendarVisibilityChanged += EventsDatePickerClose;
                _CurrentendDateControl = null;
                _CurrentendDateControl = (CustomDatePicker)sender;
                _CurrentendDateControl.CalendarVisibilityChanged += EventsDatePickerOpen;
            }
            else
            {
                _CurrentendDateControl = (CustomDatePicker)sender;
                _CurrentendDateControl.CalendarVisibilityChanged += EventsDatePickerOpen;
            }
        }

        void EventsDatePickerClose(object sender, EventArgs e)
        {
            // The visibility check lets repeated close events pass without doing anything;
            // enableBtn runs only when the overlay was shown.
            if (overlay.IsVisible == true)
            {
                overlay.FadeTo(0, 250, Easing.Linear);
                overlay.IsVisible = false;
                enableBtn();
            }
        }

        void EventsDatePickerOpen(object sender, EventArgs e)
        {
            // Opacity is set to 0 before the overlay is shown so the fade starts from fully
            // transparent; the form buttons stay disabled until EventsDatePickerClose.
            if (overlay.IsVisible == false)
            {
                overlay.Opacity = 0;
                overlay.IsVisible = true;
                overlay.FadeTo(1, 250, Easing.Linear);
                BtnSave.IsEnabled = false;
                BtnDelete.IsEnabled = false;
                BtnClose.IsEnabled = false;
            }
        }
        async void BtnSave_Clicked(object sender, EventArgs e)
        {
            try
            {
                // The vibration runs alongside the save, and Validations is read only after both
                // tasks finish.
                await Task.WhenAll(
                _viewModel.VibrationEffect(),
                _viewModel.ActionSave());

                if (_viewModel.Validations == "OK")
                {
                    await TransCompleted();
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }
        async void BtnDelete_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Same flow as BtnSave_Clicked, with the delete action.
                await Task.WhenAll(
                    _viewModel.VibrationEffect(),
                    _viewModel.ActionDelete());

                if (_viewModel.Validations == "OK")
                {
                    await TransCompleted();
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }
        async void BtnClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Unlike Save and Delete, a result other than "OK" re-enables the form buttons.
                await Task.WhenAll(
                _viewModel.VibrationEffect(),
                _viewModel.ActionClose());

                if (_viewModel.Validations == "OK")
                {
                    await TransCompleted();
                }
                else
                {
                    enableBtn();
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }
        void BtnQRClose_Clicked(object sender, EventArgs e)
        {
            try
            {
                // Hides the waiting overlay and the QR screen without reloading the list.
                overlay.FadeTo(0, 250, Easing.Linear);
                overlay.IsVisible = false;

                if (SCR_ViewQR.IsVisible == true)
                {
                    SCR_ViewQR.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }
        async void BtnQRShare_Clicked(object sender, EventArgs e)
        {
            try
            {
                var resultShare = await _viewModel.ScreenAppShareEvent(ViewQRCodeSta, ViewQRCode);
                // The QR screen and overlay close only when sharing returns "OK"; otherwise the
                // returned Message is shown and the screen stays open.
                if (resultShare.Result == "OK")
                {
                    overlay.FadeTo(0, 250, Easing.Linear);
                    overlay.IsVisible = false;
                    if (SCR_ViewQR.IsVisible == true)
                    {
                        SCR_ViewQR.IsVisible = false;
                    }
                }
                else
                {
                    _viewModel.ErrorMessage(resultShare.Message);
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }

        async void btnClosePresented_Tapped(object sender, EventArgs e)
        {
            try
            {
                // Hides the overlay and the presented screen.
                overlay.FadeTo(0, 250, Easing.Linear);
                overlay.IsVisible = false;
                if (SCR_Presented.IsVisible == true)
                {
                    SCR_Presented.IsVisible = false;
                }
            }
            catch (Exception ex)
            {
                _viewModel.ErrorMessage(ex.Message);
            }
        }

        /// <summary>
        /// Builds the whole view tree in code. AbsoluteLayout draws later children on top, so the
        /// order list, add button, form, QR view, presented view, overlay puts the waiting overlay
        /// above everything. Each panel uses proportional bounds (0,0,1,1) to cover the page.
        /// Styles come from dynamic resources, so they follow theme changes.
        /// </summary>
        private void InitializeComponent()
        {
            Label CreateEntryLabel(string text)
            {
                var label = new Label { Text = text };
                label.SetDynamicResource(VisualElement.StyleProperty, "EntryLabel");
                return label;
            }

            Frame CreateEditorFrame(View content)
            {
                var frame = new Frame { Content = content };
                frame.SetDynamicResource(VisualElement.StyleProperty, "EditorFrame");
                return frame;
            }

            Button CreateThemeButton(string text)
            {
                var button = new Button { Text = text };
                button.SetDynamicResource(VisualElement.StyleProperty, "ThemeButton");
                return button;
            }

            SetDynamicResource(VisualElement.StyleProperty, "ContBack");

            // Event list
            RowCounts = new Label
            {
                HorizontalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 10, 0)
            };
            RowCounts.SetDynamicResource(VisualElement.StyleProperty, "RowCounter");

            ListDetail = new ListView
            {
                HeightRequest = 150,
                Margin = new Thickness(5),
                IsPullToRefreshEnabled = true,
                HasUnevenRows = true,
                SeparatorVisibility = SeparatorVisibility.None,
                ItemTemplate = new DataTemplate(LoadDataTemplate)
            };
            ListDetail.SetBinding(ListView.IsRefreshingProperty, new Binding("IsBusy", BindingMode.OneWay));
            ListDetail.ItemSelected += ListDetail_ItemSelected;
            ListDetail.Refreshing += ListDetail_Refreshing;
            ListDetail.SetDynamicResource(VisualElement.StyleProperty, "ThemeListView");

            var listLayout = new StackLayout
            {
                Spacing = 0,
                Children = { RowCounts, ListDetail }
            };
            AbsoluteLayout.SetLayoutBounds(listLayout, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(listLayout, AbsoluteLayoutFlags.All);

            // Add button
            var addButton = new Button
            {
                Image = "icon_add.png",
                BorderColor = Color.Transparent,
                BackgroundColor = Color.Transparent
            };
            addButton.Clicked += FloatingActionButton_Clicked;

            FloatingActionButton = new StackLayout { Children = { addButton } };
            AbsoluteLayout.SetLayoutFlags(FloatingActionButton, AbsoluteLayoutFlags.All);
            AbsoluteLayout.SetLayoutBounds(FloatingActionButton, new Rectangle(0.95, 1.75, 0.18, 0.5));

            // Add / edit form
            var eventDateLabel = CreateEntryLabel("Event Date");
            eventDateLabel.HorizontalOptions = LayoutOptions.Start;
            eventdate = new CustomDatePicker { Format = "dd-MMM-yyyy" };
            eventdate.SetDynamicResource(VisualElement.StyleProperty, "ObjDatePicker");
            var eventDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { eventDateLabel, CreateEditorFrame(eventdate) }
            };

            var startDateLabel = CreateEntryLabel("Start Date");
            startDateLabel.HorizontalOptions = LayoutOptions.Start;
            startdate = new CustomDatePicker { Format = "dd-MMM-yyyy" };
            startdate.SetDynamicResource(VisualElement.StyleProperty, "ObjDatePicker");
            var startDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Children = { startDateLabel, CreateEditorFrame(startdate) }
            };

            notes = new CustomEditor
            {
                Keyboard = Keyboard.Default,
                HeightRequest = 250
            };
            notes.SetDynamicResource(VisualElement.StyleProperty, "ObjEdit");
            var notesLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0),
                Children = { CreateEntryLabel("Notes"), CreateEditorFrame(notes) }
            };

            enddate = new CustomDatePicker { Format = "dd-MMM-yyyy" };
            enddate.SetDynamicResource(VisualElement.StyleProperty, "ObjDatePicker");
            var endDateLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0),
                Children = { CreateEntryLabel("End Date"), CreateEditorFrame(enddate) }
            };

            amountperpax = new CustomEntry
            {
                Keyboard = Keyboard.Numeric,
                MaxLength = 6
            };
            amountperpax.SetDynamicResource(VisualElement.StyleProperty, "ObjEntry");
            var amountLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0, 10, 0, 0),
                Children = { CreateEntryLabel("Amount (per person)"), CreateEditorFrame(amountperpax) }
            };

            BtnSave = CreateThemeButton(AppResources.Resources.BTNSave);
            BtnSave.Clicked += BtnSave_Clicked;
            BtnDelete = CreateThemeButton(AppResources.Resources.BTNDelete);
            BtnDelete.Clicked += BtnDelete_Clicked;
            BtnClose = CreateThemeButton(AppResources.Resources.BTNClose);
            BtnClose.Clicked += BtnClose_Clicked;

            var formButtons = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 20, 0),
                Children = { BtnSave, BtnDelete, BtnClose }
            };

            var formLayout = new StackLayout
            {
                Padding = new Thickness(10),
                BackgroundColor = Color.White,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(20, 0, 20, 0),
                Children = { eventDateLayout, startDateLayout, notesLayout, endDateLayout, amountLayout, formButtons }
            };

            AddEdit_Data = new ContentView
            {
                BackgroundColor = Color.FromRgba(128, 128, 128, 192),
                IsVisible = false,
                Content = new ScrollView
                {
                    Orientation = ScrollOrientation.Vertical,
                    Content = formLayout
                }
            };
            AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);

            // QR code screen
            AppName = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                IsVisible = false
            };

            QRCode = new ZXingBarcodeImageView
            {
                BarcodeFormat = ZXing.BarcodeFormat.QR_CODE,
                WidthRequest = 350,
                HeightRequest = 350,
                VerticalOptions = LayoutOptions.Center,
                BarcodeOptions = new EncodingOptions { Width = 350, Height = 350 }
            };

            StartDate = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center,
                FontAttributes = FontAttributes.Bold
            };
            StartDate.SetDynamicResource(Label.TextColorProperty, "DarkTextColor");

            var qrLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
                Spacing = 0,
                Children = { AppName, QRCode, StartDate }
            };

            BtnQRClose = CreateThemeButton("Close");
            Grid.SetColumn(BtnQRClose, 0);
            BtnQRClose.Clicked += BtnQRClose_Clicked;

            var presentImage = new Image
            {
                Source = (ImageSource)new ImageFromResource { Source = "Community.Images.icon_profile.png" }.ProvideValue(null),
                WidthRequest = 32,
                HeightRequest = 32
            };
            lblBarPresent = new Label { VerticalOptions = LayoutOptions.Center };
            lblBarPresent.SetDynamicResource(Label.TextColorProperty, "DarkTextColor");

            Stk_Present02 = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                Spacing = 10,
                HorizontalOptions = LayoutOptions.Center,
                Children = { presentImage, lblBarPresent }
            };
            Grid.SetColumn(Stk_Present02, 1);

            BtnQRShare = CreateThemeButton("Share");
            Grid.SetColumn(BtnQRShare, 2);
            BtnQRShare.Clicked += BtnQRShare_Clicked;

            BTNBar = new Grid
            {
                VerticalOptions = LayoutOptions.End,
                Margin = new Thickness(0, 0, 0, 20)
            };
            BTNBar.Children.Add(BtnQRClose);
            BTNBar.Children.Add(Stk_Present02);
            BTNBar.Children.Add(BtnQRShare);

            var qrGrid = new Grid();
            qrGrid.Children.Add(qrLayout);
            qrGrid.Children.Add(BTNBar);

            SCR_ViewQR = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                IsVisible = false,
                Content = qrGrid
            };
            AbsoluteLayout.SetLayoutBounds(SCR_ViewQR, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(SCR_ViewQR, AbsoluteLayoutFlags.All);

            // Presented screen
            lblMName = new Label();
            lblMName.SetDynamicResource(VisualElement.StyleProperty, "EntryLabel");

            LeftPax = new Label { Margin = new Thickness(0, 20, 0, 0) };
            LeftPax.SetDynamicResource(VisualElement.StyleProperty, "EntryLabel");

            btnClosePresented = new TapGestureRecognizer();
            btnClosePresented.Tapped += btnClosePresented_Tapped;

            BtnClosePax = new Label
            {
                Text = "Close",
                BackgroundColor = Color.Black,
                TextColor = Color.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Padding = new Thickness(10),
                Margin = new Thickness(0, 30, 0, 0)
            };
            BtnClosePax.GestureRecognizers.Add(btnClosePresented);

            SCR_Presented = new ContentView
            {
                VerticalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.White,
                IsVisible = false,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Spacing = 0,
                    Children = { lblMName, LeftPax, BtnClosePax }
                }
            };
            AbsoluteLayout.SetLayoutBounds(SCR_Presented, new Rectangle(0, 0, 1, 1));
            AbsoluteLayout.SetLayoutFlags(SCR_Presented, AbsoluteLayoutFlags.All);

            // Waiting overlay
            var activityIndicator = new ActivityIndicator { IsRunning = true };
            activityIndicator.SetDynamicResource(VisualElement.StyleProperty, "ThemeActivityIndicator");

            overlay = new ContentView
            {
                IsVisible = false,
                Content = new StackLayout
                {
                    Padding = new Thickness(10),
                    BackgroundColor = Color.White,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Children = { activityIndicator }
                }
            };
            overlay.SetDynamicResource(VisualElement.StyleProperty, "ThemeOverlayWaiting");

            Content = new AbsoluteLayout
            {
                Children = { listLayout, FloatingActionButton, AddEdit_Data, SCR_ViewQR, SCR_Presented, overlay }
            };
        }
    }
}
