/*
 * Runs the promotion manager until a line is entered on the console, then stops and disposes it.
 */
using Server.SF_PromotionManager;
using System;

namespace Server
{
    public static class Program
    {
        public static void Main()
        {
            using (var promotionManager = new PromotionManager())
            {
                promotionManager.Start();
                Console.ReadLine();
                promotionManager.Stop();
            }
        }
    }
}
