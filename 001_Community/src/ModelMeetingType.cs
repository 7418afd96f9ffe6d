/*
 * Holds one meeting type with its name and a selection flag for pickers.
 */
namespace Community
{
	internal class ModelMeetingType
	{
		public int meetingtype { get; set; }

		public string meetingname { get; set; }

		public bool selectedmember { get; set; }
	}
}
