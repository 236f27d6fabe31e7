namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Handles interaction with Custom Actions.
    /// </summary>
    public interface ICustomInstallerRepository
    {
        /// <summary>
        /// Initializes the Custom Installer Repository.
        /// </summary>
        void Initialize();

        /// <summary>
        /// Performs the configuration transformation.
        /// </summary>
        void Transform();

        /// <summary>
        /// Closes the Custom Installer Repository.
        /// </summary>
        void Close();
    }
}
