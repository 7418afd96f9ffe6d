/*
 * Holds one community meeting: its schedule, place, agenda, minutes with their edit flags,
 * attendance count, creator, live flag and location fields. The display strings format the start
 * as date and 12-hour time and the end as time only, so a meeting that runs past midnight shows no
 * end date.
 */
using System;

namespace Community
{
	internal class ModelMeetings
	{
		public string meetingid { get; set; }


		public string meetingname { get; set; }


		public DateTime startdate { get; set; }

		public string _meetingdate { get { return startdate.ToString("dd-MMM-yyyy hh:mm tt"); } }

		public DateTime enddate { get; set; }

		/// <summary>
		/// Only the time is shown, for example "11:30 AM", on the understanding that the date comes
		/// from _meetingdate.
		/// </summary>
		public string _enddate { get { return enddate.ToString("hh:mm tt"); } }

		public string place { get; set; }

		public string agenda { get; set; }

		public bool agendaedit { get; set; }
		public string minutesinfo { get; set; }

		public int meetingtype { get; set; }
		public int present { get; set; }

		public bool minutesinfoedit { get; set; }

		public int personid { get; set; }
		public DateTime createdate { get; set; }
		public string _createdate { get { return createdate.ToString("dd-MMM-yyyy hh:mm tt"); } }

		public bool ismeetinglive { get; set; }

		public double latitude { get; set; }

		public double longitude { get; set; }
		public int rangeinmtr { get; set; }
	}
}
