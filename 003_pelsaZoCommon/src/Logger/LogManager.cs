using log4net;
using log4net.Core;
using log4net.Repository.Hierarchy;
using System;
using System.Collections.Generic;
using System.Linq;

namespace pelsaZo.Common.Logger
{
    /// <summary>
    /// Enum used to specify the type
    /// of logger within the collection.
    /// </summary>
    public enum LogType
    {
        Application = 0,
        CommError = 1,
        General = 2,
        Update = 3,
        Upload = 4,
        DB,
        Database,
        Debug,
        ERROR,
        Error,
        FILE,
        File,
        FileAndDatabase,
        FileLog,
        FileLogger,
        FileOnly,
        Info,
        LOGGING,
        LocalOnly,
        LogFile,
        MOBILE_UPDATE_PROCESSOR,
        RestService,
        ServerLog,
        UI,
        UTCDatabase
    }

    /// <summary>
    /// A singleton manager class used to Access 
    /// log4net loggers from a single, centralized location.
    /// </summary>
    public class LogManager
    {
        #region Variables
        /// <summary>
        /// This static map is shared by every instance, and nothing here locks it. Concurrent adds,
        /// removes and clears therefore need outside coordination.
        /// </summary>
        private static Dictionary<LogType, ILog> _loggers = new Dictionary<LogType, ILog>();
        #endregion
        #region Methods
        /// <summary>
        /// Attempts to add a new log using the configuration found in
        /// the application.config file. It does not throw an exception if
        /// the operation is unsuccessful.
        /// </summary>
        /// <param name="loggerType">The enumerated type the 
        /// logger will be referenced by when calling GetLogger() on the manager.</param>
        /// <param name="loggerName">The name of the logger as defined in the application.config file.</param>
        /// <returns>If the operation is successful, returns true. Otherwise, returns false.</returns>
        public bool TryAdd(LogType loggerType, string loggerName)
        {
            // The level is raised before the duplicate check, so it is applied even when this call
            // returns false.
            EnforceMinimumLogLevelForProduction(loggerName, Level.Info);

            // The first registration for a type wins. A later TryAdd with the same type keeps the
            // existing logger.
            if (!_loggers.ContainsKey(loggerType))
            {
                _loggers.Add(loggerType, log4net.LogManager.GetLogger(loggerName));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Attempts to remove an entry from the current collection
        /// of application level log4net loggers. It does not throw an exception if
        /// the operation is unsuccessful.
        /// </summary>
        /// <param name="loggerType">The enumerated type of the logger
        /// which is to be removed.</param>
        /// <returns>If the operation is successful, returns true. Otherwise, returns false.</returns>
        public bool TryRemove(LogType loggerType)
        {
            if (_loggers.ContainsKey(loggerType))
            {
                _loggers.Remove(loggerType);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Ensure the application will not run in debug mode
        /// and the end user will always receive at latest Info level logging
        /// </summary>
        /// <param name="loggerName">Logger name in app.config</param>
        /// <returns></returns>
        public bool EnforceMinimumLogLevelForProduction(string loggerName, Level minLevel)
        {
            // If the default repository is not a Hierarchy, nothing is changed and false is
            // returned.
            var hierarchy = log4net.LogManager.GetRepository() as Hierarchy;
            if (hierarchy == null) { return false; }

            // Hierarchy.GetLogger creates the named logger when the configuration does not define
            // it.
            var logger = hierarchy.GetLogger(loggerName) as log4net.Repository.Hierarchy.Logger;
            if (logger == null) { return false; }

            // Double check you didn't break your app.config
            if (logger.Level < Level.Info)
            {
                // A lower level such as Debug is raised to Info. A level already at or above Info,
                // such as Warn, is left unchanged.
                logger.Level = Level.Info;
            }
            return true;
        }

        /// <summary>
        /// Get All the current loggers stored in the
        /// static, application level collection.
        /// </summary>
        /// <param name="type">The log type specified.</param>
        /// <returns>An ILog interface.</returns>
        public static ILog GetLogger(LogType type = LogType.Error)
        {
            // An unregistered type gets a new BlankLog on every call instead of null, so callers
            // never need a null check.
            if (!_loggers.Any() || !_loggers.ContainsKey(type))
            {
                return new BlankLog();
            }
            return _loggers[type];
        }

        /// <summary>
        /// Clears all current loggers from the static
        /// collection of application level loggers.
        /// </summary>
        public void Clear()
        {
            if (_loggers != null)
            {
                _loggers.Clear();
            }
        }
        #endregion
    }
}
