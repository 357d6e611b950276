using Common.Enum;
using Common.FunctionsHelper;
using Common.GlobalProperties;
using Common.Helper;
using DbManager;
using DbManager.DbOperatons;
using DbManager.Interfaces;
using DbManager.Models.Sell;
using System;
using System.Data.Entity;
using System.Threading;
using System.Threading.Tasks;

namespace Server.SF_PromotionManager
{
    public class PromotionManager : ServerFunction
    {
        /// <summary>
        /// Volatile so the loop thread sees the flag cleared by Stop.
        /// </summary>
        private volatile bool _continue;
        private IDbSellPromo _dbSellPromo;

        public PromotionManager() : base(Functions.VelneVel_PromotionManager, MsgType.All)
        {

        }

        protected override void OnStartup()
        {
            _continue = true;
            DbManager.DbManager.Instance(out _dbSellPromo);
            // Returns at once; the loop runs on a pool thread.
            checkPromotions();


        }

        protected override void IncomingMsg(MsgModels msg)
        {
        }

        public override void Stop()
        {
            _continue = false;
        }

        protected override void dispose()
        {

        }

        private void checkPromotions()
        {
            Task.Run(() => {

                while (_continue)
                {
                    try
                    {
                        if (!GlobalServerProperty.Instance().InMaintenance)
                        {
                            // Local midnight is taken once per pass so both date checks compare
                            // against the same day.
                            var currentDate = DateTime.Now.Date.Ticks;
                            using (var db = new DatabaseEntities(false, 180))
                            {
                                // Each step commits in its own transaction, so a later failure
                                // does not undo earlier steps, but the exception skips the
                                // remaining steps until the next pass.
                                db.ExecuteTransaction(_ =>
                                {
                                    db.CheckExpiredPromo(currentDate);
                                });

                                db.ExecuteTransaction(_ =>
                                {
                                    db.CheckPromoToActive(currentDate);
                                });

                                db.ExecuteTransaction(_ =>
                                {
                                    db.CheckPromoToInactive();
                                });


                                db.ExecuteTransaction(_ =>
                                {
                                    db.CheckPromoItem();
                                });
                            }
                        }
                        
                    }
                    catch (Exception e)
                    {
                        Logger.Error(e);
                    }
                    finally
                    {
                        // Sleeping in finally keeps a failing pass from looping without pause;
                        // Stop takes effect only after this wait, so up to five seconds later.
                        Thread.Sleep(5000);
                    }
                }
            });
        }

    }
}
