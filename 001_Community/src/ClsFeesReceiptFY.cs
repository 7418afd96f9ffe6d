/*
 * Holds one membership fee receipt for a family and fee year, with the receipt date also formatted
 * for display.
 */
using System;

namespace Community
{
	public class ClsFeesReceiptFY
	{
		public decimal recid { get; set; }
		public decimal familyid { get; set; }
		public string feesyear { get; set; }
		public DateTime recdate { get; set; }
		/// <summary>
		/// Gives the receipt date as day, short month name and four-digit year, with no time part.
		/// </summary>
		public string rdate
		{
			get
			{
				return recdate.ToString("dd-MMM-yyyy");
			}
		}
		public string rectypename { get; set; }

		public string refno { get; set; }

		public string remarks { get; set; }

		public string membername { get; set; }

		public decimal amount { get; set; }
	}
}
