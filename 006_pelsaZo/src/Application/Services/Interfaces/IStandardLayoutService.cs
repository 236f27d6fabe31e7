/*
 * Declares lab-layout access: lab rows read as a TableRow or a DataView by prid, optionally with a
 * seq. Rows are saved and deleted either whole or by seq or lab id, and GetNextSeq supplies the
 * next seq number. It also has a generic row reader and patient-detail saver.
 */
using System.Collections.Generic;
using pelsaZo.Data.Repositories;
using System.Data;
using pelsaZo.Domain;

namespace pelsaZo.Application.Services.Interfaces
{
    public interface IStandardLayoutService
    {

        TableRow GetLabsData(decimal prid,decimal seq);
        TableRow GetLabsData(decimal prid);
        DataView GetLabsDataASDataView(decimal prid, decimal seq);
        /// <summary>
        /// The second parameter is named pta rather than seq.
        /// </summary>
        DataView GetLabsDataASDataViewForSecLab(decimal prid, decimal pta);
        DataView GetLabsDataASDataView(decimal prid);

        /// <summary>
        /// Unlike the other savers, this one and DeleteTableRow take only the row, with no table
        /// name or criteria column.
        /// </summary>
        bool SaveTableRow(TableRow row);
        bool DeleteTableRow(TableRow row);
        bool DeleteTableRowBySeq(decimal prid, decimal seq);
        bool DeleteTableRowBySqlLabId(decimal prid, decimal sqlLabId);
        decimal GetNextSeq(decimal prid);

        bool SavePatientDetails(TableRow patientDetails, string criteriaColumn, string tableName, string columnToBeUpdatedWithIdentity);
        TableRow GetTableRow(string tableName, Dictionary<string, object> criteria);
    }
}
