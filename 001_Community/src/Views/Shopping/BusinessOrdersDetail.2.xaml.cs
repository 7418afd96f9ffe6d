/*
 * Shows one business order as an editable detail page built entirely in code: a list of order
 * lines, a hidden popup with line history, gross, delivery and net totals, a status picker with an
 * Update button, and a hidden waiting overlay. The page expects actorder to be set through the
 * parameterised constructor. On each appearance, LoadOrderDetails creates the
 * BusinessOrdersDetailModel binding context if none exists and fills the totals and status from
 * actorder. Leaving the delivery field recomputes the net amount. Update validates and confirms,
 * sends the new status to the web service, writes the result back into actorder and the model's
 * lists, and rebinds both lists.
 */
using Community.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Essentials;
using Community.Controls;
using ZXing.Net.Mobile.Forms;
using ZXing;
using ZXing.Common;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using Xamarin.CommunityToolkit.ObjectModel;

namespace Community.Views.Shopping
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class BusinessOrdersDetail : ContentPage
	{
		/// <summary>
		/// Assigned only in InitializeComponent, so every handler below relies on a constructor
		/// having run it.
		/// </summary>
		private Label RowCounts;
		private ListView ListDetail;
		private ContentView AddEdit_Data;
		private Image Img_Close;
		private ListView ListDetailView;
		private Label LBLGrossAmount;
		private CustomEntry LBLDeliveryCharges;
		private Label LBLNetAmount;
		private StackLayout STK_BottomBar;
		private CustomPicker pic_orderstatus;
		private Button BTN_Update;
		private ContentView overlay;

		public BusinessOrdersDetail()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Stacks three full-size layers in an AbsoluteLayout, with later children drawn above
		/// earlier ones: the order-line list, the AddEdit_Data popup and the waiting overlay. The
		/// popup and the overlay both start hidden. The popup grid gives 10, 195 and 215 units to
		/// the close icon, the history list and the totals-plus-status bar.
		/// </summary>
		private void InitializeComponent()
		{
			SetDynamicResource(StyleProperty, "ContBack");

			RowCounts = new Label
			{
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0, 0, 10, 0)
			};
			RowCounts.SetDynamicResource(StyleProperty, "RowCounter");

			ListDetail = new ListView
			{
				HeightRequest = 150,
				Margin = new Thickness(5),
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				ItemTemplate = new DataTemplate(CreateListDetailCell)
			};
			ListDetail.ItemSelected += ListDetail_ItemSelected;
			ListDetail.SetDynamicResource(StyleProperty, "ThemeListView");

			var listLayout = new StackLayout
			{
				Spacing = 0,
				Children = { RowCounts, ListDetail }
			};
			AbsoluteLayout.SetLayoutBounds(listLayout, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(listLayout, AbsoluteLayoutFlags.All);

			Img_Close = new Image
			{
				HeightRequest = 24,
				WidthRequest = 24
			};
			var closeLayout = new StackLayout
			{
				WidthRequest = 24,
				HeightRequest = 24,
				VerticalOptions = LayoutOptions.Start,
				HorizontalOptions = LayoutOptions.End,
				Margin = new Thickness(0, -10, -10, 0),
				Children = { Img_Close }
			};
			Grid.SetRow(closeLayout, 0);

			ListDetailView = new ListView
			{
				Margin = new Thickness(5, 0, 5, 0),
				HasUnevenRows = true,
				SeparatorVisibility = SeparatorVisibility.None,
				ItemTemplate = new DataTemplate(CreateListDetailViewCell)
			};
			ListDetailView.ItemSelected += ListDetailView_ItemSelected;
			ListDetailView.SetDynamicResource(StyleProperty, "ThemeListView");
			var detailLayout = new StackLayout
			{
				HeightRequest = 50,
				Children = { ListDetailView }
			};
			Grid.SetRow(detailLayout, 1);

			double microLabelSize = Device.GetNamedSize(NamedSize.Micro, typeof(Label));

			var grossLabel = new Label
			{
				Text = "Gross Amt.",
				FontSize = microLabelSize,
				HorizontalTextAlignment = TextAlignment.Start
			};
			grossLabel.SetDynamicResource(Label.TextColorProperty, "InverseText");

			LBLGrossAmount = new Label
			{
				FontSize = microLabelSize,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 0, 5, 0)
			};
			LBLGrossAmount.SetDynamicResource(Label.TextColorProperty, "InverseText");

			var deliveryLabel = new Label
			{
				Text = "Delivery",
				FontSize = microLabelSize,
				HorizontalTextAlignment = TextAlignment.Start
			};
			deliveryLabel.SetDynamicResource(Label.TextColorProperty, "InverseText");

			LBLDeliveryCharges = new CustomEntry
			{
				Keyboard = Keyboard.Numeric,
				FontSize = Device.GetNamedSize(NamedSize.Micro, typeof(Entry)),
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 0, 5, 0)
			};
			LBLDeliveryCharges.Unfocused += LBLDeliveryCharges_Unfocused;
			LBLDeliveryCharges.SetDynamicResource(Entry.TextColorProperty, "InverseText");

			var deliveryFrame = new Frame
			{
				Content = LBLDeliveryCharges
			};
			deliveryFrame.SetDynamicResource(StyleProperty, "EditorFrame");

			var netLabel = new Label
			{
				Text = "Net Amt.",
				FontSize = microLabelSize,
				HorizontalTextAlignment = TextAlignment.Start
			};
			netLabel.SetDynamicResource(Label.TextColorProperty, "InverseText");

			LBLNetAmount = new Label
			{
				FontSize = microLabelSize,
				FontAttributes = FontAttributes.Bold,
				HorizontalTextAlignment = TextAlignment.End,
				Margin = new Thickness(0, 0, 5, 0)
			};
			LBLNetAmount.SetDynamicResource(Label.TextColorProperty, "InverseText");

			var amountsGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Star },
					new RowDefinition { Height = GridLength.Star }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) },
					new ColumnDefinition { Width = new GridLength(5, GridUnitType.Star) }
				}
			};
			amountsGrid.Children.Add(grossLabel, 0, 0);
			amountsGrid.Children.Add(LBLGrossAmount, 1, 0);
			amountsGrid.Children.Add(deliveryLabel, 0, 1);
			amountsGrid.Children.Add(deliveryFrame, 1, 1);
			amountsGrid.Children.Add(netLabel, 0, 2);
			amountsGrid.Children.Add(LBLNetAmount, 1, 2);

			var amountsLayout = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Children = { amountsGrid }
			};
			Grid.SetColumn(amountsLayout, 1);

			var totalsGrid = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = 60 }
				},
				ColumnDefinitions =
				{
					new ColumnDefinition { Width = GridLength.Star },
					new ColumnDefinition { Width = 160 }
				},
				Children = { amountsLayout }
			};

			var statusLabel = new Label
			{
				Text = "Order Status",
				HorizontalOptions = LayoutOptions.Start,
				FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label)),
				TextColor = Color.Black,
				VerticalTextAlignment = TextAlignment.Center,
				VerticalOptions = LayoutOptions.Center
			};

			pic_orderstatus = new CustomPicker
			{
				ItemDisplayBinding = new Binding("statusname")
			};
			pic_orderstatus.SetDynamicResource(StyleProperty, "ObjPicker");

			var statusFrame = new Frame
			{
				Content = pic_orderstatus
			};
			statusFrame.SetDynamicResource(StyleProperty, "EditorFrame");

			var statusLayout = new StackLayout
			{
				Orientation = StackOrientation.Horizontal,
				Spacing = 2,
				HorizontalOptions = LayoutOptions.Center,
				Children = { statusLabel, statusFrame }
			};

			BTN_Update = new Button
			{
				Text = "Update",
				Margin = new Thickness(0, 10, 0, 0)
			};
			BTN_Update.SetDynamicResource(StyleProperty, "ThemeButton");
			BTN_Update.Clicked += BTN_Update_Clicked;

			STK_BottomBar = new StackLayout
			{
				Orientation = StackOrientation.Vertical,
				Spacing = 0,
				VerticalOptions = LayoutOptions.End,
				Children = { statusLayout, BTN_Update }
			};
			STK_BottomBar.SetDynamicResource(BackgroundColorProperty, "FormBackground");

			var bottomLayout = new StackLayout
			{
				VerticalOptions = LayoutOptions.End,
				BackgroundColor = (Color)Application.Current.Resources["NavigationPrimary"],
				Children = { totalsGrid, STK_BottomBar }
			};
			Grid.SetRow(bottomLayout, 2);

			var popupGrid = new Grid
			{
				Padding = new Thickness(10),
				BackgroundColor = Color.White,
				VerticalOptions = LayoutOptions.Center,
				Margin = new Thickness(20, 0, 20, 0),
				HeightRequest = Device.RuntimePlatform == Device.iOS ? 425 : 450,
				RowDefinitions =
				{
					new RowDefinition { Height = 10 },
					new RowDefinition { Height = 195 },
					new RowDefinition { Height = 215 }
				},
				Children = { closeLayout, detailLayout, bottomLayout }
			};

			AddEdit_Data = new ContentView
			{
				BackgroundColor = Color.FromHex("#C0808080"),
				IsVisible = false,
				HeightRequest = Device.RuntimePlatform == Device.iOS ? 425 : 450,
				Content = popupGrid
			};
			AbsoluteLayout.SetLayoutBounds(AddEdit_Data, new Rectangle(0, 0, 1, 1));
			AbsoluteLayout.SetLayoutFlags(AddEdit_Data, AbsoluteLayoutFlags.All);

			var waitingIndicator = new ActivityIndicator
			{
				IsRunning = true
			};
			waitingIndicator.SetDynamicResource(StyleProperty, "ThemeActivityIndicator");

			var waitingLayout = new StackLayout
			{
				Padding = new Thickness(10),
				BackgroundColor = Color.White,
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Center,
				Children = { waitingIndicator }
			};

			overlay = new ContentView
			{
				IsVisible = false,
				Content = waitingLayout
			};
			overlay.SetDynamicResource(StyleProperty, "ThemeOverlayWaiting");

			Content = new AbsoluteLayout
			{
				Children = { listLayout, AddEdit_Data, overlay }
			};
		}

		/// <summary>
		/// Every early return and the normal end re-enable the sender, so the button stays disabled
		/// only while one run is in progress.
		/// </summary>
		private async void BTN_Update_Clicked(object sender, EventArgs e)
		{
			((Button)sender).IsEnabled = false;
			bool Answer = true;
			await Task.Delay(100);
			// A null Text counts as 0; text that does not parse as a decimal re-enables the
			// button and stops here.
			decimal _deliveryCharges = 0;
			if (LBLDeliveryCharges.Text != null && !decimal.TryParse(LBLDeliveryCharges.Text, out _deliveryCharges))
			{
				((Button)sender).IsEnabled = true;
				return;
			}
			// A negative charge goes ahead only after the user answers Yes. No re-enables the
			// button and stops.
			if (_deliveryCharges < 0)
			{
				Answer = await DisplayAlert(AppResources.Alert, AppResources.DeliveryCharges, AppResources.Yes, AppResources.No);
				if (!Answer)
				{
					((Button)sender).IsEnabled = true;
					return;
				}

			}
			// SelectedIndex is -1 when LoadOrderDetails found no status matching
			// actorder.orderstatusid and the user has chosen none.
			if (pic_orderstatus.SelectedIndex == -1)
			{
				await DisplayAlert(AppResources.Alert, AppResources.OrderStatusCanNotBeBlank, AppResources.Yes, AppResources.No);
				((Button)sender).IsEnabled = true;
				return;
			}

			bool Answer1 = await DisplayAlert(AppResources.Alert, AppResources.Areyousuretoupdatemessage, AppResources.Yes, AppResources.No);
			if (Answer1 == false)
			{
				((Button)sender).IsEnabled = true;
				return;
			}
			// The request takes BusinessId (converted to long) and the manager phone from the
			// binding context, the order id from actorder, and the status id from the picker's
			// selected item.
			BRAMETIX_Ws.Updatebusinessorderstatus _brametixUR = new BRAMETIX_Ws.Updatebusinessorderstatus();
            _brametixUR.Businessid = Convert.ToInt64(((BusinessOrdersDetailModel)this.BindingContext).BusinessId);
            _brametixUR.Managersphonenumber = ((BusinessOrdersDetailModel)this.BindingContext).BusinessManagerPhoneNumber;
            _brametixUR.Orderid = actorder.OrderId;
			_brametixUR.Statusid = Convert.ToInt32(((Community.eOrdersListListByCategoryIdResult)(pic_orderstatus.SelectedItem)).OrderStatusId);
			

			BRAMETIX_Ws._BRAMETIXWebServiceClient _objWc = new BRAMETIX_Ws._BRAMETIXWebServiceClient();
			var _Call = _objWc.UpdatebusinessorderstatusAsync(_brametixUR);
			// Any exception from the call is shown as an alert, and actorder and the model lists
			// are left unchanged.
			try
			{
				await _Call;
			}
			catch (Exception ex)
			{
				await DisplayAlert(AppResources.Alert, ex.Message, AppResources.Yes);
				((Button)sender).IsEnabled = true;
				return;
			}
			var _Result = _Call.Result;
			// Copies the stored login and password into both the plain and encrypted fields of the
			// header on the shared DBAccessSTOREAccessWebService instance.
			DBAccessSTOREAccessWebService.Instance.AuthHeader.Username = CommonStaticClass._BRAMETIXLogin;
			DBAccessSTOREAccessWebService.Instance.AuthHeader.Password = CommonStaticClass._BRAMETIXPassword;

			DBAccessSTOREAccessWebService.Instance.AuthHeader.EncryptedUsername = CommonStaticClass._BRAMETIXLogin;
			DBAccessSTOREAccessWebService.Instance.AuthHeader.EncryptedPassword = CommonStaticClass._BRAMETIXPassword;


			actorder.orderstatusdatetime = _Result.Updateddate;
			actorder.orderstatusname = ((Community.eOrdersListListByCategoryIdResult)(pic_orderstatus.SelectedItem)).Name;
			actorder.orderstatusid= Convert.ToInt32(((Community.eOrdersListListByCategoryIdResult)(pic_orderstatus.SelectedItem)).OrderStatusId);
			// Net is read back from its label, which LBLDeliveryCharges_Unfocused keeps as gross
			// plus delivery. A null delivery text converts to 0.
			actorder.netprice = Convert.ToDecimal(LBLNetAmount.Text);
			actorder.deliverycharges = Convert.ToDecimal(LBLDeliveryCharges.Text);
			((Community.eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).orderstatusname = actorder.orderstatusname;
			((Community.eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).orderstatusid = actorder.orderstatusid;
			((Community.eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).orderstatusdatetime = actorder.orderstatusdatetime;
			((Community.eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).netprice = actorder.netprice;
			((Community.eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).deliverycharges = actorder.deliverycharges;

			// Each of the five lines above looks up the order again by OrderId and copies one
			// updated value onto it. That order's orderlist then drives the per-line loop.
			var listorderlist =((Community.eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).orderlist;

			foreach (var a in listorderlist)
			{
				// For each order line, the detail entry with the same OrderListId gets GrossAmt
				// set to netamt when the two differ and takes the new status id. It is then
				// removed from listactorderdetails and added again.
				var productdetails =((Community.eGetByOrderIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorderdetails.FirstOrDefault(x => x.OrderListId == a.OrderListId));
				var productdetails_cloned = new Community.eGetByOrderIdResult();
				productdetails_cloned = (Community.eGetByOrderIdResult)((BusinessOrdersDetailModel)BindingContext).listactorderdetails.FirstOrDefault(x => x.OrderListId == a.OrderListId);
				if (productdetails_cloned.netamt != productdetails_cloned.GrossAmt)
				{
					productdetails_cloned.GrossAmt = productdetails_cloned.netamt;
					productdetails.GrossAmt = productdetails_cloned.netamt;
					}
				productdetails_cloned.orderstatusid = actorder.orderstatusid;
				((BusinessOrdersDetailModel)this.BindingContext).listactorderdetails.Remove((Community.eGetByOrderIdResult)((BusinessOrdersDetailModel)BindingContext).listactorderdetails.FirstOrDefault(z => z.OrderListId == a.OrderListId));
				((BusinessOrdersDetailModel)this.BindingContext).listactorderdetails.Add(productdetails_cloned);

				
				// History entries for the same line get the same treatment in
				// listorderlistcomparehstsr. Each is found by history id, order id and line id
				// together.
				var listordercomparehistorylist = ((BusinessOrdersDetailModel)this.BindingContext).listorderlistcomparehstsr.Where(x => x.OrderListId == a.OrderListId).ToList();

				foreach (var hst in listordercomparehistorylist)
				{ 
				var productdetailshst =((BusinessOrdersDetailModel)this.BindingContext).listorderlistcomparehstsr.FirstOrDefault(x => x.OrderListHistoryId == hst.OrderListHistoryId && x.OrderId == hst.OrderId && x.OrderListId == hst.OrderListId);
				var productdetailshst_cloned = new Community.eOrdersListListByOrderIdResult();
				productdetailshst_cloned =((BusinessOrdersDetailModel)this.BindingContext).listorderlistcomparehstsr.FirstOrDefault(x => x.OrderListHistoryId == hst.OrderListHistoryId && x.OrderId == hst.OrderId && x.OrderListId == hst.OrderListId);
				if (productdetailshst_cloned.netamt !=productdetailshst_cloned.GrossAmt)
				{
					productdetailshst_cloned.GrossAmt = productdetailshst_cloned.netamt;
					productdetailshst.GrossAmt = productdetailshst_cloned.netamt;
				}
				productdetailshst_cloned.orderstatusid = actorder.orderstatusid;
				((BusinessOrdersDetailModel)this.BindingContext).listorderlistcomparehstsr.Remove(productdetailshst);
				((BusinessOrdersDetailModel)this.BindingContext).listorderlistcomparehstsr.Add(productdetailshst_cloned);
				}

			}
			// Clearing ItemsSource before reassigning it makes each ListView rebuild its cells
			// from the updated lists.
			ListDetail.ItemsSource = null;
			var listorderlist1 = ((eSearchByManagerIdResult)((BusinessOrdersDetailModel)this.BindingContext).listactorders.FirstOrDefault(x => x.OrderId == actorder.OrderId)).orderlist;
			ListDetail.ItemsSource = listorderlist1;
			ListDetailView.ItemsSource = null;
			// The history list shows only entries whose OrderListId equals actorder.OrderListId.
			var listorderskuhistory1= ((BusinessOrdersDetailModel)this.BindingContext).listorderlistcomparehstsr.Where(x => ((eOrdersListListByOrderIdResult)x).OrderListId == actorder.OrderListId);
			ListDetailView.ItemsSource = listorderskuhistory1;
			{
				ListView s = (ListView)ListDetail;
				var f = ((ITemplatedItemsView<Cell>)s).TemplatedItems;
				// Walks the rebuilt cells by index, so TemplatedItems must hold at least as many
				// cells as the order has lines. A cell whose layout is bound to the first visible
				// history entry is shown at full opacity and becomes actorderskuhistory. Every
				// other cell is dimmed to 0.3.
				for (int i = 0; i < listorderlist1.Count(); i++)
				{
					var cell = (ViewCell)f.ElementAt(i);
					var gf = ((StackLayout)cell.View).Children[0];

					if (((StackLayout)((Grid)gf).Parent).BindingContext == listorderskuhistory1.FirstOrDefault())
					{
						var cell1 = (BusinessOrdersDetail_XF)cell.View;
						((ThemeFrame)(cell1.Frame)).Opacity = 1;
						this.actorderskuhistory = cell1.viewdatemodel;
						// Price, quantity and the cell's update button are editable for any status
						// except exactly "Open".
						if (this.actorderskuhistory.status != "Open")
						{
							cell1.price.IsEnabled = true;
							cell1.qty.IsEnabled = true;
							cell1.BTN_Update_Details.IsEnabled = true;
						}
                        else
                        {
							cell1.price.IsEnabled = false;
							cell1.qty.IsEnabled = false;
							cell1.BTN_Update_Details.IsEnabled = false;
						}
						}


					else
					{
						var cell1 = (BusinessOrdersDetail_XF)cell.View;
						((ThemeFrame)(cell1.Frame)).Opacity = 0.3;
					}
				}
			}
			((Button)sender).IsEnabled = true;
		}

		/// <summary>
		/// Stores the order before building the controls. LoadOrderDetails reads actorder on every
		/// appearance, so the page must be created through this constructor or have actorder set
		/// before it appears.
		/// </summary>
		public BusinessOrdersDetail(eSearchByManagerIdResult actorder)

		{
			this.actorder = actorder;
			InitializeComponent();
		}
		private void LBLDeliveryCharges_Unfocused(object sender, FocusEventArgs e)
		{
			try
			{
				// Net is gross plus delivery, formatted to two places: gross "100.00" and delivery
				// "15" give "115.00". If delivery does not convert, for example "abc", the catch
				// shows gross alone, "100.00".
				LBLNetAmount.Text = (Convert.ToDecimal(LBLGrossAmount.Text) + Convert.ToDecimal(LBLDeliveryCharges.Text)).ToString("0.00");
			}
			catch (Exception ex)
			{
				LBLNetAmount.Text = (Convert.ToDecimal(LBLGrossAmount.Text)).ToString("0.00");
			}
		}
		private void LoadOrderDetails()
		{

			// The model is built once from Navigation and actorder. A later appearance keeps the
			// existing binding context and its lists.
			if (this.BindingContext == null)
				this.BindingContext = new BusinessOrdersDetailModel(Navigation, actorder);

			AddEdit_Data.IsVisible = false;
			// Totals are reset from actorder on each appearance, so an entered delivery value that
			// was not sent through Update is replaced.
			LBLGrossAmount.Text = actorder.price.ToString("0.00");
			LBLDeliveryCharges.Text = actorder.deliverycharges.ToString("0.00");
			LBLNetAmount.Text = actorder.netprice.ToString("0.00");
			pic_orderstatus.ItemsSource = this.BindingContext == null ? new BusinessOrdersDetailModel(Navigation, actorder).listorderstatus : ((BusinessOrdersDetailModel)this.BindingContext).listorderstatus;
			// Selects the status whose OrderStatusId equals actorder.orderstatusid. With no match,
			// SelectedItem is null and Update stops at the blank-status alert.
			pic_orderstatus.SelectedItem = this.BindingContext == null ? new BusinessOrdersDetailModel(Navigation, actorder).listorderstatus.FirstOrDefault(z=>z.OrderStatusId== (int)actorder.orderstatusid) : ((BusinessOrdersDetailModel)this.BindingContext).listorderstatus.FirstOrDefault(z => z.OrderStatusId == (int)actorder.orderstatusid);
			// Only the exact name "Close" locks the delivery entry, bottom bar, Update button and
			// picker. Any other name unlocks all four, which also undoes a lock from an earlier
			// appearance.
			if (actorder.orderstatusname == "Close")
			{
				LBLDeliveryCharges.IsEnabled = false;
				STK_BottomBar.IsEnabled = false;
                BTN_Update.IsEnabled = false;
				pic_orderstatus.IsEnabled = false;
			}
            else
            {
				LBLDeliveryCharges.IsEnabled = true;
				STK_BottomBar.IsEnabled = true;
				BTN_Update.IsEnabled = true;
				pic_orderstatus.IsEnabled = true;
			}



		}
		protected override void OnAppearing()
		{
			base.OnAppearing();
			LoadOrderDetails();
		}
		/// <summary>
		/// The order this page edits. Update writes its new status, date and amounts back onto it.
		/// </summary>
		public eSearchByManagerIdResult actorder { get; set; }
		/// <summary>
		/// Set by Update to the view model of the cell that matches the first visible history
		/// entry.
		/// </summary>
		public eOrdersListListByOrderIdResult actorderskuhistory { get; set; }
	}
}
