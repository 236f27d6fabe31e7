/*
 * Exposes a CustomActionInstaller through IConfigurationTransformer as a MarshalByRefObject, so
 * callers hold it by reference. The constructor gives the installer a context, Transform runs
 * InstallAfter, and Close disposes the installer.
 */
using System;
using System.Configuration.Install;
using System.Runtime.Remoting.Lifetime;
using pelsaZo.Common.Installer.Interfaces;

namespace WindowsInstaller.CustomActions
{
    [Serializable]
    public class CustomInstallerWrapper : MarshalByRefObject, IConfigurationTransformer
    {
        CustomActionInstaller _installer;

        public CustomInstallerWrapper()
        {
            _installer = new CustomActionInstaller();   
            // A context is set before InstallAfter runs, with an empty command line (Mono refuses null).
            _installer.Context = new InstallContext("CustomInstall.log", new string[0]);   
        }

        public void Transform()
        {
            _installer.InstallAfter();
        }

        public void Close()
        {
            // Clearing the field makes later Close calls do nothing, so Transform must run before
            // Close.
            if (_installer != null)
            {
                _installer.Dispose();
                _installer = null;
            }
        }
    }
}
