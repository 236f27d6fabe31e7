/*
 * Exposes a get-only FileName property that holds an ObservableCollection of DocumentViewer items.
 */
using pelsaZo.Domain;
using System.Collections.ObjectModel;

namespace pelsaZo.Data.Gateways.Interfaces
{
    public interface IDocumentViewerGateway
    {
        ObservableCollection<DocumentViewer> FileName { get; }
    }
}
