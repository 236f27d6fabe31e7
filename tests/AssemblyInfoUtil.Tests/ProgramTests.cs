/*
 * Runs the AssemblyInfoUtil tool by calling its non-public static Main through reflection with the
 * argument array a command line would give. One test writes a setup project file and an
 * AssemblyInfo file to temporary paths and checks that the product version replaces both version
 * attributes while other lines stay as they were. The other captures standard output and checks
 * that a single argument prints only the usage line.
 */
using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace AssemblyInfoUtil.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Runs the tool's Main as its command line does.
        /// </summary>
        static void Run(params string[] args)
        {
            // Passing true to Type.GetType makes the test fail at once if the tool's assembly
            // cannot be loaded. The args array is wrapped in an object array because Invoke
            // spreads that array over Main's parameters.
            Type.GetType("AssemblyInfoUtil.Program, AssemblyInfoUtil", true)
                .GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { args });
        }

        [Fact]
        public void CopiesTheProductVersionIntoAssemblyInfo()
        {
            var setup = Path.GetTempFileName();
            var assemblyInfo = Path.GetTempFileName();
            // The version value in this file carries an "8:" prefix, but the expected result holds
            // only "18.2.3", so the tool drops that prefix.
            File.WriteAllText(setup, string.Join(Environment.NewLine, "\"Product\"", "{", "\"ProductName\" = \"8:pelsaZo\"", "\"ProductVersion\" = \"8:18.2.3\"", "}"));
            File.WriteAllText(assemblyInfo, "[assembly: AssemblyTitle(\"pelsaZo\")]\n[assembly: AssemblyVersion(\"1.0.0.0\")]\n[assembly: AssemblyFileVersion(\"1.0.*\")]\n");

            Run(setup, assemblyInfo);

            Assert.Equal("[assembly: AssemblyTitle(\"pelsaZo\")]\n[assembly: AssemblyVersion(\"18.2.3\")]\n[assembly: AssemblyFileVersion(\"18.2.3\")]\n", File.ReadAllText(assemblyInfo));
            File.Delete(setup);
            File.Delete(assemblyInfo);
        }

        [Fact]
        public void WithOneArgument_PrintsTheUsage()
        {
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            try
            {
                Run("setup.vdproj");
            }
            finally
            {
                // Console.Out is restored in finally, so a run that throws does not leave later
                // output going into this StringWriter.
                Console.SetOut(console);
            }
            Assert.Equal("Param: vdproj-path, assemblyinfo-path" + Environment.NewLine, output.ToString());
        }
    }
}
