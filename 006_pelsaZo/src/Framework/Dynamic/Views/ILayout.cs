/*
 * Pairs layout data with named sections held as untyped objects.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public interface ILayout {
        LayoutData LayoutData { get; set; }
        Dictionary<string, object> Sections { get; set; }

    }
}
