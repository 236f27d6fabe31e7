using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Windows.Input;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Dynamic.Models;

namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The pain scale dialog of a vitals entry (CRIES, Wong-Baker, FLACC, neonatal, adult and
    /// optimization scales). Each item row of a scale (FIELDNAME, SCALE_ID) gets its answer
    /// (PAINSCALE_ID) from the TB_PAINSCALE entries of that scale and field; an answer scores the
    /// number its text starts with. OK writes the answers and each scale's total into the main
    /// row's COMMENTSTRING; the item rows are saved with the vitals. Cancel drops the answers.
    /// </summary>
    public class PainScaleController : BaseController<PainScaleViewModel, IPainScaleView>
    {
        private const string SaveCommandName = "SaveCommand";
        private const string CommentString = "COMMENTSTRING";
        private const string AnswerProperty = "PAINSCALEVALUE";

        /// <summary>
        /// The item rows in the order VitalController hands them over (after the main row).
        /// </summary>
        private static readonly string[] ItemTables =
        {
            TableStringDeclarations.PR_PAINSCALE_CRYING, TableStringDeclarations.PR_PAINSCALE_REQO2, TableStringDeclarations.PR_PAINSCALE_INCVITALS,
            TableStringDeclarations.PR_PAINSCALE_EXPRESSION, TableStringDeclarations.PR_PAINSCALE_SLEEPLESS, TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER,
            TableStringDeclarations.PR_PAINSCALE_FACEFLACC, TableStringDeclarations.PR_PAINSCALE_LEGS, TableStringDeclarations.PR_PAINSCALE_ACTIVITY,
            TableStringDeclarations.PR_PAINSCALE_CRYFLACC, TableStringDeclarations.PR_PAINSCALE_CONSOLABILITY, TableStringDeclarations.PR_PAINSCALE_PAINWONGBAKER2,
            TableStringDeclarations.PR_PAINSCALE_GESTAGE, TableStringDeclarations.PR_PAINSCALE_BEHVSTATE, TableStringDeclarations.PR_PAINSCALE_HEARTRATEM,
            TableStringDeclarations.PR_PAINSCALE_OXYGENSAT, TableStringDeclarations.PR_PAINSCALE_BROWBULGE, TableStringDeclarations.PR_PAINSCALE_EYESQUEEZE,
            TableStringDeclarations.PR_PAINSCALE_NASOLABIAL, TableStringDeclarations.PR_PAINSCALE_FACEADULT, TableStringDeclarations.PR_PAINSCALE_ACTMOVE,
            TableStringDeclarations.PR_PAINSCALE_GUARDING, TableStringDeclarations.PR_PAINSCALE_PHYSIOLOGY, TableStringDeclarations.PR_PAINSCALE_RESPIRATORY,
            TableStringDeclarations.PR_PAINSCALE_CRYINGIRRT, TableStringDeclarations.PR_PAINSCALE_BEHAVIORSTATE, TableStringDeclarations.PR_PAINSCALE_VITALSIGNS,
            TableStringDeclarations.PR_PAINSCALE_FACIALEXPR, TableStringDeclarations.PR_PAINSCALE_EXTREMITIESTONE
        };

        private readonly IVitalService vitalService;
        private readonly TableRow[] rows;

        public PainScaleController(PainScaleViewModel model, IVitalService vitalService, ILookupService lookupService, TableRow[] tables)
        {
            this.Model = model;
            this.vitalService = vitalService;
            this.LookupService = lookupService;
            this.rows = tables;
            model.DisplayTitle = "Pain Scale";
        }

        /// <summary>
        /// The number an answer's text starts with ("2 - Moderate" scores 2), else 0.
        /// </summary>
        internal static int AnswerScore(string answer)
        {
            var digits = new string(answer.ToSafeString().TrimStart().TakeWhile(char.IsDigit).ToArray());
            return digits.Length == 0 ? 0 : int.Parse(digits);
        }

        /// <summary>
        /// One part a scale that has answers: "field: answer; ...; Total: n", parts joined by " | ".
        /// </summary>
        internal static string BuildComment(IEnumerable<KeyValuePair<TableRow, LookupValue>> answers)
        {
            return string.Join(" | ", answers.Where(a => a.Value != null)
                .GroupBy(a => a.Key["SCALE_ID"].ToSafeString())
                .Select(g => string.Join("; ", g.Select(a => a.Key["FIELDNAME"].ToSafeString() + ": " + a.Value.Display))
                             + "; Total: " + g.Sum(a => AnswerScore(a.Value.Display))));
        }

        protected override void CreateTable()
        {
            Tables[TableStringDeclarations.PR_PAINSCALE] = rows[0];
            for (int i = 0; i < ItemTables.Length && i + 1 < rows.Length; i++)
            {
                Tables[ItemTables[i]] = rows[i + 1];
            }
        }

        protected override void CreateLookups()
        {
            this.LookupsRequired = new Dictionary<string, string>();
        }

        /// <summary>
        /// The answers of each item: the TB_PAINSCALE entries of its scale and field.
        /// </summary>
        protected override void CreateConstantLookups()
        {
            ItemTables.Where(t => Tables.ContainsKey(t)).ForEach(t =>
            {
                var answers = vitalService.GetDataTable(TableStringDeclarations.TB_PAINSCALE, new Dictionary<string, object>
                {
                    { "PAINSCALE", Tables[t]["SCALE_ID"] },
                    { "FIELDNAME", Tables[t]["FIELDNAME"] }
                });
                Lookups[t] = new ObservableCollection<object>(answers.Rows.Cast<DataRow>()
                    .Where(r => r["HIDDEN"].SafeConvert<int>() != 1)
                    .Select(r => new LookupValue { Display = r[ColumnStringDeclarations.NAME].ToSafeString(), Value = r[ColumnStringDeclarations.ID] }));
            });
        }

        protected override void CreateCommands()
        {
            this.Commands = new Dictionary<string, ICommand>
            {
                { SaveCommandName, new RelayCommand<object>(o => SaveCommand()) },
                { StringDeclarations.CancelCommand, new RelayCommand<object>(o => CancelCommand()) }
            };
        }

        protected override void CreateViewModels()
        {
            this.ViewModels = new Dictionary<string, BaseViewModel>();
        }

        protected override void PerformSpecificAction()
        {
            ItemTables.Where(t => Tables.ContainsKey(t)).ForEach(t =>
                AddPropertyForComboBox(Model.Tables, t, AnswerProperty, t, ColumnStringDeclarations.PAINSCALE_ID));
        }

        private IEnumerable<KeyValuePair<TableRow, LookupValue>> Answers()
        {
            return ItemTables.Where(t => Tables.ContainsKey(t)).Select(t => new KeyValuePair<TableRow, LookupValue>(Tables[t],
                Lookups[t].Cast<LookupValue>().FirstOrDefault(l => l.Value.Compare(Tables[t][ColumnStringDeclarations.PAINSCALE_ID]))));
        }

        /// <summary>
        /// The main row keeps the comment (accepted, so the vitals do not roll it back).
        /// </summary>
        private void SaveCommand()
        {
            rows[0][CommentString] = BuildComment(Answers());
            rows[0].AcceptChanges();
            Model.Close();
        }

        private void CancelCommand()
        {
            ItemTables.Where(t => Tables.ContainsKey(t) && Tables[t].RowState == TableRowState.Updated).ForEach(t => Tables[t].RejectChanges());
            Model.Close();
        }

        protected override void CreateFilterLookups() { }

        protected override void CreateProperties() { }

        protected override void CreateUniqueProperties() { }

        protected override void GetSelectedProcedureData() { }
    }
}
