/*
 * Describes one community's fee year: its date span, its fee amount and a single label for that
 * span.
 */
using System;

namespace Community
{
	internal class ClsFeesYear
	{
		public int yearid { get; set; }
		public int communityid { get; set; }

		public DateTime startdate { get; set; }

		public DateTime enddate { get; set; }

		/// <summary>
		/// Both ends use the dd-MMM-yyyy format joined by " to ", so the label never shows times.
		/// </summary>
		public string FromTo { get { return startdate.ToString("dd-MMM-yyyy") + " to " + enddate.ToString("dd-MMM-yyyy"); } }

		public decimal feesamount { get; set; }
	}
}
