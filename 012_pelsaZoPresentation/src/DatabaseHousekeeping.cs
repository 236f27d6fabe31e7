using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Database;
using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading;

namespace pelsaZo.Presentation
{
    /// <summary>
    /// The App's start-up rules for the local database file, which need no window: the cleardb
    /// argument, the CreateSyncDataBase setting, the reboot flag, the empty file and the check of
    /// the critical tables.
    /// </summary>
    public static class DatabaseHousekeeping
    {
        /// <summary>
        /// Compared against lower-cased command-line arguments, so it must stay lower-case.
        /// </summary>
        private const string cleardb = "cleardb";

        /// <summary>
        /// Runs before the bootstrapper on the database file the program is about to open.
        /// </summary>
        public static void PrepareDatabaseFile(string databaseName)
        {
            // Convert.ToBoolean returns false for a missing setting and throws for text other than
            // true or false. When the setting is true and the database exists, the file is renamed
            // to pelsaZoNonSync.db in the working directory. File.Move throws if a file of that
            // name is already there.
            if (Convert.ToBoolean(ConfigurationManager.AppSettings["CreateSyncDataBase"]) && File.Exists(databaseName))
            {
                if (File.Exists(databaseName))
                {
                    File.Move(databaseName, "pelsaZoNonSync.db");
                }

            }
            else if (new SynchronizerRebootTracker().RebootStatus)
            {
                LogManager.GetLogger(LogType.Info).Info("A reboot occurred during the first startup.");
                LogManager.GetLogger(LogType.Info).Info("The existing database file is being deleted " + databaseName);

                if(File.Exists(databaseName))
                {
                    File.Delete(databaseName);
                }

                new SynchronizerRebootTracker().RebootStatus = false;


            }
            //get existing database size
            FileInfo databasefileinfo = new FileInfo(databaseName);

            // A zero-length file holds no database; removing it means the critical-table check is
            // skipped and a new database can be created in its place.
            if(databasefileinfo.Exists && databasefileinfo.Length == 0)
            {
                databasefileinfo.Delete();
            }
        }

        /// <summary>
        /// True only when the check returns a list and some table in it has zero rows. A null or
        /// empty list, a SQLiteException (taken to mean a new database) or any other error gives
        /// false, so a failing check never blocks startup. It uses its own connection manager,
        /// disposed before the bootstrapper runs.
        /// </summary>
        public static bool TryCheckForMissingCriticalTableData(string databaseName, string password)
        {
            try
            {
                using (var cnManager = new pelsaZo.Framework.Data.Sqlite.ConnectionManagerSQLite(new ConnectionManagerConfiguration(databaseName, password)))
                {
                    using (var conn = cnManager.GetOpenConnection())
                    {
                        var checkApi = new pelsaZo.Synchronization.SynchronizationAttemptApi(new pelsaZo.Synchronization.SynchronizationAttemptApiRepository(conn));

                        var checkList = checkApi.GetCriticalTableValuation();

                        /*
                         * If checkList was NULL it would mean the stored procedure didn't return a result
                         */

                        if (checkList != null)
                        {
                            /*
                             * If any of the critical database tables had ZERO rows, we should use the Emergency database
                             */

                            if (checkList.Any(a => a.RowCount == 0))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (SQLiteException)
            {
                LogManager.GetLogger(LogType.Info).Info("A new database has been created. Critical tables are not expected.");
                return false;
            }
            catch (Exception e)
            {
                LogManager.GetLogger(LogType.Info).Info("The Critical Database test was skipped because of an internal error.", e);
                return false;
            }

            return false;
        }

        /// <summary>
        /// args is Environment.GetCommandLineArgs(). Acts only when there are at least two user
        /// arguments; the array includes the executable at index 0. The first user argument is the
        /// file to delete. Example: "app.exe charts.db CLEARDB" deletes charts.db, while "app.exe
        /// cleardb" does nothing.
        /// </summary>
        public static void ClearDB(string[] args)
        {
            try
            {
                if (args.Length > 2)
                {
                    // The first user argument names the database file.
                    string dbname = args[1].ToString();
                    LogManager.GetLogger(LogType.Info).Info("database name: " + dbname);
                    foreach (string arg in args)
                    {
                        LogManager.GetLogger(LogType.Info).Info("arg value " + arg);
                        // Matching ignores case because the argument is lower-cased before
                        // comparison with the lower-case constant. Every argument is tested,
                        // including the executable path and the database name.
                        if (arg.ToLower() == cleardb)
                        {
                            // Up to three attempts. Each waits 1 s before deleting and another 1 s
                            // after a failure, so the worst case is about 6 s. A missing file
                            // makes every pass a no-op.
                            for(int i = 1;i <= 3;i++)
                            {
                                if (File.Exists(dbname))
                                {
                                    try
                                    {                                        
                                        Thread.Sleep(1000);
                                        File.Delete(dbname);
                                        LogManager.GetLogger(LogType.Info).Info(dbname + "-Database file deleted.");
                                        break;
                                    }
                                    catch (Exception ex)
                                    {
                                        LogManager.GetLogger(LogType.Info).Error(string.Format("Retry: {0} ClearDB- Failed to Delete Database file. {1} ",i, ex.Message));
                                        Thread.Sleep(1000);
                                    }
                                }
                            }
                           
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.GetLogger(LogType.Info).Error("ClearDB- Failed. " + ex.Message);
            }
        }
    }
}
