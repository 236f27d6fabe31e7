using pelsaZo.Domain;

namespace pelsaZo.Data.Gateways.Interfaces
{
    /// <summary>
    /// Data access for clinical defaults by page.
    /// </summary>
    public interface ICBDefaultGateway
    {
        /// <summary>
        /// Get Selected PageId
        /// </summary>
        /// <param name="pageDisplayName">pageDisplayName</param>
        /// <returns>returns selected page id corresponding to  pageDisplayName</returns>
        decimal GetSelectedPageId(string pageDisplayName);

        /// <summary>
        /// Get values for selected page id
        /// </summary>
        /// <param name="selectedPageId">selected pageid</param>
        /// <returns>collection of defaults for respective page id</returns>
        CBDefault[] GetValuesForSelectedId(int selectedPageId);
        /// <summary>
        /// Returns the clinical defaults kept per role.
        /// </summary>
        CBDefault[] GetCBDefaultRole();
        /// <summary>
        /// Returns the name of the page for the given page id.
        /// </summary>
        string GetPreviousSelectedPageName(int selectedPageId);
    }
}
