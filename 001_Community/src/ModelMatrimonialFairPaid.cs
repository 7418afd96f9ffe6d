/*
 * Holds one registrant of a matrimonial fair along with payment details, and builds display
 * strings for lists of paid registrants. Phone numbers get a plus sign and country code, photos
 * are decoded from Base64 thumbnail text, and dates are shown as dd-MMM-yyyy. ModelFairPaidGroup
 * gathers these rows under a native-place name so a grouped list can give each place its own
 * section.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using Community.AppResources;
using System.Collections.ObjectModel;

namespace Community
{
	internal class ModelFairPaid
	{
		//Matrimonial Fair Registrant Details
		public int personid { get; set; }

		public string membername { get; set; }

		public string profileid { get; set; }

		public DateTime birthtime { get; set; }

		public int age { get; set; }

		public string education { get; set; }

		public string nativename { get; set; }
		public string _nativename { get { return Resources.Native + " : " + nativename; } }
		public string maternalhome { get; set; }
		public string _maternalhome { get { return Resources.MaternalHome + " : " + maternalhome; } }
		public decimal gender { get; set; }
		public string gendername { get; set; }

		public string relation { get; set; }

		public string _gendername { get { return gendername; } }
		public string status { get; set; }
		public string occupation { get; set; }
		public string statusname { get; set; }
		public string _statusname { get { return statusname + " ( " + occupation + " )"; } }
		public string countrycode { get; set; }
		public string mobileno { get; set; }
		/// <summary>
		/// An empty number stays empty; otherwise code 91 and number 9876543210 give
		/// "+919876543210", with no separator.
		/// </summary>
		public string _mobileno { get { return mobileno == "" ? "" : "+" + countrycode + mobileno; } }
		public string alternateno { get; set; }
		public string _alternateno { get { return alternateno == "" ? "" : "+" + countrycode + alternateno; } }

		public string tiny_photoimage { get; set; }
		/// <summary>
		/// Only the thumbnail is decoded here; without it, gender 0 uses the male icon and any
		/// other gender uses the female icon.
		/// </summary>
		public ImageSource pImg
		{
			get
			{
				if (tiny_photoimage != null)
					return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(tiny_photoimage)));
				else
					if (gender == 0)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}
		public int fairid { get; set; }
		public bool canpay { get; set; }
		public decimal amount { get; set; }
		/// <summary>
		/// The custom "#####" format has no zero placeholder and rounds the fraction, so 1500.75
		/// gives "Rs. 1501" and 0 gives "Rs. " with no digits.
		/// </summary>
		public string _amount { get { return "Rs. " + string.Format("{0:#####}", amount); } }
		public string refno { get; set; }
		public string remarks { get; set; }

		public DateTime paiddate { get; set; }

		public string _paiddate { get { return paiddate.ToString("dd-MMM-yyyy"); } }
		public DateTime registeron { get; set; }
		public string _registeron { get { return registeron.ToString("dd-MMM-yyyy"); } }
		/// <summary>
		/// The three flags are not exclusive: a row with fairid 4 and amount 500 is both paid and
		/// unpaid, since isUnPaid checks only the fair id.
		/// </summary>
		public bool isPaid
		{
			get
			{
				if (amount > 0)
					return true;
				else
					return false;
			}
		}
		public bool isUnPaid
		{
			get
			{
				if (fairid > 0)
					return true;
				else
					return false;
			}
		}
		public bool isUnregistered
		{
			get
			{
				if (fairid == 0)
					return true;
				else
					return false;
			}
		}
	}
	//For ListRegistererd Page and ListUnregistered Pages
	internal class ModelFairPaidGroup : ObservableCollection<ModelFairPaid>
	{
		/// <summary>
		/// The header text is set only by a constructor; the one-argument form starts an empty
		/// group.
		/// </summary>
		public string Nativename { get; private set; }

		public ModelFairPaidGroup(string nativename)
		{
			Nativename = nativename;
		}
		public ModelFairPaidGroup(string nativename, IEnumerable<ModelFairPaid> source) : base(source)
		{
			Nativename = nativename;
		}
	}
}
