using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using pelsaZo.Domain;
using pelsaZo.Library;
using MouseEventArgs = System.Windows.Input.MouseEventArgs;

namespace pelsaZo.Presentation.Views
{
	/// <summary>
	/// Interaction logic for ProcedureVitalViewControl.xaml
	/// </summary>
	public partial class ProcedureVital : UserControl
	{
		/// <summary>
		/// Lists the procedures; picking one sets SelectedProcedure, which opens its screen.
		/// </summary>
		public ProcedureVital()
		{
			InitializeComponent();
		}
	}
}
