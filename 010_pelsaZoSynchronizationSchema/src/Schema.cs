/*
 * Installs the schema by running repository calls in a fixed order: create the tracker table, read
 * the executable's file version, record the schema list for that version, then store it as the
 * mobile database version. Any exception is logged with its stack trace and reported as false
 * rather than rethrown.
 */
using System;
using log4net;

namespace pelsaZo.Synchronization.Schema
{
    public sealed class Schema : ISchema
    {
        private readonly ISchemaRepository _schemaRepository;
        private readonly ILog _log;
        public Schema(ISchemaRepository schemaRepository, ILog log)
        {
            _log = log ?? throw new ArgumentNullException("log");
            _schemaRepository = schemaRepository ?? throw new ArgumentNullException("schemaRepository");
        }

        public bool InstallSchema(Version version)
        {
            try
            {
                _log.Info("Installing schema.");
                CreateTable();
                GetAndUpdateVersions();
                _log.Info("Success : Installing schema.");
            }
            catch(Exception ex)
            {
                _log.Error("Error InstallSchema Method : " + ex.Message+"\n"+ex.StackTrace);
                return false;
            }
            return true;
        }

        private void GetAndUpdateVersions()
        {
            string currentVersion = _schemaRepository.GetCurrentVersionFromEXE();
            _schemaRepository.GetCurrentMobileDbVersion();
            // Runs before UpdateMobileDB, so the stored version changes only after the script list
            // has been recorded without an exception.
            _schemaRepository.GetSchemaList(currentVersion);
            _schemaRepository.UpdateMobileDB(currentVersion);
        }

        private void CreateTable()
        {
           _schemaRepository.CreateScriptTrackerTable();
        }
    }
}
