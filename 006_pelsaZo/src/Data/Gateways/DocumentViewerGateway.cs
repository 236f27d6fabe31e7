/*
 * Exposes document file entries, read through the injected IDatabase, as an observable collection
 * of DocumentViewer objects.
 */
using System;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using telviRo.Data.Gateways;
namespace pelsaZo.Data.Gateways
{
    internal class DocumentViewerGateway : IDocumentViewerGateway
    {
        private IDatabase database;

        public DocumentViewerGateway(IDatabase database)
        {
            this.database = database;

        }
        /// <summary>
        /// Runs the query again on every get and returns a new collection, so changes made to one
        /// returned collection are not seen by the next read. Column 1 fills Name and column 2
        /// fills FileName.
        /// </summary>
        public ObservableCollection<DocumentViewer> FileName
        {
            get
            {
                return new ObservableCollection<DocumentViewer>(this.database.CreateCommand(GatewayQueriesResource.GetFileName).AsResult(p => new DocumentViewer
                {
                    Id = p.GetValue<decimal>(0),
                    FileName = p.GetValue<string>(2),
                    Name = p.GetValue<string>(1),

                }).ToList());
            }
        }
    }
}
