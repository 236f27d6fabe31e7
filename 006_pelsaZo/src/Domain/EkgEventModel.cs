/*
 * Holds one EKG event row offered for import: a selection flag, time, comments and vital signs
 * kept as plain strings, along with procedure and extra fields. Only the properties with backing
 * fields raise PropertyChanged. Setting DT fills ImportTime with a formatted copy of the same
 * time, which is the path by which a bound view sees the event's time.
 */
using pelsaZo.Framework;
using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for EKG event data mapping
    /// </summary>
    public class EkgEventModel : Model
    {
        private bool isImportSelected;
        public bool IsImportSelected
        {
            get { return isImportSelected; }
            set { isImportSelected = value; RaisePropertyChanged("IsImportSelected"); }
        }

        private string importTime;
        public string ImportTime
        {
            get { return importTime; }
            set { importTime = value; RaisePropertyChanged("ImportTime"); }
        }

        private string comments;
        public string Comments
        {
            get { return comments; }
            set { comments = value; RaisePropertyChanged("Comments"); }
        }

        /// <summary>
        /// Vital signs are kept as strings exactly as assigned; no parsing or range check happens
        /// here.
        /// </summary>
        private string hr;
        public string HR 
        {
            get { return hr; }
            set { hr = value; RaisePropertyChanged("HR"); }
        }

        private string bp;
        public string BP 
        {
            get { return bp; }
            set { bp = value; RaisePropertyChanged("BP"); }
        }

        private string resp;
        public string Resp
        {
            get { return resp; }
            set { resp = value; RaisePropertyChanged("Resp"); }
        }

        private string sao2;
        public string Sao2 
        {
            get { return sao2; }
            set { sao2 = value; RaisePropertyChanged("Sao2"); }
        }

        /// <summary>
        /// From here the auto-properties raise no change notification.
        /// </summary>
        public int ISEKGIMPORT { get; set; }
        public string BPD { get; set; }
        public string BPS { get; set; }
        public string ETCO2 { get; set; }
        public string SPCO { get; set; }
        public string SPMET { get; set; }
        public string Temp { get; set; }
        public string TempDegree { get; set; }
        public string TempMethod { get; set; }

        private DateTime dt;
        public DateTime DT
        {
            get { return dt; }
            // DT itself raises no notification; the ImportTime assignment below is what announces
            // the change.
            set { dt = value; 
                DateTime result;
                // The new DT value is turned into text and parsed back with the current culture.
                // On success ImportTime gets result.ToString() and raises its own notification; if
                // parsing fails ImportTime keeps its previous text.
                if (DateTime.TryParse(DT.ToString(), out result))
                    ImportTime = result.ToString();
            }
        }
        /// <summary>
        /// Field1 to Field8 are untyped extra strings with no notification.
        /// </summary>
        public string Field1 { get; set; }
        public string Field2 { get; set; }
        public string Field3 { get; set; }
        public string Field4 { get; set; }
        public string Field5 { get; set; }
        public string Field6 { get; set; }
        public string Field7 { get; set; }
        public string Field8 { get; set; }
        public string Procedure { get; set; }
        public string Success { get; set; }
        public string Attempts { get; set; }
        public string VsBpSource { get; set; }
        public string BPM { get; set; }
    }
}
