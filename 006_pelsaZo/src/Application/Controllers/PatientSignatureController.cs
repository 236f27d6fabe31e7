/*
 * Loads saved signatures for the current chart into a patient signature view model. AttachModel
 * first adds one enabled, selected tab with SignatureId 1 and empty ink. It then goes through the
 * rows whose PRID matches the chart. A TYPE "1" row replaces that tab's strokes and sets its lock
 * state. Any other TYPE fills the model's signature bytes, mark flag, name, address and phone, and
 * sets the lock state of an existing SignatureId 2 tab.
 */
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Ink;

namespace pelsaZo.Application.Controllers
{
    public class PatientSignatureController : pelsaZo.Framework.Controller
    {
        private PatientSignatureViewModel model;
        private IChartService ChartService;
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();

        private ChartDetails chartDetails;

        public PatientSignatureController(IChartService chartService, ChartDetails chartDetails)
        {
            this.chartDetails = chartDetails;
            ChartService = chartService;
        }

        

        /// <summary>
        /// A tab stays enabled only when the row's LOCKFORM is 0. Any other value, or a table
        /// without a LOCKFORM column, disables it.
        /// </summary>
        public void AttachModel(PatientSignatureViewModel model, DataTable dtPatientSig)
        {   
            int signType = 1;
            this.model = model;
            SignatureTabItem signatureTabItem = new SignatureTabItem();
            signatureTabItem.Header = "Patient Signature or Mark";
            signatureTabItem.SignatureId = signType;
            signatureTabItem.IsTabItemEnabled = true;
            signatureTabItem.IsTabItemSelected = true;
            signatureTabItem.Signature = new StrokeCollection();
            this.model.AddSignatureTab(signatureTabItem);
            if (dtPatientSig != null)
            {
                foreach (DataRow dr in dtPatientSig.Rows)
                {
                    // PRID values are compared as strings, so a numeric 12 in the row matches a
                    // chart PRID of "12".
                    if (dr["PRID"].ToSafeString() == chartDetails.PRID.ToSafeString())
                    {
                        if (dr["TYPE"].ToSafeString() == "1")
                        {
                            if (!string.IsNullOrEmpty(dr["Signature"].ToSafeString()))
                            {
                                using (System.IO.MemoryStream ms = new System.IO.MemoryStream((byte[])dr["Signature"]))
                                {
                                    // The stored bytes are read back as ink strokes through the
                                    // StrokeCollection stream constructor.
                                    signatureTabItem.Signature = new StrokeCollection(ms);
                                    ms.Close();
                                    signatureTabItem.IsTabItemEnabled = dr.Table.Columns.Contains("LOCKFORM") ? dr["LOCKFORM"].GetDecimal() == 0 : false;
                                }
                            }
                        }
                        else
                        {
                            // An empty Signature leaves the model's bytes as null. IsSignatureMark
                            // is true only for TYPE "2".
                            this.model.Signature = !string.IsNullOrEmpty(dr["Signature"].ToSafeString()) ? (byte[])dr["Signature"] : default;
                            this.model.IsSignatureMark = dr["TYPE"].ToSafeString() == "2";

                            this.model.Name = Convert.ToString(dr["Name"]);
                            this.model.Address = Convert.ToString(dr["Address"]);
                            this.model.Phone = Convert.ToString(dr["Phone"]);

                            int guardian = 2;


                            // This method only adds the tab with id 1, so the tab with id 2 is
                            // updated only if the model already holds one.
                            var guardianSignatureTab = this.model.SignatureTab.FirstOrDefault(s => s.SignatureId == guardian);
                            if (guardianSignatureTab != null)
                            {
                                guardianSignatureTab.IsTabItemEnabled = dr.Table.Columns.Contains("LOCKFORM") ? dr["LOCKFORM"].GetDecimal() == 0 : false;
                            }
                        }
                    }
                }
            }
        }
    }
}
