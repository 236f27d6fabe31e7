/*
 * Base for chart controllers, keeping the services, chart details, crew list and cached
 * configuration that derived chart controllers share. Semicolon-separated code lists are turned
 * into display text by matching each code against the entries of a named lookup. The NEMSIS
 * version is read lazily from the SERVICES and TB_DATAPOINTS table rows the first time it is
 * needed. The Tables and Lookups collections must already be loaded before these members are
 * called.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Views;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;

namespace pelsaZo.Application.Controllers
{
    public abstract partial class DynamicChartController<T, TView> : Controller
        where T : BaseViewModel<TView>
        where TView : IView
    {
        #region Variables

        private ObservableCollection<Crew> _chartCrewList;
        private DataTable _allUnitType;
        [ThreadStatic]
        static string _emsproceduretext;
        private string _nemsisVersion;
        private const string _pagemetadata = "PageMetadata.xml";
        private Timer _threadTimer;
        /// <summary>
        /// Tri-state flag in which null, like false, makes GetIsCustomElementsEnabled return 0.
        /// </summary>
        protected bool? Isvisiblecustomelements = null;
        private DataTable _allPrAssessSelectData;
        private readonly ILookupService _lookupService;

        #endregion

        #region Properties

        protected Collection<Page> PageList { get; set; }
        protected IPatientInformationService PatientInformationService { get; set; }
        protected ICrewService CrewService { get; set; }
        protected IChartService ChartService { get; set; }
        protected IActivityLogService ActivityLogService { get; set; }
        protected ChartDetails ChartDetails { get; set; }

        /// <summary>
        /// Return the chart id.
        /// </summary>
        public int GetChartId
        {
            // ChartDetails must be set first, or reading this property throws a
            // NullReferenceException.
            get { return ChartDetails.ChartId; }
        }

        protected TableRow GetTableRow(string tableName)
        {
            // Unlike a direct Tables lookup, a missing table name gives null here rather than an
            // error.
            return Tables.ContainsKey(tableName) ? Tables[tableName] : null;
        }

        protected T ViewModel { get; set; }

        protected bool HasChartDiagnosisPermission { get; set; }

        protected string NemsisVersion
        {
            get
            {
                // Only null triggers the load, so a version set to an empty string is returned as
                // it is.
                if (_nemsisVersion == null) GetNemsisRelatedConfig();
                return _nemsisVersion;
            }
            set { _nemsisVersion = value; }
        }

        protected IQuickActionService QuickActionService { get; set; }
        #endregion

        #region Public API

        /// <summary>
        /// Returns the text value of procedure for a given code
        /// </summary>
        /// <param name="codelist"></param>
        /// <returns></returns>
        public string GetEmsProcedureText(string codelist)
        {
            // The field is thread-static, so each thread has its own buffer and calls running at
            // once on different threads do not mix their results.
            _emsproceduretext = string.Empty;
            // Codes with no matching lookup value are skipped, so "A;B" with only B known yields
            // just B's display text.
            foreach (string str in codelist.Split(';'))
            {
                // The break keeps only the first lookup entry whose value matches, even if later
                // entries share that value.
                foreach (LookupValue objlookup in Lookups["HOSPUPDATEPROCEURES"].ToList())
                {
                    if (objlookup.Value.ToSafeString() == str)
                    {
                        _emsproceduretext += objlookup.Display + ";";
                        break;
                    }
                }
            }
            // Each match appends its display text and a ';', so trimming removes the final
            // separator.
            return _emsproceduretext.TrimEnd(';');
        }

        /// <summary>
        /// Returns the texts for codelist passed with respect to lookuptype
        /// </summary>
        /// <param name="lookup"></param>
        /// <param name="codelist"></param>
        /// <returns></returns>
        public string GetLookupText(string lookup, string codelist)
        {
            string lookupText = string.Empty;
            // codelist must not be null, because Split is called on it directly.
            foreach (string str in codelist.Split(';'))
            {
                foreach (LookupValue objlookup in Lookups[lookup].ToList())
                {
                    if (objlookup.Value.ToSafeString() == str)
                    {
                        lookupText += objlookup.Display + ";";
                        break;
                    }
                }
            }
            return lookupText.TrimEnd(';');
        }
        protected void LoadPageGroup(string pageId, ChartViewModel model)
        {
            string pageGrp = string.Empty;
            // Every group is checked, so if several groups contain the page, the last one in the
            // list wins.
            model.PageGroups.ForEach(
            g =>
            {
                if (g.Pages.Where(p => p.PageId == pageId).Count() > 0)
                {
                    pageGrp = g.PageGroupId;
                }
            });
            // If no group holds the page, LoadTable still runs, with pageGrp left at its starting
            // value.
            LoadTable(pageGrp);
        }

        #endregion

        #region Crew and Custom Elements

        private void GetCrew()
        {
            // The crew list for the chart's PRID replaces any list loaded before.
            _chartCrewList = CrewService.GetCrew(ChartDetails.PRID);
        }


        private int GetIsCustomElementsEnabled()
        {
            return Isvisiblecustomelements.GetValueOrDefault() ? 1 : 0;
        }
        #endregion

        #region Private Methods
        private void GetNemsisRelatedConfig()
        {
            if (string.IsNullOrEmpty(_nemsisVersion))
            {
                TableRow tbServices = Tables[TableStringDeclarations.SERVICES];
                TableRow tbDataPoints = Tables[TableStringDeclarations.TB_DATAPOINTS];

                // Both fields must hold integer text, or Convert.ToInt32 throws a FormatException
                // before a version is stored.
                _nemsisVersion = GetPickListVersion(Convert.ToInt32(tbDataPoints["DP_ASSESS_EXT"].ToSafeString()), Convert.ToInt32(tbServices["PR_ASSESS_EXT"].ToSafeString()));
            }
        }
        #endregion
    }
}
