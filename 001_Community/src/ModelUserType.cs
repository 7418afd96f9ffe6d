/*
 * Pairs a user type number with its display name, with no logic.
 */
namespace Community
{
    class ModelUserType
    {
        public decimal usertype { get; set; }
        public string usertypename { get; set; }
    }
}
