using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The pain quality dialog of a vitals entry. The service's label row
    /// (CMDFAC_PAIN_QUALITY_LABELS) names the qualities: each of its columns that PR_PAIN_QUALITY
    /// also has is one quality the user ticks (1 or null in that column). OK writes the ticked
    /// labels into COMMENTSTRING and marks the row for the vitals save; Cancel leaves the row as
    /// it was.
    /// </summary>
    public class PainQualityController : BaseController<PainQualityViewModel, IPainQualityView>
    {
        private const string SaveCommandName = "SaveCommand";
        private const string CommentString = "COMMENTSTRING";
        private readonly IVitalService vitalService;
        private readonly TableRow painQuality;
        private readonly TableRow labels;

        public PainQualityController(PainQualityViewModel model, IVitalService vitalService, ILookupService lookupService, TableRow[] tables)
        {
            this.Model = model;
            this.vitalService = vitalService;
            this.LookupService = lookupService;
            this.painQuality = tables[0];
            this.labels = tables[1];
            model.DisplayTitle = "Pain Quality";
        }

        /// <summary>
        /// The quality columns with their labels, in the label row's order.
        /// </summary>
        internal IEnumerable<KeyValuePair<string, string>> Qualities
        {
            get
            {
                return labels.PropertyNames
                    .Where(c => c != ColumnStringDeclarations.ID && c != "CMDFAC_ID" && c != CommentString && painQuality.PropertyNames.Contains(c)
                                && !string.IsNullOrWhiteSpace(labels[c].ToSafeString()))
                    .Select(c => new KeyValuePair<string, string>(c, labels[c].ToSafeString()));
            }
        }

        /// <summary>
        /// "Pain Quality: " and the ticked labels joined by commas; empty when none is ticked.
        /// </summary>
        internal string BuildComment()
        {
            var ticked = Qualities.Where(q => painQuality[q.Key].SafeConvert<int>() == 1).Select(q => q.Value).ToList();
            return ticked.Count == 0 ? string.Empty : "Pain Quality: " + string.Join(", ", ticked);
        }

        protected override void CreateTable()
        {
            Tables[TableStringDeclarations.PR_PAIN_QUALITY] = painQuality;
            Tables[TableStringDeclarations.CMDFAC_PAIN_QUALITY_LABELS] = labels;
        }

        protected override void CreateLookups()
        {
            this.LookupsRequired = new Dictionary<string, string>();
        }

        protected override void CreateCommands()
        {
            this.Commands = new Dictionary<string, ICommand>
            {
                { SaveCommandName, new RelayCommand<object>(o => SaveCommand()) },
                { StringDeclarations.CancelCommand, new RelayCommand<object>(o => Model.Close()) }
            };
        }

        protected override void CreateViewModels()
        {
            this.ViewModels = new Dictionary<string, BaseViewModel>();
        }

        /// <summary>
        /// One check box property a quality, named after its column.
        /// </summary>
        protected override void CreateProperties()
        {
            Qualities.ForEach(q => Model.Properties.Property<bool>(q.Key,
                () => painQuality[q.Key].SafeConvert<int>() == 1,
                v => painQuality[q.Key] = v ? (object)1 : null));
        }

        /// <summary>
        /// The row is left New so that the vitals save writes it with the vitals event.
        /// </summary>
        private void SaveCommand()
        {
            painQuality[CommentString] = BuildComment();
            painQuality.RowState = TableRowState.New;
            Model.Close();
        }

        protected override void CreateConstantLookups() { }

        protected override void CreateFilterLookups() { }

        protected override void CreateUniqueProperties() { }

        protected override void GetSelectedProcedureData() { }
    }
}
