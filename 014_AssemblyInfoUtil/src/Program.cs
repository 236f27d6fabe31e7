/*
 * Copies a product version from a setup project file into an assembly info file. Main reads both
 * paths, GetVersionNumber extracts the version, and UpdateAssemblyInfo writes it into both version
 * attributes, overwriting the file.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;

namespace AssemblyInfoUtil
{
    internal class Program
    {
        private static void Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.WriteLine("Param: vdproj-path, assemblyinfo-path");

                return;
            }

            UpdateAssemblyInfo(GetVersionNumber(args[0]), args[1]);
        }

        private static string GetVersionNumber(string setupFileName)
        {
            var setupFileContent = File.ReadAllText(setupFileName);

            // Adding 20, the marker's length, starts after its opening quote; the rest of the line
            // then loses its quotes and "8:", so 8:1.2.3" becomes 1.2.3.
            var startIndex = setupFileContent.IndexOf("\"ProductVersion\" = \"") + 20;
            var length = setupFileContent.IndexOf(Environment.NewLine, startIndex) - startIndex;
            return setupFileContent.Substring(startIndex, length).Replace("\"", string.Empty).Replace("8:", string.Empty);
        }

        private static void UpdateAssemblyInfo(string version, string assemblyInfoPath)
        {
            var content = File.ReadAllText(assemblyInfoPath);

            // The lazy group stops at the first closing parenthesis, and every match is replaced.
            var pattern = "AssemblyVersion\\((.*?)\\)";
            var replacement = $"AssemblyVersion(\"{version}\")";
            var newContent = Regex.Replace(content, pattern, replacement);

            pattern = "AssemblyFileVersion\\((.*?)\\)";
            replacement = $"AssemblyFileVersion(\"{version}\")";
            newContent = Regex.Replace(newContent, pattern, replacement);

            File.WriteAllText(assemblyInfoPath, newContent);
        }
    }
}
