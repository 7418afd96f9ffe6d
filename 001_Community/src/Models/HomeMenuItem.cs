/*
 * Menu entry naming the page type to open and optional arguments to pass to it.
 */
using Community.Views;
using System;

namespace Community.Models
{
    public class HomeMenuItem
    {
        public HomeMenuItem()
        {
            // Defaults the target, so an entry whose type is never set opens DashBoard.
            TargetType = typeof(DashBoard);
        }

        public int Id { get; set; }
        public string Title { get; set; }

        public Type TargetType { get; set; }

        public object[] args { get; set; }
    }
}
