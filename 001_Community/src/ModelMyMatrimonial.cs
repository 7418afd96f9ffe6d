/*
 * Holds one of the user's own matrimonial profiles and its fair registration and payment state.
 * Display properties build labels from localized resources and decode a full photo and a
 * thumbnail, falling back to gender icons. ModelMyMatrimonialGroup puts these rows under a status
 * string and picks a localized header from it. This model's unpaid flag also needs amount to be
 * zero or less, so paid and unpaid never both hold, unlike the fair models.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.IO;
using Community.AppResources;
using System.Collections.ObjectModel;

namespace Community
{
	internal class ModelMyMatrimonial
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
		public decimal height { get; set; }
		public decimal weight { get; set; }

		public string photoimage { get; set; }
		/// <summary>
		/// Decodes the full photo; a null photo falls back to the male icon for gender 0 and the
		/// female icon for every other gender value.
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
		/// <summary>
		/// Same fallback as photoImg but reads the thumbnail field, so the two images can differ
		/// for one row.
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
		public decimal amount { get; set; }
		public string refno { get; set; }
		public DateTime paiddate { get; set; }
		public double fairamount { get; set; }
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
		/// Registered but not yet paid: fairid 4 with amount 0 is unpaid, while fairid 4 with
		/// amount 500 is only paid.
		/// </summary>
		public bool isUnPaid
		{
			get
			{
				if (fairid > 0 && amount <= 0)
					return true;
				else
					return false;
			}
		}
		/// <summary>
		/// A fair id of 0 means no registration; a negative id makes all three flags false.
		/// </summary>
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
		public int organizedby { get; set; }
		/// <summary>
		/// Payment settings carried on the row as received; no member of this class reads them.
		/// </summary>
		public string merchantid { get; set; }
		public string merchantkey { get; set; }
		public string industrytype { get; set; }
		public string transactionurl { get; set; }
		public string transactionwebsite { get; set; }
		public string transactionstatusurl { get; set; }
	}
	//For  ListMyMatriMonialPage
	internal class ModelMyMatrimonialGroup : ObservableCollection<ModelMyMatrimonial>
	{
		/// <summary>
		/// Status keeps the raw text and Status_Lang holds the header text shown to the user.
		/// </summary>
		public string Status { get; private set; }
		public string Status_Lang { get; private set; }

		public ModelMyMatrimonialGroup(string status)
		{
			Status = status;
			// Any status starting with "Unregistered" gets the localized Unregistered header;
			// every other status, including mixed-case forms, gets Registered.
			if (status.StartsWith("Unregistered"))
				Status_Lang = Resources.Unregistered;
			else
				Status_Lang = Resources.Registered;
		}
		public ModelMyMatrimonialGroup(string status, IEnumerable<ModelMyMatrimonial> source) : base(source)
		{
			Status = status;
			if (status.StartsWith("Unregistered"))
				Status_Lang = Resources.Unregistered;
			else
				Status_Lang = Resources.Registered;
		}
	}
}
