using pelsaZo.Common.Installer.Interfaces;
using System;
using System.IO;
using System.Security.Policy;

namespace pelsaZo.AutomaticUpdate
{
    /// <summary>
    /// Provides the ability to dynamically interact with custom actions 
    /// found in the CustomInstaller dll that are provided by the Upscale Installer package.
    /// 
    /// 
    /// In order to use the programming interfaces exposed by using the custom action dll, 
    /// we need to initialize an appdomain and use the compiled dll which contains 
    /// the custom action interfaces.
    /// 
    /// When the process has completed, the interfaces are cleaned up, and the appdomain is unloaded.
    /// </summary>
    public class CustomInstallerRespository : ICustomInstallerRepository
    {
        /// <summary>
        /// Path to the dynamically found installer library dll. 
        /// </summary>
        private string DllPath { get; set; }

        /// <summary>
        /// The dynamically created appdomain that is used to interact with the custom installer library.
        /// </summary>
        private AppDomain _appDomain;

        /// <summary>
        /// The dynamically found configuration transformer.
        /// </summary>
        private IConfigurationTransformer _configurationTransformer;

        /// <summary>
        /// The Updated Configuration Dll File Name
        /// </summary>
        private const string _assemblyFileName = "WindowsInstaller.CustomActions.dll";

        /// <summary>
        /// The full name of the type that transforms the configuration
        /// </summary>
        private const string _transformerTypeName = "WindowsInstaller.CustomActions.CustomInstallerWrapper";


        /// <summary>
        /// Defines the working folder path, which is used to identify the dll path.
        /// </summary>
        /// <param name="workingFolder"></param>
        public CustomInstallerRespository(string workingFolder)
        {
            if (string.IsNullOrWhiteSpace(workingFolder))
            {
                throw new ArgumentNullException("workingFolder");
            }
            DllPath = Path.Combine(workingFolder, _assemblyFileName);
        }

        /// <summary>
        /// Defines and initializes a new AppDomain, and defined the location and dynamically locates the interface assembly, 
        /// and initializes an instance of the configuration transformer.
        /// </summary>
        public void Initialize()
        {
            // The domain is created before the dll check, so it already exists when a missing dll
            // makes Initialize throw, and Close still has a domain to unload.
            _appDomain = AppDomain.CreateDomain("AutomaticUpdateDomain", null, new AppDomainSetup
            {
                ApplicationName = "AutomaticUpdateDomain",
                ShadowCopyFiles = "true",
                PrivateBinPath = "AutomaticUpdateDomainBin"
            });
            if (!File.Exists(DllPath))
            {
                throw new Exception($"{DllPath}");
            }
            // The transformer instance lives in the separate domain and calls reach it across the
            // domain boundary, which is what lets the dll be released when the domain is unloaded.
            _configurationTransformer = (IConfigurationTransformer)_appDomain.CreateInstanceFromAndUnwrap(DllPath, _transformerTypeName);
        }

        /// <summary>
        /// Transform the mobilesystempackage.xml to the next version..
        /// </summary>
        public void Transform()
        {
            // Requires a successful Initialize; before that the transformer field is still null.
            _configurationTransformer.Transform();
        }

        /// <summary>
        /// Unloads the custom installer appdomain, and cleans up any dynamically initialized resources.
        /// </summary>
        public void Close()
        {
            if (_configurationTransformer != null)
            {
                // The transformer is closed while its domain is still loaded, because calls into
                // an unloaded domain fail.
                _configurationTransformer.Close();
                _configurationTransformer = null;
            }
            // Runs even when no transformer was created, so a domain left by a failed Initialize
            // is still unloaded.
            AppDomain.Unload(_appDomain);
            _appDomain = null;
        }
    }
}
