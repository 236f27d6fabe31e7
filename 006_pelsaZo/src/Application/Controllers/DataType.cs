namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// The kinds of data a field can hold.
    /// </summary>
    public enum DataType
    {
        /// <summary>
        /// Image is the zero value, so a field whose type was never assigned reads as Image.
        /// </summary>
        Image = 0,
        Codetable = 1,
        Boolean = 2,
        SearchField = 3,
        Date = 4,
        Numeric = 5,
        StringText = 6,
        Special = 7
    }
}
