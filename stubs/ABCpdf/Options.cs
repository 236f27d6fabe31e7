// Stand-in for the option classes of WebSupergoo.ABCpdf10.Doc (ABCpdf 10): the HTML and save options the callers set.
namespace WebSupergoo.ABCpdf10
{
    /// <summary>How an HTML page is loaded before it is rendered.</summary>
    public enum PageLoadMethodType
    {
        VirtualWindow
    }

    /// <summary>
    /// HTML rendering options. They are kept as set; the stand-in runs no script and always lays HTML out as its
    /// plain text (script and style blocks dropped), whatever they say.
    /// </summary>
    public class XHtmlOptions
    {
        public bool UseScript { get; set; }

        public PageLoadMethodType PageLoadMethod { get; set; }

        public bool DoMarkup { get; set; }
    }

    /// <summary>Save options: FileExtension, when set, picks the format Save writes (".xps" or else PDF).</summary>
    public class XSaveOptions
    {
        public string FileExtension { get; set; }
    }
}
