/*
 * Holds a lookup's query text, whether it takes input parameters, a name-to-value parameter map,
 * and a flag for constant lookups.
 */
using System.Collections.Generic;

namespace pelsaZo.Framework.Dynamic.Views {
    public class LookupDefinition {
      public string Query { get; set; }
      public bool HasInputParameters { get; set; }
      public Dictionary<string,string> InputParameters { get; set; }
      public bool IsConstantLookup { get; set; }
    }
}
