using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Funq;
using pelsaZo.Application.Services;
using pelsaZo.Framework;
using Xunit;

namespace pelsaZo.Presentation.Tests
{
    /// <summary>
    /// The registrars App.OnStartup adds register every view and controller that 006 resolves
    /// (each Resolve/LazyResolve of a view or controller in 006's source, with its run-time
    /// argument types). Registering builds nothing, so no window is touched. SettingsRegistrar is
    /// left out: it reads the database password (empty here) and registers no view or controller.
    /// </summary>
    public class RegistrarTests
    {
        [Fact]
        public void EveryViewAndControllerThat006ResolvesIsRegistered()
        {
            var container = new Container();
            var registrars = new IRegistrar[]
            {
                new ServiceRegistrar(), new ControllerRegistrar(), new ViewModelRegistrar(),
                new Presentation.Services.ServiceRegistrar(), new Presentation.Services.ViewRegistrar()
            };
            foreach (var registrar in registrars)
            {
                registrar.RegisterDependencies(container);
            }

            var entries = (IDictionary)typeof(Container).GetField("entries", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(container);
            var registered = new HashSet<string>(entries.Keys.Cast<Tuple<Type, string>>().Select(k => Describe(k.Item1.GetGenericArguments())));

            var missing = ResolvedBy006().Where(r => !registered.Contains(r)).ToList();

            Assert.True(missing.Count == 0, "Not registered: " + string.Join(", ", missing));
            Assert.Contains("ILoginView()", registered);
        }

        /// <summary>
        /// "Service(A1,A2)" of a factory type Func&lt;Container, A1, A2, Service&gt;.
        /// </summary>
        private static string Describe(Type[] arguments)
        {
            return arguments.Last().Name + "(" + string.Join(",", arguments.Skip(1).Take(arguments.Length - 2).Select(a => a.Name)) + ")";
        }

        private static IEnumerable<string> ResolvedBy006([CallerFilePath] string testFile = null)
        {
            var source = Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "006_pelsaZo", "src");
            var resolve = new Regex(@"\bResolve\s*<\s*([\w.\[\]]+(?:\s*,\s*[\w.\[\]]+)*)\s*>");
            return Directory.GetFiles(source, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => resolve.Matches(File.ReadAllText(file)).Cast<Match>())
                .Select(m => m.Groups[1].Value.Split(',').Select(t => t.Trim().Split('.').Last()).ToArray())
                .Where(t => t[0].EndsWith("View") || t[0].EndsWith("Controller") || t[0] == "IQuickActionHistory")
                .Select(t => t[0] + "(" + string.Join(",", t.Skip(1)) + ")")
                .Distinct()
                .ToList();
        }
    }
}
