using System;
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
    /// (each Resolve of a view or controller in 006's source, with its run-time
    /// argument types), checked through the container's Resolve: only a ResolutionException for
    /// the service itself means it has no registration. Services and screens are registered in
    /// two containers, so building a screen stops at the first service it asks for (or at its WPF
    /// view, which does not load here) and nothing is started.
    /// SettingsRegistrar is left out: it reads the database password (empty here) and registers no
    /// view or controller.
    /// </summary>
    public class RegistrarTests
    {
        [Fact]
        public void EveryViewAndControllerThat006ResolvesIsRegistered()
        {
            var services = Registered(new ServiceRegistrar(), new Presentation.Services.ServiceRegistrar());
            var screens = Registered(new ControllerRegistrar(), new ViewModelRegistrar(), new Presentation.Services.ViewRegistrar());
            var types = new[] { typeof(ServiceRegistrar), typeof(Presentation.Services.ViewRegistrar), typeof(pelsaZo.emsWebApi.gateway.GatewayController) }
                .SelectMany(a => Loadable(a.Assembly)).Where(t => t.IsPublic)
                .Concat(new[] { typeof(string), typeof(int), typeof(decimal), typeof(bool) })
                .GroupBy(t => t == typeof(string) ? "string" : t == typeof(int) ? "int" : t == typeof(decimal) ? "decimal" : t == typeof(bool) ? "bool" : t.Name)
                .ToDictionary(g => g.Key, g => g.First());

            var resolved = ResolvedBy006().ToList();
            var missing = resolved.Where(r => !r.All(types.ContainsKey) || !IsRegistered(services, r, types) && !IsRegistered(screens, r, types))
                .Select(r => r[0] + "(" + string.Join(",", r.Skip(1)) + ")").ToList();

            Assert.True(missing.Count == 0, "Not registered: " + string.Join(", ", missing));
            Assert.Contains(resolved, r => r.SequenceEqual(new[] { "ILoginView" }));
        }

        private static Container Registered(params IRegistrar[] registrars)
        {
            var container = new Container();
            foreach (var registrar in registrars)
            {
                registrar.RegisterDependencies(container);
            }
            return container;
        }

        private static IEnumerable<Type> Loadable(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        /// <summary>Resolves "Service, A1, A2" with default arguments; any end but its own ResolutionException means it is registered.</summary>
        private static bool IsRegistered(Container container, string[] names, Dictionary<string, Type> types)
        {
            var arguments = names.Skip(1).Select(n => types[n]).ToArray();
            var resolve = typeof(Container).GetMethods().Single(m => m.Name == "Resolve" && m.GetGenericArguments().Length == names.Length)
                .MakeGenericMethod(new[] { types[names[0]] }.Concat(arguments).ToArray());
            try
            {
                resolve.Invoke(container, arguments.Select(t => t.IsValueType ? Activator.CreateInstance(t) : null).ToArray());
            }
            catch (TargetInvocationException e) when (e.InnerException is ResolutionException && e.InnerException.Message.Contains(" " + types[names[0]].FullName + " "))
            {
                return false;
            }
            catch (Exception)
            {
            }
            return true;
        }

        private static IEnumerable<string[]> ResolvedBy006([CallerFilePath] string testFile = null)
        {
            var source = Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "006_pelsaZo", "src");
            var resolve = new Regex(@"\bResolve\s*<\s*([\w.\[\]]+(?:\s*,\s*[\w.\[\]]+)*)\s*>");
            return Directory.GetFiles(source, "*.cs", SearchOption.AllDirectories)
                .SelectMany(file => resolve.Matches(File.ReadAllText(file)).Cast<Match>())
                .Select(m => m.Groups[1].Value.Split(',').Select(t => t.Trim().Split('.').Last()).ToArray())
                .Where(t => t[0].EndsWith("View") || t[0].EndsWith("Controller") || t[0] == "IQuickActionHistory")
                .GroupBy(t => string.Join(",", t))
                .Select(g => g.First())
                .ToList();
        }
    }
}
