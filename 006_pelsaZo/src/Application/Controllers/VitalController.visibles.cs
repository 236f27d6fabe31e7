/*
 * Answers, for the advanced vitals page of this partial controller, whether each listed PR_VITALS
 * column exists in the metadata loaded into OptiMobileContext.Current, as a map from table name to
 * a column-to-flag map.
 */
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public partial class VitalController : BaseController<VitalsViewModel, IVitalsView>
    {
        /// <summary>
        /// Which vitals fields the advanced page shows: a field is shown when the local database
        /// (set up for the service) has its column.
        /// </summary>
        private Dictionary<string, Dictionary<string, bool>> visibles
        {
            // Each read rebuilds both dictionaries from the current metadata, so a caller that
            // keeps the result holds a snapshot that later metadata changes do not update.
            get
            {
                // MetadataTables may be null; vitals is then null and every column maps to false.
                var vitals = OptiMobileContext.Current.MetadataTables?.FirstOrDefault(t => t.TableName == TableStringDeclarations.PR_VITALS);
                // Distinct keeps ToDictionary from throwing on a repeated key. For example, if the
                // metadata has VS_SPCO but not VS_SP_MET, they map to true and false.
                return new Dictionary<string, Dictionary<string, bool>>
                {
                    {
                        TableStringDeclarations.PR_VITALS,
                        new[]
                        {
                            ColumnStringDeclarations.VS_APGAR, ColumnStringDeclarations.VS_PERTINENT_APGAR, ColumnStringDeclarations.VS_BODY_TEMP,
                            ColumnStringDeclarations.VS_BODY_TEMP_DISPLAY_ONLY, ColumnStringDeclarations.VS_TEMP_DEGREES, ColumnStringDeclarations.VI_STROKE_SCALE,
                            ColumnStringDeclarations.VS_SPCO, ColumnStringDeclarations.VS_SP_MET, ColumnStringDeclarations.VS_LEVEL_OF_CONSCIOUSNESS,
                            ColumnStringDeclarations.VI_THROMBOLYTIC_ADMIN, ColumnStringDeclarations.VS_CUSTOM_VITAL1, ColumnStringDeclarations.VS_CUSTOM_VITAL_1_LABEL,
                            ColumnStringDeclarations.VS_USE_OF_SEDATION
                        }.Distinct().ToDictionary(c => c, c => vitals != null && vitals.Columns.Any(m => m.ColumnName == c))
                    }
                };
            }
        }
    }
}
