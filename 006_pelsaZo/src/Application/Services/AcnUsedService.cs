using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// ACN data of a chart: the vehicle row (PR_MVI) and the phone, delta-V and seat group lists.
    /// Generic row reads and writes go through DataContext.Current, the lists and sequence numbers
    /// through the gateway.
    /// </summary>
    class AcnUsedService : IAcnUsedService
    {
        IAcnUsedGateway _acnUsedGateway;

        public AcnUsedService(IAcnUsedGateway acnUsedGateway)
        {
            _acnUsedGateway = acnUsedGateway;
        }

        /// <summary>
        /// A null value in criteriaColumn inserts the row; any other value updates the rows whose
        /// criteriaColumn equals it.
        /// </summary>
        public bool SaveMVIDetails(TableRow mviDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity)
        {
            int recordsAffected;
            if (mviDetails.Value(criteriaColumn.ToUpper()) == null)
            {
                recordsAffected = string.IsNullOrEmpty(columnToBeUpdatedWithIdentity)
                    ? DataContext.Current.Query(tableName).Insert(mviDetails).AsNonQuery()
                    : DataContext.Current.Query(tableName).Insert(mviDetails).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
            {
                recordsAffected = DataContext.Current.Query(tableName).Update(mviDetails).Where(new Dictionary<string, object>() { { criteriaColumn.ToUpper(), mviDetails.Value(criteriaColumn.ToUpper()) } }).AsNonQuery();
            }
            return recordsAffected > 0;
        }

        public TableRow GetEditableMVIDetails(decimal? prid)
        {
            var details = prid.HasValue
                ? DataContext.Current.Query(TableStringDeclarations.PR_MVI).SelectAllColumns().Where(new { PRID = prid.Value }).AsRows().FirstOrDefault()
                : null;

            return details ?? DataContext.Current.Query(TableStringDeclarations.PR_MVI).SelectAllColumns().EmptyRow();
        }

        /// <summary>
        /// First match, or the first row when criteria is empty, else an empty row shaped like the
        /// table.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            var row = criteria.Keys.Count > 0 ? DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault() : DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();

            return row ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
        }

        public ObservableCollection<AcnPhoneDetail> GetAcnPhoneDataView(decimal? patientId)
        {
            return new ObservableCollection<AcnPhoneDetail>(_acnUsedGateway.GetAcnPhoneDataView(patientId));
        }

        public ObservableCollection<AcnDeltaDetail> GetAcnDeltaDataView(decimal? patientId)
        {
            return new ObservableCollection<AcnDeltaDetail>(_acnUsedGateway.GetAcnDeltaDataView(patientId));
        }

        public ObservableCollection<AcnSeatLocation> GetAcnSeatGroupDataView(decimal? patientId)
        {
            return new ObservableCollection<AcnSeatLocation>(_acnUsedGateway.GetAcnSeatGroupDataView(patientId));
        }

        public decimal GetMaxSeq(decimal prid)
        {
            return _acnUsedGateway.GetMaxSeq(prid);
        }

        public decimal GetMaxDeltaSeq(decimal prid)
        {
            return _acnUsedGateway.GetMaxDeltaSeq(prid);
        }

        public decimal GetMaxSeatGroupSeq(decimal prid)
        {
            return _acnUsedGateway.GetMaxSeatGroupSeq(prid);
        }

        /// <summary>
        /// The list entries are keyed by SEQ within the chart, so SEQ and PRID are matched.
        /// </summary>
        public bool DeleteTableRowBySqlPhoneId(decimal prid, object sqlId)
        {
            return DeleteBySeq(TableStringDeclarations.PR_ACN_PHONE, prid, sqlId);
        }

        public bool DeleteTableRowBySqlDeltaId(decimal prid, object sqlId)
        {
            return DeleteBySeq(TableStringDeclarations.PR_ACN_DELTAV, prid, sqlId);
        }

        public bool DeleteTableRowBySqlSeatGroupId(decimal prid, object sqlId)
        {
            return DeleteBySeq(TableStringDeclarations.PR_ACN_SEAT_GROUP, prid, sqlId);
        }

        private static bool DeleteBySeq(string tableName, decimal prid, object seq)
        {
            return DataContext.Current.Query(tableName)
                .Delete().Where(new Dictionary<string, object>
                {
                    { ColumnStringDeclarations.SEQ, seq },
                    { ColumnStringDeclarations.PRID, prid }
                })
                .AsNonQuery() > 0;
        }
    }
}
