/*
 * Stores named controls in a dictionary and exposes each as a dynamic property whose getter and
 * setter read and write that dictionary entry.
 */
using pelsaZo.Framework.Dynamic.Models;
using System;
using System.Collections.Generic;

namespace pelsaZo.Application.ViewModels
{
    public class ControlDynamicList : DynamicModelBase
    {
        private Dictionary<String, Object> lookupDictionary = new Dictionary<String, Object>();
        public void AddControl(string controlName, Type controlType, Object control)
        {
            // Requires an exact runtime type match, so a subclass instance or mismatched type is
            // skipped silently; a null control throws here.
            if (control.GetType() == controlType)
            {
                // A duplicate name throws before the property is registered.
                lookupDictionary.Add(controlName, control);
                this.Property(controlName, controlType, () => lookupDictionary[controlName], (s) => lookupDictionary[controlName] = s);
            }
        }

        public void AddControl<T>(string controlName, T control)
        {
            AddControl(controlName, typeof(T), control);
        }
    }
}
