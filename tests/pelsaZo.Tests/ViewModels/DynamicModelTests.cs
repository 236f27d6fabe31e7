/*
 * Checks that a DynamicModel reports each property's validation error through IDataErrorInfo, and
 * that an error clears once the value is written through the model's indexer.
 */
using pelsaZo.Framework.Dynamic.Models;
using System.ComponentModel;
using Xunit;

namespace pelsaZo.Tests.ViewModels
{
    /// <summary>
    /// The dynamic models the screens bind to.
    /// </summary>
    public class DynamicModelTests
    {
        [Fact]
        public void PropertyDefinedWithValidateCallback_ReportsItsError()
        {
            var model = new DynamicModel();
            string value = "";
            // The validate callback reads the captured local, so its error can only clear if the
            // indexer's write below reaches this setter.
            model.Property("ZIP", () => value, v => value = v, () => value.Length == 5 ? null : "ZIP needs five digits");
            model.Property("CITY", typeof(string), () => "Springfield", null, () => "City is required");

            Assert.Equal("ZIP needs five digits", ((IDataErrorInfo)model)["ZIP"]);
            Assert.Equal("City is required", ((IDataErrorInfo)model)["CITY"]);
            model["ZIP"] = "12345";
            // The callback now returns null, yet the model reports string.Empty for a valid
            // property.
            Assert.Equal(string.Empty, ((IDataErrorInfo)model)["ZIP"]);
        }
    }
}
