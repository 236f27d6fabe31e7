/*
 * Fills an authorized-representative signature view model. Its options come from a lookup list,
 * and the reason text and chosen option come from a form row. The printed name, address, phone and
 * ink signature come from the matching row of the patient signature table. The signature tab is
 * added to the model last, after any saved ink has been loaded into it.
 */
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using System;
using System.Data;
using System.Windows.Ink;
using System.IO;
using System.Linq;

using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Controllers
{
    public class AuthorizedRepresentativeSignatureController : Controller
    {
        public AuthorizedRepresentativeSignatureViewModel model;
        private ChartDetails chartDetails;
        private ILookupService lookupService;

        public AuthorizedRepresentativeSignatureController(ChartDetails chartDetails, ILookupService lookupService)
        {
            this.chartDetails = chartDetails;
            this.lookupService = lookupService;
        }

        public void AttachModel(AuthorizedRepresentativeSignatureViewModel model, System.Data.DataTable dtPatientSig, pelsaZo.Data.Repositories.TableRow formStandard)
        {
            // The same value is the tab's SignatureId and the TYPE used to pick rows below.
            int id = 3;
            this.model = model;
            lookupService.GetLookupFor(LookupStringDeclarations.AUTHORIZEDREPRESENTATIVE).ForEach(l => {
                this.model.AuthorizedOptions.Add(new AuthorizedOption() { Display = l.Display, Value = l.Value });
            });
            this.model.ReasonText = formStandard["UNABLE_TO_SIGN"].ToSafeString();
            // Null when no option's Value equals the AUTHORIZED_REP cell.
            this.model.SelectedAuthorizeOption = (this.model.AuthorizedOptions.FirstOrDefault(t => t.Value.Equals(formStandard["AUTHORIZED_REP"])));
            this.model.RepresentativeSignature = new SignatureTabItem()
            {
                SignatureId = id,
                Header = "Authorized Representative",
                IsTabItemEnabled = true,
                IsTabItemSelected = true,
                Signature = new StrokeCollection()
            };


            if (dtPatientSig != null)
            {
                // Rows are matched on this chart's PRID and TYPE 3; if several match, each
                // overwrites the fields, so the last one wins.
                dtPatientSig.Select("PRID = " + chartDetails.PRID.ToString() + " AND TYPE = 3").ForEach((DataRow dr) =>
                {
                    this.model.PrintedName = Convert.ToString(dr["Name"]);
                    this.model.Address = Convert.ToString(dr["Address"]);
                    this.model.Phone = Convert.ToString(dr["Phone"]);

                    // A null or empty Signature cell keeps the empty StrokeCollection created
                    // above; otherwise the bytes are loaded as ink strokes.
                    if (!(String.IsNullOrEmpty(dr["Signature"].ToSafeString())))
                    {
                        using (var stream = new MemoryStream((Byte[])dr["Signature"]))
                        {
                            this.model.RepresentativeSignature.Signature = new StrokeCollection(stream);
                            stream.Close();
                        }
                    }
                });
            }

            this.model.SignatureTab.Add(this.model.RepresentativeSignature);
        }


    }
}
