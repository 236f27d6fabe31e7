using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using pelsaZo.Presentation.UserControls;
using Xunit;

namespace pelsaZo.Presentation.Tests
{
    /// <summary>
    /// Building a body diagram looks every region up in HumanBodyPartHelper.BodyPartNames by its
    /// HumanBodyPart name and throws at the first one without a caption. The regions are the ones
    /// the helper's source passes to CreateMainBodyPart/CreateSubBodyPart (its adorners need WPF).
    /// </summary>
    public class BodyDiagramCaptionTests
    {
        [Fact]
        public void EveryRegionTheHelperDrawsHasACaption()
        {
            var call = new Regex(@"\bCreate(?:Main|Sub)BodyPart\s*\(\s*\w+\s*,\s*HumanBodyPart\.(\w+)");
            var regions = Directory.GetFiles(HelperFolder(), "HumanBodyPartHelper*.cs")
                .SelectMany(file => call.Matches(Regex.Replace(File.ReadAllText(file), "//.*", "")).Cast<Match>())
                .Select(m => m.Groups[1].Value).Distinct().ToList();

            var missing = regions.Where(r => !HumanBodyPartHelper.BodyPartNames.ContainsKey(r)).ToList();

            Assert.True(regions.Count > 400, "regions found: " + regions.Count);
            Assert.True(missing.Count == 0, "No caption: " + string.Join(", ", missing));
        }

        private static string HelperFolder([CallerFilePath] string testFile = null)
        {
            return Path.Combine(Path.GetDirectoryName(testFile), "..", "..", "012_pelsaZoPresentation", "src", "UserControls");
        }
    }
}
