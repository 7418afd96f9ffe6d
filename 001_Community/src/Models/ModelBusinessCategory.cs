/*
 * Describes one business category with its item count and an edit flag.
 */
namespace Community.Models
{
    public class ModelBusinessCategory
    {
        public decimal categoryid { get; set; }
        public string categoryname { get; set; }
        public string categorytype { get; set; }
        public decimal counts { get; set; }
        public int _counts { get { return (int)counts; } }
        /// <summary>
        /// True only when InitData.UserType is 0 or 4; the shared value is read each time the
        /// property is read.
        /// </summary>
        public bool isEditVisible { get { if (InitData.UserType==0 || InitData.UserType==4) { return true; } return false; } }
    }
}
