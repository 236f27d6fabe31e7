/*
 * Declares PrintClass with only an empty parameterless constructor; the class has no state and no
 * behavior.
 */
using System.Drawing;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;
using pelsaZo.Common.Logger;
using Rectangle = System.Windows.Shapes.Rectangle;


namespace pelsaZo.Wrappers
    {
    public class PrintClass
        {
        public PrintClass()
            { 
            }
        }
    }
