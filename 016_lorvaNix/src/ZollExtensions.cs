/*
 * Resets a parser's ParseResults so it can be filled again. Init first calls Clear, which empties
 * and then nulls each of the sixteen collections, and then gives every one a new empty list. The
 * thirteen waveform channels hold IDataSample items, and the last three hold snapshots, events and
 * vitals. Both methods change the passed instance in place and return that same object, so calls
 * can be chained.
 */
using System.Collections.Generic;
using ZOLL.CodeData.Parser;

// ReSharper disable once CheckNamespace

namespace lorvaNix
{
    public static class ZollExtensions
    {
        #region Public Methods

        /// <summary>
        /// A null results is passed straight to Clear, whose first property read throws
        /// NullReferenceException, so callers must pass an existing instance.
        /// </summary>
        public static ParseResults Init(this ParseResults results)
        {
            // Clearing first empties the old lists before they are replaced. Any other code still
            // holding one of those list objects then sees it empty, rather than keeping stale
            // samples from an earlier parse.
            Clear(results);
            // Each property gets its own new list, so no two channels share storage and adding a
            // sample to one leaves the others unchanged.
            results.FilteredEcg = new List<IDataSample>();
            results.Ecg = new List<IDataSample>();
            results.Ecg2 = new List<IDataSample>();
            results.Ecg3 = new List<IDataSample>();
            results.Ecg4 = new List<IDataSample>();
            results.Etco2 = new List<IDataSample>();
            results.Spo2 = new List<IDataSample>();
            results.Cpr = new List<IDataSample>();
            results.Ibp1 = new List<IDataSample>();
            results.Ibp2 = new List<IDataSample>();
            results.Ibp3 = new List<IDataSample>();
            results.Impedance = new List<IDataSample>();
            results.ImpedanceRespiration = new List<IDataSample>();
            results.Snapshots = new List<ISnapshot>();
            results.Events = new List<IEvent>();
            results.Vitals = new List<IVital>();
            return results;
        }

        /// <summary>
        /// This is an ordinary static method, not an extension, so it is called as
        /// ZollExtensions.Clear(results). Afterwards every one of the sixteen collections is null,
        /// so Init must run again before anything is added.
        /// </summary>
        public static ParseResults Clear(ParseResults results)
        {
            // The null check skips collections that were never set, so Clear can run on a fresh
            // instance or run twice in a row without throwing.
            if (results.FilteredEcg != null)
            {
                results.FilteredEcg.Clear();
                results.FilteredEcg = null;
            }

            if (results.Ecg != null)
            {
                results.Ecg.Clear();
                results.Ecg = null;
            }

            if (results.Ecg2 != null)
            {
                results.Ecg2.Clear();
                results.Ecg2 = null;
            }

            if (results.Ecg3 != null)
            {
                results.Ecg3.Clear();
                results.Ecg3 = null;
            }

            if (results.Ecg4 != null)
            {
                results.Ecg4.Clear();
                results.Ecg4 = null;
            }

            if (results.Etco2 != null)
            {
                results.Etco2.Clear();
                results.Etco2 = null;
            }

            if (results.Spo2 != null)
            {
                results.Spo2.Clear();
                results.Spo2 = null;
            }

            if (results.Cpr != null)
            {
                results.Cpr.Clear();
                results.Cpr = null;
            }

            if (results.Ibp1 != null)
            {
                results.Ibp1.Clear();
                results.Ibp1 = null;
            }

            if (results.Ibp2 != null)
            {
                results.Ibp2.Clear();
                results.Ibp2 = null;
            }

            if (results.Ibp3 != null)
            {
                results.Ibp3.Clear();
                results.Ibp3 = null;
            }

            if (results.Impedance != null)
            {
                results.Impedance.Clear();
                results.Impedance = null;
            }

            if (results.ImpedanceRespiration != null)
            {
                results.ImpedanceRespiration.Clear();
                results.ImpedanceRespiration = null;
            }

            if (results.Snapshots != null)
            {
                results.Snapshots.Clear();
                results.Snapshots = null;
            }

            if (results.Events != null)
            {
                results.Events.Clear();
                results.Events = null;
            }

            if (results.Vitals != null)
            {
                results.Vitals.Clear();
                results.Vitals = null;
            }

            // The same instance comes back with all collections null, which lets Init use it
            // directly.
            return results;
        }

        #endregion Public Methods
    }
}
