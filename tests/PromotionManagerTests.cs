/*
 * Runs PromotionManager for two seconds against a fresh SQLite file seeded with four promotions
 * spanning yesterday to tomorrow. Outside maintenance the flags must change; in maintenance they
 * must stay as seeded.
 */
using Common.GlobalProperties;
using DbManager;
using Server.SF_PromotionManager;
using Xunit;
using System;
using System.IO;
using System.Threading;

namespace Tests
{
    public class PromotionManagerTests
    {
        [Theory]
        [InlineData(false, "010,101,101,000")]
        [InlineData(true, "101,000,000,000")]
        public void PassUpdatesPromotions(bool inMaintenance, string expected)
        {
            var today = DateTime.Today;
            // A new temporary file per run keeps rows from earlier runs out of the assertion.
            DatabaseEntities.ConnectionString = "Data Source=" + Path.GetTempFileName();
            GlobalServerProperty.Instance().InMaintenance = inMaintenance;
            using (var db = new DatabaseEntities(false, 30))
            {
                // Promotion 1 ended yesterday, 2 ends today, 3 runs today to tomorrow and 4 starts
                // tomorrow; each item copies its promotion's Id and IsActive.
                db.Execute("INSERT INTO SellPromo VALUES (1, @p0, @p0, 1, 0), (2, @p0, @p1, 0, 0), (3, @p1, @p2, 0, 0), (4, @p2, @p2, 0, 0);INSERT INTO SellPromoItem SELECT Id, Id, IsActive FROM SellPromo",
                    today.AddDays(-1).Ticks, today.Ticks, today.AddDays(1).Ticks);
                var promotionManager = new PromotionManager();
                promotionManager.Start();
                Thread.Sleep(2000);
                promotionManager.Stop();
                // Each triple is promotion IsActive, IsExpired, then item IsActive; e.g. 010 means
                // promotion 1 is inactive and expired, and its item is inactive.
                Assert.Equal(expected, db.Execute("SELECT group_concat(p.IsActive || p.IsExpired || i.IsActive) FROM SellPromo p JOIN SellPromoItem i ON i.SellPromoId = p.Id"));
            }
        }
    }
}
