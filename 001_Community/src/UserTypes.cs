namespace Community
{
    // The user types that ModelRecipe compares InitData.UserType with: 0 is the administrator
    // (MyReview, MenuPage) and 4 the second type that the other edit rights allow (FamilyDetails,
    // ModelBusinessCategory, MatrimonialFair).
    static class UserTypes
    {
        public const int AppAdmin = 0;
        public const int FacultyCoordinator = 4;
    }
}
