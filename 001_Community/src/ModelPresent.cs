using System;

namespace Community
{
	/// <summary>
	/// Holds one attendance record for a meeting: who was present, their community and places, a
	/// count per native place, and the check-in time shown as date and 12-hour time.
	/// </summary>
	internal class ModelPresent
	{
		public int presentid { get; set; }
		public string meetingid { get; set; }
		public DateTime presenttime { get; set; }
		public int personid { get; set; }
		public int communityid { get; set; }
		public string communityname { get; set; }
		public string membername { get; set; }
		public string cityname { get; set; }
		public string nativename { get; set; }
		public int nativecount { get; set; }
		public string _presenttime { get { return presenttime.ToString("dd-MMM-yyyy hh:mm tt"); } }
	}
}
