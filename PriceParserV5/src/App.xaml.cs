using System;
using System.Linq;
using System.Windows;
using BelnoTo.Licensing;
using PriceParser.DBSQLite;
using PriceParser.Helpers;
using PriceParser.Views;

namespace PriceParser
{
    /// <summary>
    /// Starts the main window, or, with an auto-process settings file as the argument, the
    /// auto-process window, which runs that batch and closes. The batch runs only under a valid
    /// licence or a running trial.
    /// </summary>
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The logs are written from worker threads too; views bind them under their own lock.
            foreach (System.Collections.IEnumerable log in new System.Collections.IEnumerable[] { Logging.LogEntries, Logging.ActionLogEntries, Logging.AutoProcessActionLogEntries })
                System.Windows.Data.BindingOperations.EnableCollectionSynchronization(log, log);
            string arg = e.Args.FirstOrDefault();
            if (string.IsNullOrEmpty(arg) || arg == "Log")
            {
                MainWindow = new MainWindow();
                MainWindow.Show();
                return;
            }

            var licence = StripeManager.CorrectAndActiveSubscription(StripeManager.GetSubscriptionForCustomer(new PriceParserDBGeneral(false).GetLicenseData().StripeCode));
            TrialManager.CheckTrialStartDate();
            if (licence == null && TrialManager.TrialStart + TrialManager.TrialPeriod <= DateTime.Now)
            {
                Logging.WriteLog(null, 1, "", "Auto-process not started: the trial has expired");
                Logging.SaveLog();
                Shutdown();
                return;
            }

            MainWindow = new AutoProcessView(null);
            MainWindow.Closed += (s, a) => Logging.SaveLog();
            MainWindow.Show();
        }
    }
}
