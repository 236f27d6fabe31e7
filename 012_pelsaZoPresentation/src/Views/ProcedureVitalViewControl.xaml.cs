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
		/// The markup holds only an empty Grid, so this control shows nothing.
		/// </summary>
		public ProcedureVital()
		{
			InitializeComponent();
		}
	}
}
