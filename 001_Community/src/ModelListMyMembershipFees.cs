/*
 * Holds one family's membership-fee line for a fee year, joining member contact details, the
 * year's fee and any receipt paid against it. Dates are given as dd-MMM-yyyy strings for display.
 * The paid state comes from the receipt id alone, and amounts are prefixed with the stored
 * currency symbol.
 */
using System;

namespace Community
{
	public class ModelListMyMembershipFees
	{
		public int communityid { get; set; }
		public int familyid { get; set; }
		public string membername { get; set; }
		public string countrycode { get; set; }
		public string mobileno { get; set; }
		public string alternateno { get; set; }
		public string nativename { get; set; }
		public int yearid { get; set; }
		public DateTime startdate { get; set; }
		public string _startdate
		{
			get
			{
				return startdate.ToString("dd-MMM-yyyy");
			}
		}
		public DateTime enddate { get; set; }
		public string _enddate
		{
			get
			{
				return enddate.ToString("dd-MMM-yyyy");
			}
		}
		public string fromto
		{
			get
			{
				return startdate.ToString("dd-MMM-yyyy") + " to " + enddate.ToString("dd-MMM-yyyy");
			}
		}
		public double feesamount { get; set; }
		public int recid { get; set; }
		public DateTime recdate { get; set; }
		public string _recdate
		{
			get
			{
				return recdate.ToString("dd-MMM-yyyy");
			}
		}
		public int rectype { get; set; }
		public string refno { get; set; }
		public string remarks { get; set; }
		public string headperson { get; set; }
		public double amount { get; set; }
		/// <summary>
		/// A positive receipt id counts as paid; zero or a negative id counts as unpaid, so isPaid
		/// and isUnPaid are always opposites.
		/// </summary>
		public bool isPaid
		{
			get
			{
				if (recid > 0)
					return true;
				else
					return false;
			}
		}
		public bool isUnPaid
		{
			get
			{
				if (recid <= 0)
					return true;
				else
					return false;
			}
		}
		public string currencysymbol { get; set; }
		/// <summary>
		/// A symbol "Rs." and fee 500 give "Rs. 500"; the double uses the current culture's
		/// ToString format.
		/// </summary>
		public string _feesamount { get { return currencysymbol + " " + feesamount.ToString(); } }
		public string _amount { get { return currencysymbol + " " + amount.ToString(); } }
	}
}
