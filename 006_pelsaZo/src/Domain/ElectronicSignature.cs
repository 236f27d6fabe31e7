/*
 * Holds a PRID, a form id, a user id and a signing time, and turns them into a TableRow for the
 * PR_ESIGNATURES table named in TableStringDeclarations. Unlike the Model-based classes it raises
 * no change notifications. FullName is not stored but fetched from the gateway on every read.
 */
using System;
using pelsaZo.Application;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;

namespace pelsaZo.Domain
{
    public class ElectronicSignature
    {
        private decimal prid;
        private decimal userId;
        private DateTime dateSigned;
        private int formId;
        private IElectronicSignatureGateway electronicSignatureGateway;

        public decimal UserId
        {
            get
            {
                return userId;
            }

            set
            {
                userId = value;
            }
        }

        public DateTime DateSigned
        {
            get
            {
                return dateSigned;
            }

            set
            {
                dateSigned = value;
            }
        }

        public decimal PRID
        {
            get
            {
                return prid;
            }

            set
            {
                prid = value;
            }
        }

        public int FormId
        {
            get
            {
                return formId;
            }

            set
            {
                formId = value;
            }
        }

        /// <summary>
        /// Each read is a gateway call keyed on UserId, so repeated reads or bindings repeat the
        /// query.
        /// </summary>
        public string FullName
        {
            get
            {
                return electronicSignatureGateway.GetFullName(UserId);
            }
        }

        public ElectronicSignature(decimal prid, int formId, decimal userId, DateTime dateSigned, IElectronicSignatureGateway electronicSignatureGateway)
        {
            // PRID is set through its property while the other values are set through their
            // fields. The property setters have no side effects, so both paths give the same
            // result.
            this.PRID = prid;
            this.formId = formId;
            this.userId = userId;
            this.dateSigned = dateSigned;
            this.electronicSignatureGateway = electronicSignatureGateway;
        }

        /// <summary>
        /// The row holds the four values under their ColumnStringDeclarations names; FullName is
        /// not part of it.
        /// </summary>
        public TableRow ToTableRow()
        {
            return new TableRow(TableStringDeclarations.PR_ESIGNATURES)
            {
                [ColumnStringDeclarations.PRID] = this.PRID,
                [ColumnStringDeclarations.USER_ID] = this.UserId,
                [ColumnStringDeclarations.DT] = this.DateSigned,
                [ColumnStringDeclarations.FORM_ID] = this.FormId,
            };
        }

    }
}
