/*
 * Runs the pediatric trauma score dialog over a vitals row and a patient row. The size and
 * systolic parts are computed from stored weight and pressure and shown through read-only
 * properties. Each of the four picked parts is bound to a combo box whose choices are worth 2, 1
 * or -1. A listener on the vitals row recomputes PTS_SCORE whenever a pick changes. Cancel writes
 * back the values recorded when the table was set up.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    /// The pediatric trauma score dialog of a vitals entry. Size comes from the patient's weight
    /// and systolic pressure from the vitals (each +2, +1 or -1); airway, mental status, skeletal
    /// and open wounds are picked (+2, +1, -1). PTS_SCORE starts at the stored score and holds the
    /// sum once all four are picked; the vitals copy it when the dialog closes. Cancel restores
    /// the values it found.
    /// </summary>
    public class PediatricTraumaScoreController : BaseController<PediatricTraumaScoreViewModel, IPediatricTraumaScoreView>
    {
        private const string SaveCommandName = "SaveCommand";
        /// <summary>
        /// The sum in CalculateScore adds these columns' stored values directly, so each holds the
        /// numeric Value of its lookup entry. A change to any of them triggers a recompute.
        /// </summary>
        private static readonly string[] PickedColumns =
        {
            ColumnStringDeclarations.AIRWAY, ColumnStringDeclarations.MENTAL_STATUS, ColumnStringDeclarations.SKELETAL, ColumnStringDeclarations.OPEN_WOUNDS
        };

        private readonly TableRow vitals;
        private readonly TableRow patient;
        /// <summary>
        /// Holds PTS_SCORE and the four picked columns as they were when CreateTable ran.
        /// CancelCommand reads it back, so it must be filled before cancel can work.
        /// </summary>
        private readonly Dictionary<string, object> originalValues = new Dictionary<string, object>();

        public PediatricTraumaScoreController(PediatricTraumaScoreViewModel model, ILookupService lookupService, TableRow[] tables)
        {
            this.Model = model;
            this.LookupService = lookupService;
            // The array must hold the vitals row at index 0 and the patient row at index 1.
            this.vitals = tables[0];
            this.patient = tables[1];
            model.DisplayTitle = "Pediatric Trauma Score";
        }

        /// <summary>
        /// Weight in kilograms: more than 20 gives +2, 10 to 20 gives +1, less than 10 gives -1. A
        /// weight type whose name holds "lb" is converted.
        /// </summary>
        internal static int SizeScore(decimal weight, bool isPounds)
        {
            // Example: 30 lb is about 13.61 kg, which gives +1. Exactly 20 kg also gives +1,
            // because only more than 20 scores +2.
            decimal kilograms = isPounds ? weight * 0.45359237m : weight;
            return kilograms > 20 ? 2 : kilograms >= 10 ? 1 : -1;
        }

        /// <summary>
        /// Systolic pressure: more than 90 gives +2, 50 to 90 gives +1, less than 50 gives -1.
        /// </summary>
        internal static int SystolicScore(decimal systolic)
        {
            // Exact boundaries: 90 gives +1, 50 gives +1 and 49.9 gives -1.
            return systolic > 90 ? 2 : systolic >= 50 ? 1 : -1;
        }

        private bool IsPounds()
        {
            var weightType = LookupService.GetLookupFor(LookupStringDeclarations.WEIGHTTYPE)
                .FirstOrDefault(l => l.Value.Compare(patient[ColumnStringDeclarations.WEIGHT_TYPE]));
            // A weight type with no matching lookup entry, or no type at all, is treated as
            // kilograms.
            return weightType != null && weightType.Display.ToSafeString().IndexOf("lb", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// The sum of the six parts, or null while a picked part is missing.
        /// </summary>
        private decimal? CalculateScore()
        {
            // Only the picks block a result; weight and pressure are always read. Example: 25 kg
            // (+2), systolic 80 (+1) and picks 2, 1, -1 and 2 sum to 7.
            if (PickedColumns.Any(c => vitals[c] == null))
            {
                return null;
            }
            return SizeScore(patient[ColumnStringDeclarations.WEIGHT].GetDecimal(), IsPounds())
                + SystolicScore(vitals[ColumnStringDeclarations.VS_BPS].GetDecimal())
                + PickedColumns.Sum(c => vitals[c].GetDecimal());
        }

        protected override void CreateTable()
        {
            // The score column starts from the stored VS_PEDTRAUMA_SCORE as a nullable decimal. It
            // is added before the loop so its starting value is recorded with the others.
            vitals.Add(ColumnStringDeclarations.PTS_SCORE, vitals["VS_PEDTRAUMA_SCORE"].SafeConvert<decimal?>());
            // Picked columns missing from the row are added as null, so bindings and
            // CalculateScore can read them.
            new[] { ColumnStringDeclarations.PTS_SCORE }.Concat(PickedColumns).ForEach(c =>
            {
                if (!vitals.HasColumn(c))
                {
                    vitals.Add<decimal?>(c, null);
                }
                originalValues[c] = vitals[c];
            });
            Tables[TableStringDeclarations.PR_VITALS] = vitals;
            Tables[TableStringDeclarations.PT_MAIN] = patient;
        }

        protected override void CreateLookups()
        {
            this.LookupsRequired = new Dictionary<string, string>();
        }

        protected override void CreateConstantLookups()
        {
            Lookups[ColumnStringDeclarations.AIRWAY] = ScoreLookup("Normal", "Maintainable", "Unmaintainable");
            Lookups[ColumnStringDeclarations.MENTAL_STATUS] = ScoreLookup("Awake", "Obtunded / loss of consciousness", "Coma / decerebrate");
            Lookups[ColumnStringDeclarations.SKELETAL] = ScoreLookup("None", "Closed fracture", "Open or multiple fractures");
            Lookups[ColumnStringDeclarations.OPEN_WOUNDS] = ScoreLookup("None", "Minor", "Major or penetrating");
        }

        private static ObservableCollection<object> ScoreLookup(string plusTwo, string plusOne, string minusOne)
        {
            return new ObservableCollection<object>
            {
                new LookupValue { Display = plusTwo + " (+2)", Value = 2m },
                new LookupValue { Display = plusOne + " (+1)", Value = 1m },
                new LookupValue { Display = minusOne + " (-1)", Value = -1m }
            };
        }

        protected override void CreateCommands()
        {
            this.Commands = new Dictionary<string, ICommand>
            {
                { SaveCommandName, new RelayCommand<object>(o => Model.Close()) },
                { StringDeclarations.CancelCommand, new RelayCommand<object>(o => CancelCommand()) }
            };
        }

        protected override void CreateViewModels()
        {
            this.ViewModels = new Dictionary<string, BaseViewModel>();
        }

        protected override void CreateProperties()
        {
            // Both properties are evaluated on each read and do not depend on the picks.
            Model.Properties.Property<int>("SIZESCORE", () => SizeScore(patient[ColumnStringDeclarations.WEIGHT].GetDecimal(), IsPounds()));
            Model.Properties.Property<int>("SYSTOLICSCORE", () => SystolicScore(vitals[ColumnStringDeclarations.VS_BPS].GetDecimal()));
        }

        protected override void PerformSpecificAction()
        {
            // Each pick gets a combo property named after its column plus "VALUE", using the
            // lookup registered under the same column key.
            PickedColumns.ForEach(c => AddPropertyForComboBox(Model.Tables, TableStringDeclarations.PR_VITALS, c + "VALUE", c, c, new[] { ColumnStringDeclarations.PTS_SCORE }));
            // Writing PTS_SCORE inside the handler raises another change event, but PTS_SCORE is
            // not a picked column, so the handler does not recompute again.
            AddWeakEventListener(vitals, (s, e) =>
            {
                if (PickedColumns.Contains(e.PropertyName))
                {
                    vitals[ColumnStringDeclarations.PTS_SCORE] = CalculateScore();
                }
            });
        }

        private void CancelCommand()
        {
            // Every restored pick fires the listener, which may overwrite PTS_SCORE with a
            // recomputed value or null.
            originalValues.ForEach(v => vitals[v.Key] = v.Value);
            // Each pick put back recomputes the score (null while one is empty): the score last.
            vitals[ColumnStringDeclarations.PTS_SCORE] = originalValues[ColumnStringDeclarations.PTS_SCORE];
            Model.Close();
        }

        protected override void CreateFilterLookups() { }

        protected override void CreateUniqueProperties() { }

        protected override void GetSelectedProcedureData() { }
    }
}
