/*
 * Code-behind for the medications procedure view: after loading its markup it moves keyboard focus
 * to the medication button once the control is loaded, and declares a nested row type for
 * medication entries.
 */
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using pelsaZo.Domain;
using pelsaZo.Library;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for ProceduresMedicationsViewControl.xaml
    /// </summary>
    public partial class ProceduresMedications : UserControl
    {
        public ProceduresMedications()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Row shape for one medication entry, holding a name, a whole-number dose, its unit and
        /// its route.
        /// </summary>
        public class Class1
        {
            public string Medication { get; set; }
            public int Dose { get; set; }
            public string Unit { get; set; }
            public string Route { get; set; }
        }

        /// <summary>
        /// Runs on the Loaded event, when btnMedication exists in the visual tree.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Keyboard.Focus(btnMedication);
            btnMedication.Focusable = true;
        }
    }
}
