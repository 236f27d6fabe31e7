using pelsaZo.Domain;
using System.Collections.ObjectModel;

namespace pelsaZo.Application.Services.Interfaces
{
	/// <summary>
	/// This service handles the collection of NEMSIS and CAD Custom Elments
	/// </summary>
	public interface IDocumentViewerService
	{
		/// <summary>
		/// To get the list of printable documents for the current chart.
		/// </summary>
		ObservableCollection<DocumentViewer> FileName { get; }
	}
}
