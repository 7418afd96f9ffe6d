/*
 * Shows the matrimonial fair's paid members for the current device. A two-table data set is
 * loaded: the first table fills the paid count and the total amount, and the second becomes the
 * bound list of members. Each list row is a swipe view built in code. Its left item deletes an
 * unpaid entry and then reloads. Its right item copies an unpaid entry's name and remarks into the
 * entry fields and switches the form to update mode. GetMatrMemberDetails is the one reload path
 * and rewrites totalpayment and the list collection on every successful call.
 */
using Community.Helpers;
using Community.Models;
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Community.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MatrimonialFairPaid : ContentPage
    {
        /// <summary>
        /// Sets the heading to the current event option name, then starts the load without awaiting
        /// it, so the constructor returns before any data arrives.
        /// </summary>
        public MatrimonialFairPaid()
        {
            InitializeComponent();
            LBLFAIR1.Text = Helper.EventOptionName;
            GetMatrMemberDetails();
        }


        /// <summary>
        /// Runs the shared cell animation on each row as it comes into view; the cast assumes the
        /// sender is the ViewCell that CreateMemberCell hooked this to.
        /// </summary>
        private void Cell_Appearing(object sender, EventArgs e)
        {
            Helper.PageAnimationCellApper((ViewCell)sender);
        }

        /// <summary>
        /// Total paid amount taken from the summary row; it keeps its previous value when a load
        /// returns no data or fails before the assignment.
        /// </summary>
        int totalpayment { get; set; } = 0;


        /// <summary>
        /// Formats the payment list query with the device's unique id, shows the loader and rebinds
        /// the list. Passing isClear as true also empties both entries and runs PendingPayment
        /// after the reload.
        /// </summary>
        private async void GetMatrMemberDetails(bool isClear = false)
        {
            try
            {
                string qry = string.Format(query.matri_payment_list, Helper.AndroidUniqueId);
                Helper.Matriloader(true);
                // Clearing before the await lets old rows disappear while the request is pending.
                MyOutputforList.Clear();
				DataSet dsdata = await Helper.GetDatasetsAsync(qry);
				DataSet DS = dsdata.Copy();
				// Starting from an empty array means a result with no data still rebinds an empty
				// list instead of keeping the old rows.
				Models.MatrimonialRegistration[] listmaster = new Models.MatrimonialRegistration[] { };

                if (DS.HasData())
                {
                    // Row 0 of table 0 holds the summary. For example, a payamount of 1500 shows
                    // "₹ 1500" and sets totalpayment to 1500. Table 1 holds one row per paid
                    // member.
                    lblcount.Text = DS.Tables[0].Rows[0]["paid_member_count"].ToString();
                    lblpayment.Text = "₹ " + DS.Tables[0].Rows[0]["payamount"].ToString();
                    totalpayment = Convert.ToInt32(DS.Tables[0].Rows[0]["payamount"]);
                    listmaster = (from DataRow dr in DS.Tables[1].Rows

                                  select new Models.MatrimonialRegistration()

                                  {
                                      // Age uses only the year difference, so a member whose
                                      // birthday has not yet come this year is shown one year
                                      // older. Height uses the text height when it is not empty,
                                      // otherwise feet and inch, so 5 and 7 give 5' 7". A gender
                                      // of "1" maps to Male and anything else to Female. isPaid is
                                      // false only for status "0". The "Name : " and "Remarks : "
                                      // prefixes are split on ':' by SWP_Edit_Invoked.
                                      Id = Convert.ToInt32(dr["paid_member_id"].ToString()),
                                      profileid = dr["paid_member_profileid"].ToString(),
                                      membername = "Name : " + dr["paid_member_firstname"].ToString(),
                                      dob = Convert.ToDateTime(dr["paid_member_dob"].ToString()),
                                      age = (DateTime.Now.Year - Convert.ToDateTime(dr["paid_member_dob"].ToString()).Year) + "yrs",
                                      height = dr["paid_member_height"].ToString() != "" ? "ht " + dr["paid_member_height"].ToString() : (dr["paid_member_feet"].ToString() + "' " + dr["paid_member_inch"].ToString() + "\""),
                                      Caste = "cs " + dr["paid_member_caste"].ToString(),
                                      education = "Education : " + dr["paid_member_educationName"].ToString() + ", " + dr["paid_member_occupation"].ToString() + ", " + dr["paid_member_income"].ToString(),
                                      pImg = dr["paid_member_sView"].ToString() != "" ? Helper.RepolaceImageLink(dr["paid_member_sView"].ToString(), 1) : "https://api.community-app.example/uploads/MatrimonialAlbum/member_default.png",
                                      _genderImg = dr["_gimage"].ToString(),
                                      _genderlabel = dr["paid_member_gender"].ToString(),
                                      _gendername = dr["paid_member_gender"].ToString() == "1" ? "Male" : "Female",
                                      _statusImg = dr["_status_image"].ToString(),
                                      _statuslabel = dr["paid_member_maritalStatus"].ToString(),
                                      _statusname = dr["_status_name"].ToString(),
                                      _registeron = dr["paid_member_insert_on"].ToString(),
                                      remarks = "Remarks : " + dr["remarks"].ToString(),
                                      refno = dr["ref_no"].ToString(),
                                      _paiddate = Convert.ToDateTime(dr["paid_datetime"].ToString()).ToString("dd-MMM-yyyy hh:mm tt"),
                                      _amount = "₹" + dr["payamount"].ToString(),
                                      isPaid = dr["paid_amount_status"].ToString() == "0" ? false : true,
                                      _paid = dr["_paid"].ToString(),
                                  }).ToArray();
                }

                // A new collection replaces the old one, so ItemsSource has to be assigned again
                // to show it.
                MyOutputforList = new ObservableCollection<Models.MatrimonialRegistration>(listmaster);
                LsitviewMember.ItemsSource = MyOutputforList;
                Helper.Matriloader(false);
                // BtnDiv3 is shown only when the data set has no rows.
                BtnDiv3.IsVisible = DS.HasRow() ? false : true;
                // Puts the form back into add mode, undoing the Update state set by the edit
                // swipe.
                btnAdd.Text = "Add";
                LBLFAIR.Text = "Selected Paid Members";
                if (isClear)
                {
                    txtName.Text = "";
                    txtRemarks.Text = "";
                    PendingPayment();
                }

            }
            catch (Exception ex)
            {
                // Hides the loader on any failure so the page is not left blocked; the list stays
                // cleared.
                Helper.Matriloader(false);
            }

        }

        /// <summary>
        /// Builds only the XAML components; neither argument is used, and no heading or data load
        /// happens here.
        /// </summary>
        public MatrimonialFairPaid(string event_id, string event_name)
        {
            InitializeComponent();
        }


        /// <summary>
        /// Acts only on unpaid entries. It asks for confirmation, checks connectivity, and then
        /// posts a delete for this row's id within the current event option.
        /// </summary>
        private async void SWP_RemovePayment_Invoked(object sender, EventArgs e)
        {
            var item = sender as SwipeItem;
            var id = ((Models.MatrimonialRegistration)item.BindingContext).Id;

            if (!((Models.MatrimonialRegistration)item.BindingContext).isPaid)
            {
                AskAction_SwipeMenu(async () =>
                {
                    var cmd = "DELETE FROM [wt_fair_transaction] WHERE id=" + id + " AND EventId=" + Helper.EventOptionId;
                    Helper.isConnectedToInternet().ContinueWith(task =>
                    {
                        if (task.Result)
                        {
                            // The continuation may run on a background thread, and the reload
                            // touches controls, so the post and the refresh are moved to the main
                            // thread.
                            Helper.UIMainThread(() =>
                            {
                                var s = Helper.POST(cmd);

                                // Only this exact reply triggers a reload; any other reply leaves
                                // the list as it was.
                                if (s == "Updated Successfully")
                                    GetMatrMemberDetails();
                            });
                        }
                    });
                });
            }
        }

        /// <summary>
        /// Applies only to unpaid entries. It stores the id in AllNavigation.MatriEditMember for
        /// the later update and relabels the button and heading.
        /// </summary>
        private void SWP_Edit_Invoked(object sender, EventArgs e)
        {
            var item = sender as SwipeItem;
            var id = ((Models.MatrimonialRegistration)item.BindingContext).Id;

            if (!((Models.MatrimonialRegistration)item.BindingContext).isPaid)
            {
                btnAdd.Text = "Update";
                LBLFAIR.Text = "Edit Selected Paid Member";
                AllNavigation.MatriEditMember = id;
                // Split(':')[1] keeps the text after the first colon, so "Name : X" becomes " X"
                // with a leading space. A value that itself contains a colon is cut at that colon.
                txtName.Text = ((Models.MatrimonialRegistration)item.BindingContext).membername.Split(':')[1];
                txtRemarks.Text = ((Models.MatrimonialRegistration)item.BindingContext).remarks.Split(':')[1];
            }
        }

        /// <summary>
        /// Builds the row template in code. The grid has three star columns in the ratio 1.5 : 4 :
        /// 4.5. The photo spans the first two rows of column 0. The name and amount share row 0
        /// across columns 1 and 2. The detail stacks sit in row 1, and the footer spans every
        /// column in row 2.
        /// </summary>
        private ViewCell CreateMemberCell()
        {
            // Both sides use Reveal mode, so the swiped item stays visible until it is tapped or
            // the view is closed.
            var removeItem = new SwipeItem { Text = "Remove", BackgroundColor = Color.Red, StyleId = "SWP_RemovePayment" };
            removeItem.Invoked += SWP_RemovePayment_Invoked;
            var leftItems = new SwipeItems { Mode = SwipeMode.Reveal };
            leftItems.Add(removeItem);

            var editItem = new SwipeItem { Text = "Edit", BackgroundColor = Color.Red, StyleId = "SWP_Edit" };
            editItem.Invoked += SWP_Edit_Invoked;
            var rightItems = new SwipeItems { Mode = SwipeMode.Reveal };
            rightItems.Add(editItem);

            var grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1.5, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4.5, GridUnitType.Star) });

            var memberImage = new Image { HeightRequest = 90 };
            memberImage.SetBinding(Image.SourceProperty, "pImg");
            Grid.SetRow(memberImage, 0);
            Grid.SetColumn(memberImage, 0);
            Grid.SetRowSpan(memberImage, 2);
            grid.Children.Add(memberImage);

            var nameLabel = new Label { Margin = new Thickness(5, 5, 0, 0) };
            nameLabel.SetBinding(Label.TextProperty, "membername");
            nameLabel.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentSubTitle");
            Grid.SetRow(nameLabel, 0);
            Grid.SetColumn(nameLabel, 1);
            Grid.SetColumnSpan(nameLabel, 2);
            grid.Children.Add(nameLabel);

            var amountLabel = new Label { TextColor = Color.Green, FontAttributes = FontAttributes.Bold, HorizontalOptions = LayoutOptions.End };
            amountLabel.SetBinding(Label.TextProperty, "_amount");
            // The amount overlaps the name's cells but is right-aligned and shown only for paid
            // entries.
            amountLabel.SetBinding(VisualElement.IsVisibleProperty, "isPaid");
            Grid.SetRow(amountLabel, 0);
            Grid.SetColumn(amountLabel, 1);
            Grid.SetColumnSpan(amountLabel, 2);
            grid.Children.Add(amountLabel);

            var leftDetails = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, Spacing = 0 };
            leftDetails.Children.Add(CreateIconRow("Img_Gender", "_gendername"));
            leftDetails.Children.Add(CreateIconRow("Img_Education", "education"));
            Grid.SetRow(leftDetails, 1);
            Grid.SetColumn(leftDetails, 1);
            grid.Children.Add(leftDetails);

            var rightDetails = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, Spacing = 0 };
            rightDetails.Children.Add(CreateIconRow("Img_MarriageStatus", "_statusname"));
            var idRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            idRow.Children.Add(new Label { Text = "ID :" });
            idRow.Children.Add(CreateBoundLabel("profileid"));
            rightDetails.Children.Add(idRow);
            Grid.SetRow(rightDetails, 1);
            Grid.SetColumn(rightDetails, 2);
            grid.Children.Add(rightDetails);

            var footer = new StackLayout { Orientation = StackOrientation.Vertical, VerticalOptions = LayoutOptions.Start, Spacing = 0, Margin = new Thickness(5, 0, 0, 0) };
            var footerContent = new StackLayout { Orientation = StackOrientation.Vertical };

            var remarksRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            // Each footer row pairs a fixed caption with a value bound from the item; the remarks
            // value already carries its own "Remarks : " prefix.
            remarksRow.Children.Add(CreateStyledLabel("Remarks"));
            remarksRow.Children.Add(CreateBoundLabel("remarks"));
            remarksRow.Children.Add(new Label { Text = "Reg. Dt :", Margin = new Thickness(10, 0, 0, 0) });
            remarksRow.Children.Add(CreateBoundLabel("_registeron"));
            footerContent.Children.Add(remarksRow);

            var paymentRow = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            paymentRow.Children.Add(CreateStyledLabel("Ref. No."));
            paymentRow.Children.Add(CreateBoundLabel("refno"));
            paymentRow.Children.Add(new Label { Text = "Paid Dt :", Margin = new Thickness(10, 0, 0, 0) });
            paymentRow.Children.Add(CreateBoundLabel("_paiddate"));
            footerContent.Children.Add(paymentRow);

            footer.Children.Add(footerContent);
            Grid.SetRow(footer, 2);
            Grid.SetColumn(footer, 0);
            Grid.SetColumnSpan(footer, 3);
            grid.Children.Add(footer);

            // The grid becomes the swipe content, so both swipe sides act on the same bound item.
            var swipeView = new SwipeView { LeftItems = leftItems, RightItems = rightItems, Content = grid };

            var cell = new ViewCell { View = swipeView };
            // Each new cell is hooked to Cell_Appearing so the animation runs for every row.
            cell.Appearing += Cell_Appearing;
            return cell;
        }

        /// <summary>
        /// The icon takes its look from a dynamic resource key, so it follows resource changes; the
        /// label next to it is bound to textPath.
        /// </summary>
        private StackLayout CreateIconRow(string imageStyle, string textPath)
        {
            var row = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 2 };
            var icon = new Image();
            icon.SetDynamicResource(VisualElement.StyleProperty, imageStyle);
            row.Children.Add(icon);
            row.Children.Add(CreateBoundLabel(textPath));
            return row;
        }

        /// <summary>
        /// The binding path resolves against the cell's binding context, which is the
        /// MatrimonialRegistration item of that row.
        /// </summary>
        private Label CreateBoundLabel(string path)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, path);
            label.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            return label;
        }

        /// <summary>
        /// Fixed caption text with the same dynamic style as the bound labels, so captions and
        /// values look alike.
        /// </summary>
        private Label CreateStyledLabel(string text)
        {
            var label = new Label { Text = text };
            label.SetDynamicResource(VisualElement.StyleProperty, "ListViewContentLabel");
            return label;
        }
    }
}
