/*
 * Holds named lookup lists in a dictionary and exposes each key as a dynamic property the first
 * time it is assigned, so views can bind to a lookup by its name.
 */
using pelsaZo.Domain;
using pelsaZo.Framework.Dynamic.Models;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.ViewModels
{
    public class LookupDynamicList : DynamicModelBase
    {
        private Dictionary<string, ObservableCollection<object>> lookupDictionary = new Dictionary<string, ObservableCollection<object>>();
        public ObservableCollection<object> this[string index]
        {
            get
            {
                if (lookupDictionary.ContainsKey(index))
                {
                    return lookupDictionary[index];
                }
                // An unknown key yields null rather than throwing.
                return null;
            }
            set
            {
                if (!lookupDictionary.ContainsKey(index))
                {
                    lookupDictionary.Add(index, value);
                    // Only the first set of a key registers the property. The registered setter
                    // casts with as, so a value that is not an ObservableCollection<object> is
                    // stored as null.
                    this.Property(index, typeof(ObservableCollection<LookupValue>), () => { return lookupDictionary[index]; },
                        (s) => { this[index] = s as ObservableCollection<object>; });

                }
                else
                {
                    lookupDictionary[index] = value;
                    this.RaisePropertyChangedEvent(index);
                }
            }
        }
    }
}
