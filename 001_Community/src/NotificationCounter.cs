/*
 * Holds per-community counts split into android and iphone totals.
 */
namespace Community
{
    class NotificationCounter
    {
        public int communityid { get; set; }
        public int android { get; set; }
        public int iphone { get; set; }
    }
}
