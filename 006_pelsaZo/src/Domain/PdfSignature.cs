using System;

namespace pelsaZo.Domain
{
    /// <summary>
    /// A signature captured on a PDF form of the chart.
    /// </summary>
    public class PdfSignature
    {
        public int SignatureRowId { get; set; }
        public int PRID { get; set; }
        public int FormId { get; set; }
        public byte[] Signature { get; set; }
        public DateTime SignatureDate { get; set; }
        public bool IsEnabled { get; set; }
        public int Sequence { get; set; }
        public byte[] SavedSignature { get; set; }
    }
}
