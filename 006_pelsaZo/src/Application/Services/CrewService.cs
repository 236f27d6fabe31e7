/*
 * Serves crew data for a record identified by prid, mostly by forwarding each call unchanged to
 * the ICrewGateway given to the constructor and returning its result. GetCrew copies the gateway's
 * sequence into an ObservableCollection, and IsCrewMember builds a yes/no answer from the
 * gateway's selected-crew record. The table-row methods bypass the gateway and build queries by
 * table name on DataContext.Current. They choose insert or update from whether the row's key
 * column holds a value.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using System;

namespace pelsaZo.Application.Services
{
    public class CrewService : ICrewService
    {
        /// <summary>
        /// Set once in the constructor and shared by every crew-specific method; GetTableRow,
        /// SaveTableRow and DeleteRow do not use it.
        /// </summary>
        private ICrewGateway crewGateway;

        public CrewService(ICrewGateway crewGateway)
        {
            this.crewGateway = crewGateway;
        }

        /// <summary>
        /// The four numbered slot updates and the other-crew update each map to their own gateway
        /// call, passing the value through as object and returning the gateway's bool unchanged.
        /// </summary>
        public bool UpdatePrMainCrew1(object crew1, decimal prid)
        {
            return crewGateway.UpdatePrMainCrew1(crew1, prid);
        }

        public bool UpdatePrMainCrew2(object crew2, decimal prid)
        {
            return crewGateway.UpdatePrMainCrew2(crew2, prid);
        }

        public bool UpdatePrMainCrew3(object crew3, decimal prid)
        {
            return crewGateway.UpdatePrMainCrew3(crew3, prid);
        }

        public bool UpdatePrMainCrew4(object crew4, decimal prid)
        {
            return crewGateway.UpdatePrMainCrew4(crew4, prid);
        }

        public bool UpdatePrMainCrewOther(object crewOther, decimal prid)
        {
            return crewGateway.UpdatePrMainCrewOther(crewOther, prid);
        }

        public LookupValue[] GetCrewRole()
        {
            return crewGateway.GetCrewRole();
        }

        public LookupValue[] GetAllUsers()
        {
            return crewGateway.GetAllUsers();
        }

        public Crew GetCrewCertificate(decimal crewId)
        {
            return crewGateway.GetCrewCertificate(crewId);
        }

        public Crew GetSelectedCrewUser(decimal prid)
        {
            return crewGateway.GetSelectedCrewUser(prid);
        }

        /// <summary>
        /// ToList reads the gateway's sequence once, so the returned collection is a snapshot whose
        /// change notifications cover only later edits to the collection itself, not changes in the
        /// database.
        /// </summary>
        public ObservableCollection<Crew> GetCrew(decimal prid)
        {
            return new ObservableCollection<Crew>(crewGateway.GetCrew(prid).ToList());
        }

        public bool UpdateCrewLevelState(string crewLevel, string levelState, decimal id, decimal prid)
        {
            return crewGateway.UpdateCrewLevelState(crewLevel, levelState, id, prid);
        }

        /// <summary>
        /// The argument order differs from UpdateCrewLevelState: here id comes before levelState,
        /// so callers switching between the two must reorder their arguments.
        /// </summary>
        public bool InsertCrewLevelState(string crewLevel, decimal id, string levelState, decimal prid)
        {
            return crewGateway.InsertCrewLevelState(crewLevel, id, levelState, prid);
        }

        public bool DeleteCrew(decimal id, decimal prid)
        {
            return crewGateway.DeleteCrew(id, prid);
        }

        public bool UpdateCrewLevel(string level, decimal id, decimal prid)
        {
            return crewGateway.UpdateCrewLevel(level, id, prid);
        }

        public bool InsertCrewLevel(string level, decimal id, decimal prid)
        {
            return crewGateway.InsertCrewLevel(level, id, prid);
        }

        public bool UpdateCrewRole(decimal role, decimal id, decimal prid)
        {
            return crewGateway.UpdateCrewRole(role, id, prid);
        }

        public bool InsertCrewRole(decimal role, decimal id, decimal prid)
        {
            return crewGateway.InsertCrewRole(role, id, prid);
        }
        public bool DeleteMultipleCrewRole(decimal id, decimal prid)
        {
            return crewGateway.DeleteMultipleCrewRole(id, prid);
        }

        public bool InsertMultipleCrewRole(decimal role, decimal id, decimal prid)
        {
            return crewGateway.InsertMultipleCrewRole(role, id, prid);
        }


        /// <summary>
        /// Returns the first row that the criteria select, or the table's first row when criteria
        /// is empty; it returns null when nothing is found, and a null criteria throws when Keys is
        /// read.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
        {
            TableRow row;
            if (criteria.Keys.Count > 0)
                row = DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsRows().FirstOrDefault();
            else
                row = DataContext.Current.Query(tableName).SelectAllColumns().AsRows().FirstOrDefault();
            return row;
        }

        /// <summary>
        /// The key column name is upper-cased before the lookup: for criteriaColumn "crewid", a row
        /// whose CREWID is null is inserted, while CREWID = 7 updates the rows where CREWID equals
        /// 7. The identity column name, when not null or empty, goes to the AsNonQuery overload on
        /// insert only.
        /// </summary>
        public bool SaveTableRow(TableRow tableRow, string tableName, string criteriaColumn, string columnToBeUpdatedWithIdentity)
        {
            int ret;
            if (tableRow.Value(criteriaColumn.ToUpper()) == null)
            {
                if (String.IsNullOrEmpty(columnToBeUpdatedWithIdentity))
                    ret = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery();
                else
                    ret = DataContext.Current.Query(tableName).Insert(tableRow).AsNonQuery(columnToBeUpdatedWithIdentity);
            }
            else
                ret = DataContext.Current.Query(tableName).Update(tableRow).Where(new Dictionary<string, object>() 
                { 
                    {criteriaColumn.ToUpper(),tableRow.Value(criteriaColumn.ToUpper())}  
                }).AsNonQuery();

            // True only when at least one row was affected, so an update whose key matches nothing
            // reports false.
            return ret > 0;
        }
        public int DeleteRow(TableRow tableRow, string tableName)
        {
            return DataContext.Current.Query(tableName).Delete(tableRow).AsNonQuery();
        }
        /// <summary>
        /// Only the four numbered crew slots are compared with userId; a prid with no selected-crew
        /// record yields false before any comparison.
        /// </summary>
        public bool IsCrewMember(decimal prid, decimal userId)
        {
            Crew selectedCrewUsers = crewGateway.GetSelectedCrewUser(prid);
            if (selectedCrewUsers == null)
                return false;
            if (!(selectedCrewUsers.SelectedCrew1User == userId || selectedCrewUsers.SelectedCrew2User == userId
                || selectedCrewUsers.SelectedCrew3User == userId || selectedCrewUsers.SelectedCrew4User == userId))
                return false;
            return true;
        }


    }
}
