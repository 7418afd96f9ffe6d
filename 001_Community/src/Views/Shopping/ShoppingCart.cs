using Community.Models;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Community.Views.Shopping
{
    public class ShoppingCart
    {
        /// <summary>
        /// Shared by all callers, since it is static, and stays null until the first Add2Cart
        /// creates it.
        /// </summary>
        public static List<Cart> GlobalCart;
        public static void Add2Cart(Cart cart)
        {
            if (GlobalCart != null)
            {
                for (int ser = 0; ser < GlobalCart.Count; ser++)
                {
                    // Entries are matched by variantid, and a match has its quantity replaced
                    // rather than summed: adding quantity 2 and then 5 for one variant leaves 5.
                    if (GlobalCart[ser].variantid == cart.variantid)
                    {
                        GlobalCart[ser].orderqty = cart.orderqty;

                        return;
                    }
                }
            }
            else
                GlobalCart = new List<Cart>();
            GlobalCart.Add(cart);
        }

        public static int GetCartQty(int variantid)
        {
            // Gives 1 both here and when no entry matches.
            if (GlobalCart == null)
                return 1;
            for (int ser = 0; ser < GlobalCart.Count; ser++)
            {
                if (GlobalCart[ser].variantid == variantid)
                    return GlobalCart[ser].orderqty;
            }
            return 1;
        }
    }
}
