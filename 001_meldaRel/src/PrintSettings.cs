/*
 * Holds six public boolean print options, each false until set. EnableAll sets all six to true in
 * one call, and they can still be changed one by one afterwards.
 */
namespace meldaRel
{
    public class PrintSettings
    {
        public bool printParent;
        public bool printFormsSignatures;
        public bool printPDFSignatures;
        public bool printExamDrawings;
        public bool printBurnAnnotations;
        public bool printStandardSignatures;

        public void EnableAll()
        {
            printParent = true;
            printFormsSignatures = true;
            printPDFSignatures = true;
            printExamDrawings = true;
            printBurnAnnotations = true;
            printStandardSignatures = true;
        }
    }
}
