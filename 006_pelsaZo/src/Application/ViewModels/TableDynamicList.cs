/*
 * Keeps TableDynamicModel instances by name and exposes each as a dynamic property; this indexer
 * both adds and replaces them.
 */
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;

namespace pelsaZo.Application.ViewModels
{
    public class TableDynamicList : DynamicModelBase
    {
        private Dictionary<String, TableDynamicModel> lookupDictionary = new Dictionary<String, TableDynamicModel>();

        public new TableDynamicModel this[String index]
        {
            get
            {
                if (lookupDictionary.ContainsKey(index))
                {
                    return lookupDictionary[index];
                }
                else
                {
                    // Unknown names read as null rather than throwing.
                    return null;
                }
            }
            set
            {
                if (!lookupDictionary.ContainsKey(index))
                {
                    lookupDictionary.Add(index, value);
                    // The first assignment only registers and raises no change; the property's
                    // setter routes back through this indexer, where a value that is not a
                    // TableDynamicModel becomes null.
                    this.Property(index, typeof(TableDynamicModel), () => lookupDictionary[index], (s) => this[index] = s as TableDynamicModel);
                }
                else
                {
                    lookupDictionary[index] = value;
                    // Only replacements notify: t["a"] = m1 adds silently, then t["a"] = m2 raises
                    // a change for "a".
                    this.RaisePropertyChangedEvent(index);
                }
            }
        }
    }
}
