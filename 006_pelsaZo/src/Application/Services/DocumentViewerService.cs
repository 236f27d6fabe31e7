/*
 * Exposes the document viewer gateway's file list through IDocumentViewerService with no logic of
 * its own; FileName reads the gateway property on every get, so callers see whatever collection
 * the gateway currently returns.
 */
using System.Collections.ObjectModel;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services
{
    public class DocumentViewerService : IDocumentViewerService
    {
        private IDocumentViewerGateway documentViewerGateway;

        public DocumentViewerService(IDocumentViewerGateway documentViewerGateway)
        {
            this.documentViewerGateway = documentViewerGateway;
        }
        public ObservableCollection<DocumentViewer> FileName
        {
            get
            {
                return documentViewerGateway.FileName;
            }
        }

        
    }
}
