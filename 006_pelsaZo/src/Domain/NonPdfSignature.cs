using pelsaZo.Data.Repositories;
using pelsaZo.Framework;
using System;
using System.IO;
using System.Windows.Ink;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for non pdf form signature model
    /// </summary>
    public class NonPdfSignature : Model
    {
        /// <summary>
        /// Gets or sets a SignatureDate as DateTime.
        /// </summary>
        public DateTime SignatureDate { get; set; }
        /// <summary>
        /// Gets or sets a PRID.
        /// </summary>
        public decimal? PRID { get; set; }
        /// <summary>
        /// Gets or sets a FormId.
        /// </summary>
        public decimal? FormId { get; set; }
        /// <summary>
        /// Gets or sets an Signature Id.
        /// </summary>
        public decimal? SignatureId { get; set; }
        /// <summary>
        /// Gets or sets a Sequence as Integer.
        /// </summary>
        public int? Sequence { get; set; }

        /// <summary>
        /// Starts as true. IsEnabled raises no change notice, and neither do the auto-properties.
        /// </summary>
        private bool isEnabled = true;
        /// <summary>
        /// Gets or sets a value indicating whether Signature is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.isEnabled;
            }

            set
            {
                this.isEnabled = value;
            }
        }

        private byte[] signature;
        /// <summary>
        /// Gets or sets a signature.
        /// </summary>
        public byte[] Signature
        {
            get { return this.signature; }
            set
            {
                // The bytes are stored before parsing. If StrokeCollection cannot read them, the
                // exception leaves Signature set and SignatureStrokes unchanged.
                this.signature = value;
                // Setting null clears only the bytes, and SignatureStrokes keeps whatever it held
                // before.
                if (value != null)
                {
                    using (MemoryStream ms = new MemoryStream(this.signature))
                    {
                        // Strokes are rebuilt from the bytes on each assignment. Assigning
                        // SignatureStrokes directly does not write back into Signature.
                        this.SignatureStrokes = new StrokeCollection(ms);
                        ms.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets a signature strokes.
        /// </summary>
        public StrokeCollection SignatureStrokes { get; set; }

        /// <summary>
        /// Gets or sets a signature row id.
        /// </summary>
        public decimal? SignatureRowId { get; set; }

        /// <summary>
        /// Gets or sets a NameOfSignatory.
        /// </summary>
        public string NameOfSignatory { get; set; }
        /// <summary>
        /// Gets or sets a ReasonForSigning.
        /// </summary>
        public string ReasonForSigning { get; set; }
        /// <summary>
        /// Gets or sets a RelationshipToPatientOfSignatory.
        /// </summary>
        public string RelationshipToPatientOfSignatory { get; set; }
        /// <summary>
        /// Gets or sets a PhoneNumberOfSignatory.
        /// </summary>
        public string PhoneNumberOfSignatory { get; set; }
    }
}
