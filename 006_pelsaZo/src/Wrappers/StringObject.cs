/*
 * Holds one string as Value, a plain property on a DependencyObject.
 */
using System.Windows;

namespace pelsaZo.Wrappers
{
    public class StringObject : DependencyObject
    {
        public string Value { get; set; }
    }
}
