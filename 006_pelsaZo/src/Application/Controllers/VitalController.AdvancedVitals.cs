/*
 * Registers the bindable properties of the advanced-vitals view model for the vitals controller.
 * Most properties are visibility flags read from the visibles lookup for the PR_VITALS table. The
 * rest are fixed caption strings, temperature bounds converted from global resources, and an EtCO2
 * check that also rewrites the three EtCO2 unit columns. A default temperature unit is set before
 * registration. Getters are passed as lambdas, so they read visibles, Tables and the current run
 * when invoked rather than when registered.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Database;
using pelsaZo.Common;
using System;
using ResourcesStrings = pelsaZo.Application.Resources.ApplicationResources;
using pelsaZo.Framework.Dynamic;
using pelsaZo.Framework.Dynamic.Models;
using System.Windows.Controls;
using System.Windows;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        private void CreateAdvancedVitalProperties()
        {
            // The `as` cast yields null when the entry is another type, and the null check below
            // then skips all registration.
            var advancedVitalViewModel = ViewModels[ViewModelsResource.AdvancedVitals] as AdvancedVitalsViewModel;
            // The parameter is ignored; the result depends only on CurrentRun.EtCo2LEVFLAG. Each
            // call also overwrites the three EtCO2 unit columns, so evaluating this getter changes
            // table data.
            Func<object, bool> isEtco2Visible = parameter =>
            {
                var isVisible = false;
                // In C#, concatenating null with an empty string gives an empty string, so a null
                // or empty flag is defaulted to PRIMARY_DATALOAD and then takes the primary branch
                // below.
                if (String.IsNullOrEmpty(PresentationHelper.CurrentRun.EtCo2LEVFLAG + "".Trim()))
                    PresentationHelper.CurrentRun.EtCo2LEVFLAG = ColumnStringDeclarations.PRIMARY_DATALOAD;
                // The flag is trimmed and upper-cased before comparing, so case and surrounding
                // spaces in the stored value do not matter here.
                if (PresentationHelper.CurrentRun.EtCo2LEVFLAG.Trim().ToUpper() == ColumnStringDeclarations.PRIMARY_DATALOAD)
                {
                    isVisible = true;
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ETCO2_UOM1] = ColumnStringDeclarations.EtCO_2_UOM_MmHg_KEY;
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ETCO2_UOM2] = ColumnStringDeclarations.EtCO_2_UOM_kPA_KEY;
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ETCO2_UOM3] = ColumnStringDeclarations.EtCO_2_UOM_percent_KEY;
                }
                else if (PresentationHelper.CurrentRun.EtCo2LEVFLAG.Trim().ToUpper() == ColumnStringDeclarations.SECONDARY_DATALOAD)
                {
                    // For secondary data the control is hidden, and the unit columns hold display
                    // strings from GlobalResources instead of the key constants used in the
                    // primary branch.
                    isVisible = false;
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ETCO2_UOM1] = GlobalResources.Mmhg;
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ETCO2_UOM2] = GlobalResources.Kpa;
                    Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_ETCO2_UOM3] = GlobalResources.PercentCaption;
                }

                // Any flag other than primary or secondary returns false and leaves the unit
                // columns unchanged.
                return isVisible;
            };

            // The unit defaults to "C" only when the column is null; an existing value, even an
            // empty one, is kept.
            if (Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_TEMP_DEGREES] == null)
                Tables[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_TEMP_DEGREES] = "C";
            if (advancedVitalViewModel != null)
            {
                advancedVitalViewModel.Properties.Property("IsApgarVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_APGAR]);
                advancedVitalViewModel.Properties.Property("IsPertinentApgarVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_PERTINENT_APGAR]);
                // The temperature controls show if the body-temperature field is visible, the
                // display-only field is hidden, or the degrees field is visible; any one of these
                // is enough.
                advancedVitalViewModel.Properties.Property("IsTempControlsVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BODY_TEMP] ||
                 !(visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_BODY_TEMP_DISPLAY_ONLY]) ||
                 visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_TEMP_DEGREES]);
                advancedVitalViewModel.Properties.Property("IsStrokeScaleVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VI_STROKE_SCALE]);
                advancedVitalViewModel.Properties.Property("IsSpcoVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_SPCO]);
                advancedVitalViewModel.Properties.Property("IsSpMetVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_SP_MET]);
                advancedVitalViewModel.Properties.Property("IsLocVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_LEVEL_OF_CONSCIOUSNESS]);
                advancedVitalViewModel.Properties.Property("IsThrombolyticVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VI_THROMBOLYTIC_ADMIN]);
                advancedVitalViewModel.Properties.Property("IsCustomVitalVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_CUSTOM_VITAL1]);
                // The comparison inverts the flag, so the label shows only when its own visibility
                // entry is false.
                advancedVitalViewModel.Properties.Property("IsCustomVitalLabelVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_CUSTOM_VITAL_1_LABEL] == false);
                advancedVitalViewModel.Properties.Property("IsCustomVitalTextBoxVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_CUSTOM_VITAL1]);
                // The PR_VITALS row is passed as the argument, but the lambda does not read it.
                advancedVitalViewModel.Properties.Property("IsEtco2Visible", () => isEtco2Visible(Tables[TableStringDeclarations.PR_VITALS]));
                // Each caption getter returns a constant resource string, and its setter does
                // nothing, so assigned values are discarded.
                advancedVitalViewModel.Properties.Property("CustomVital1LableCaption", () => ResourcesStrings.EtCO2Label, sc => { });
                advancedVitalViewModel.Properties.Property("CustomVital2LableCaption", () => ResourcesStrings.SPO2Label, sc => { });
                advancedVitalViewModel.Properties.Property("CustomVital1TextCaption", () => ResourcesStrings.EtCO2MmHG, sc => { });
                advancedVitalViewModel.Properties.Property("CustomVital2TextCaption", () => ResourcesStrings.SPO2Percent, sc => { });
                // Convert.ToDecimal parses the resource string using the current culture and
                // throws if the text is not numeric.
                advancedVitalViewModel.Properties.Property("TEMPMAXVALUE", () => Convert.ToDecimal(GlobalResources.TEMPMAXVALUE), sc => { });
                advancedVitalViewModel.Properties.Property("TEMPMINVALUE", () => Convert.ToDecimal(GlobalResources.TEMPMINVALUE), sc => { });
                advancedVitalViewModel.Properties.Property("IsSedationVisible", () => visibles[TableStringDeclarations.PR_VITALS][ColumnStringDeclarations.VS_USE_OF_SEDATION], sc => { });
            }
        }
    }
}
