/*
 * Holds a registrant whose matrimonial fair entry may still need payment. It carries both a full
 * photo and a thumbnail, the fair fee against the amount already paid, and payment settings on
 * each row. The display properties build phone strings, a registration time and fallback gender
 * icons. The paid and registered flags come only from amount and fairid. ModelFairPendingGroup
 * gathers rows under a native-place name for grouped lists.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using Community.AppResources;
using System.Collections.ObjectModel;

namespace Community
{
	internal class ModelFairPending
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
		/// An empty number stays empty; otherwise the plus sign, the country code and the number
		/// are joined with no separator.
		/// </summary>
		public string _mobileno { get { return mobileno == "" ? "" : "+" + countrycode + mobileno; } }
		public string alternateno { get; set; }
		public string _alternateno { get { return alternateno == "" ? "" : "+" + countrycode + alternateno; } }

		public string photoimage { get; set; }
		/// <summary>
		/// Decodes the full-size Base64 photo, while pImg below decodes the thumbnail; each falls
		/// back on its own field being null, so one can show an icon while the other shows a photo.
		/// </summary>
		public ImageSource photoImg
		{
			get
			{
				if (photoimage != null)
					return ImageSource.FromStream(() => new MemoryStream(Convert.FromBase64String(photoimage)));
				else
					if (gender == 0)
					return "icon_male.png";
				else
					return "icon_female.png";
			}
		}
		public string tiny_photoimage { get; set; }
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
		/// <summary>
		/// fairamount is the fee due for the fair and amount is what has been paid; the paid flag
		/// reads only amount.
		/// </summary>
		public decimal fairamount { get; set; }
		public decimal amount { get; set; }
		public string refno { get; set; }
		public DateTime registeron { get; set; }

		/// <summary>
		/// Unlike the paid model, this includes a 12-hour time with AM/PM, for example "... 09:15
		/// PM".
		/// </summary>
		public string _registeron { get { return registeron.ToString("dd-MMM-yyyy hh:mm tt"); } }
		public DateTime paiddate { get; set; }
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
		/// <summary>
		/// This checks only fairid, so a registered row with amount above zero is both paid and
		/// unpaid.
		/// </summary>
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
		/// <summary>
		/// These six strings travel with each row as received and are not read by any member of
		/// this class.
		/// </summary>
		public string merchantid { get; set; }
		public string merchantkey { get; set; }
		public string industrytype { get; set; }
		public string transactionurl { get; set; }
		public string transactionwebsite { get; set; }
		public string transactionstatusurl { get; set; }

	}

	//For ListRegistererd Page and ListUnregistered Pages
	internal class ModelFairPendingGroup : ObservableCollection<ModelFairPending>
	{
		/// <summary>
		/// The header text is set only by a constructor; the one-argument form starts an empty
		/// group.
		/// </summary>
		public string Nativename { get; private set; }

		public ModelFairPendingGroup(string nativename)
		{
			Nativename = nativename;
		}
		public ModelFairPendingGroup(string nativename, IEnumerable<ModelFairPending> source) : base(source)
		{
			Nativename = nativename;
		}
	}
}
