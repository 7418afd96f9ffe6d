/*
 * Holds one matrimonial fair's header row: who organizes it, its dates, address, fees by gender
 * and counts of paid and unpaid registrants.
 */
using System;

namespace Community
{
	public class ModelMatrimonialFairMst
	{
		public decimal fairid { get; set; }
		public decimal communityid { get; set; }
		public string communityname { get; set; }
		public string organized { get; set; }
		public DateTime startdate { get; set; }
		public string remarks { get; set; }
		public DateTime enddate { get; set; }
		public string _enddate { get { return enddate.ToString("dd-MMM-yyyy"); } }
		public DateTime fairdate { get; set; }
		public string address { get; set; }
		public int count_unpaid { get; set; }
		public int count_paid { get; set; }
		/// <summary>
		/// These labels use fixed English text rather than resources, so 3 unpaid shows as "Unpaid
		/// : 3".
		/// </summary>
		public string _count_unpaid { get { return "Unpaid : " + count_unpaid.ToString(); } }
		public string _count_paid { get { return "Paid : " + count_paid.ToString(); } }
		public decimal maleamount { get; set; }
		public decimal femaleamount { get; set; }
		public bool canedit { get; set; }
		public int organizedby { get; set; }
	}
}
