/*
 * Runs the stroke scale scoring dialog for the current vitals row, and also handles procedure
 * selection and the first/last vitals views. The chosen scale ID is read from the vitals row, its
 * score definitions are loaded and shown in a dialog view model. Save copies the dialog's rows
 * into _prStrokeScales and its total into the vitals row. Because _selectedStrokeScaleId and
 * _prStrokeScales persist between openings, entered scores survive reopening until the scale
 * changes.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Data;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework;
using log4net;
using System.Collections.Generic;
using System.Data;
using static pelsaZo.Application.ViewModels.ViewModelsResource;
using System;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController: BaseController<VitalsViewModel, IVitalsView>
    {
        private void OnClick_AddStrokeScaleScores(object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            

            // An empty or non-numeric column makes TryParse leave strokeScaleID at 0, and that 0
            // is still used for the lookup.
            int.TryParse(Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_STROKESCALE].ToSafeString(), out int strokeScaleID);
            DataTable strokeScaleScores = _neuroService.GetTBStrokeScaleScoresByScaleID(strokeScaleID);

            // Switching scales clears rows entered for the old scale and resets the stored score
            // to 0, so an old total never sits beside a new scale.
            if (_selectedStrokeScaleId != strokeScaleID)
            {                
                _prStrokeScales?.Rows.Clear();
                Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_STROKESCALE_SCORE] = 0;
                _selectedStrokeScaleId = strokeScaleID;
            }
            // The reset above runs first, so picking a scale with no score rows still clears
            // earlier scores without opening the dialog.
            if (strokeScaleScores.Rows.Count == 0)
                return;

            _strokeScaleScoresViewModel = _lazyStrokeScaleScoresViewModel();
            
            _strokeScaleScoresViewModel.StrokeScaleScores = strokeScaleScores;
            // Saved rows are reused if any exist; otherwise rows are loaded for the chart's
            // selected event, or with -1 and 0 when no event is selected.
            _strokeScaleScoresViewModel.StrokeScales = (_prStrokeScales != null && _prStrokeScales.Rows.Count > 0) ? _prStrokeScales : (_chartDetails.SelectedEventId != 0 ? _neuroService.GetPrStrokeScalesForChart(_chartDetails.PRID, _chartDetails.SelectedEventId): _neuroService.GetPrStrokeScalesForChart(-1,0));            
            _strokeScaleScoresViewModel.SaveCommand = new RelayCommand<object>(SaveStrokeScales);
            _strokeScaleScoresViewModel.CloseCommand = new RelayCommand<object>(CloseStrokeScale);

            _strokeScaleScoresViewModel.ShowDialog(Model.View);
        }

        private void SaveStrokeScales(object obj)
        {
            // Only save copies rows and total back; closing the dialog instead keeps the earlier
            // values.
            _prStrokeScales = _strokeScaleScoresViewModel.StrokeScales;
            Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_STROKESCALE_SCORE] = _strokeScaleScoresViewModel.Total;
            _strokeScaleScoresViewModel.Close();            
        }

        private void CloseStrokeScale(object obj)
        {
            _strokeScaleScoresViewModel.Close();
        }

        private void OnProcedureChanged(object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (ViewModels[Procedures] is ProceduresViewModel proceduresViewModel)
            {
                // With no selected procedure the name becomes empty before the view model lookup.
                _selectedProcedureName = proceduresViewModel.SelectedProcedure != null ? proceduresViewModel.SelectedProcedure.Value.ToString() : string.Empty;
                Model.CurrentViewModel = GetSelectedProcedureViewModel(_selectedProcedureName); 
            }
        }
        private void RetreiveViews()
        {
            Tables[TableStringDeclarations.V_PR_VITALS_FIRST] = _vitalService.GetTableRow(TableStringDeclarations.V_PR_VITALS_FIRST, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
            Tables[TableStringDeclarations.V_PR_VITALS_LAST] = _vitalService.GetTableRow(TableStringDeclarations.V_PR_VITALS_LAST, new Dictionary<string, object>() { { ColumnStringDeclarations.PRID, _chartDetails.PRID } });
        }
        private void SaveVitalsFirstLast(TableRow tableRow)
        {
            _vitalService.SaveVitalsFirstLast(tableRow, TableStringDeclarations.PR_VITALS_FIRSTLAST, "PRID", "FIRSTLAST", string.Empty);
        }
    }
}
