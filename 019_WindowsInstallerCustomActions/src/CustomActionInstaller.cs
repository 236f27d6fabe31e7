using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace WindowsInstaller.CustomActions
{
    /// <summary>
    /// Custom action that runs once the files of a new version are in place, after an install by the
    /// Windows Installer or through <see cref="CustomInstallerWrapper"/> after the automatic update:
    /// it brings pelsaZo.exe.config in the install folder up to the installed assemblies.
    /// </summary>
    [RunInstaller(true)]
    public class CustomActionInstaller : Installer
    {
        const string ConfigFileName = "pelsaZo.exe.config";

        public CustomActionInstaller()
        {
            AfterInstall += (sender, e) => InstallAfter();
        }

        /// <summary>
        /// Sets the InstallEnvironment given as /InstallEnvironment=..., and points each binding redirect
        /// of the configuration at the version of the assembly now in the install folder.
        /// The install folder is /targetdir=..., else the current directory.
        /// </summary>
        public void InstallAfter()
        {
            var folder = Context.Parameters["targetdir"];
            if (string.IsNullOrEmpty(folder))
                folder = Directory.GetCurrentDirectory();
            var config = new ModifyConfiguration(Path.Combine(folder, ConfigFileName));

            var environment = Context.Parameters["InstallEnvironment"];
            if (!string.IsNullOrEmpty(environment))
                config.TryAddAppSetting("InstallEnvironment", environment);
            Context.LogMessage("InstallEnvironment: " + config.GetInstallEnvironment());

            var nsmgr = new XmlNamespaceManager(config._appConfig.NameTable);
            nsmgr.AddNamespace("asm", "urn:schemas-microsoft-com:asm.v1");
            List<XmlElement> identities = config._appConfig
                .SelectNodes("/configuration/runtime/asm:assemblyBinding/asm:dependentAssembly/asm:assemblyIdentity", nsmgr)
                .Cast<XmlElement>().ToList();
            foreach (var identity in identities)
            {
                var name = identity.GetAttribute("name");
                var assemblyPath = Path.Combine(folder, name + ".dll");
                if (!File.Exists(assemblyPath))
                    continue;

                var version = AssemblyName.GetAssemblyName(assemblyPath).Version.ToString();
                var binding = string.Format(
                    "<dependentAssembly><assemblyIdentity name=\"{0}\" publicKeyToken=\"{1}\" culture=\"{2}\" />" +
                    "<bindingRedirect oldVersion=\"0.0.0.0-{3}\" newVersion=\"{3}\" /></dependentAssembly>",
                    name, identity.GetAttribute("publicKeyToken"), identity.GetAttribute("culture"), version);
                Context.LogMessage("Binding " + name + " to " + version + ": " + config.TryAddBinding(name, binding));
            }

            Context.LogMessage("Saving " + config._fileName + ": " + config.Save());
        }
    }
}
