namespace pelsaZo.Common.Installer.Interfaces
{
    /// <summary>
    /// Transforms the installed configuration to the next version. The updater (pelsaZo.AutomaticUpdate)
    /// casts the CustomInstallerWrapper it creates in a separate AppDomain to this interface, so both
    /// sides use this one definition.
    /// </summary>
    public interface IConfigurationTransformer
    {
        /// <summary>
        /// Performs the configuration transformation.
        /// </summary>
        void Transform();

        /// <summary>
        /// Releases the resources used by the transformation.
        /// </summary>
        void Close();
    }
}
