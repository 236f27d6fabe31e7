namespace pelsaZo.Application.Controllers
{
	using System.Collections.Generic;
	using System.Linq;
	using Data.Repositories;
	using Domain;

	/// <summary>
	/// The following class is used to 
	/// store the results of queries made
	/// </summary>
	public class PRExamController
	{
		/// <summary>
		/// The PRID of the chart.
		/// </summary>
		public decimal PRID;

		/// <summary>
		/// Stores the results of picklist queries
		/// </summary>
		private Dictionary<string, TableRow> _pickLists =
					new Dictionary<string, TableRow>();

		/// <summary>
		/// Stores the results of exam queries
		/// </summary>
		private Dictionary<string, List<FilteredLookupValue>> _prExam =
					new Dictionary<string, List<FilteredLookupValue>>();

		/// <summary>
		/// Stores the results of exam negative queries
		/// </summary>
		private Dictionary<string, List<FilteredLookupValue>> _prExamNegative =
					new Dictionary<string, List<FilteredLookupValue>>();

		/// <summary>
		/// Initializes a new instance of the <see cref="PRExamController"/> class.
		/// </summary>
		public PRExamController()
		{
		}

		/// <summary>
		/// Gets the picklists data
		/// </summary>
		public Dictionary<string, TableRow> PickLists
		{
			get
			{
				return this._pickLists;
			}
		}

		/// <summary>
		/// Gets the picklist by name
		/// </summary>
		/// <param name="tableName">The name of the picklist</param>
		/// <returns>The TableRow for the picklist</returns>
		public TableRow GetPickList(string tableName)
		{
			if (!this._pickLists.ContainsKey(tableName))
			{
				return null;
			}

			return this._pickLists[tableName];
		}

		/// <summary>
		/// Adds a picklist
		/// </summary>
		/// <param name="tableName">The name of the pricklist</param>
		/// <param name="tableRow">The TableRow for the picklist</param>
		public void AddPickList(string tableName, TableRow tableRow)
		{
			if (this._pickLists.ContainsKey(tableName))
			{
				this._pickLists[tableName] = tableRow;
			}
			else
			{
				this._pickLists.Add(tableName, tableRow);
			}
		}

		/// <summary>
		/// Gets the table row from DB.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="criteria">The criteria.</param>
		public void GetTableRowFromDB(string tableName, Dictionary<string, dynamic> criteria)
		{
			var tableRow = this.GetTableRow(tableName, criteria);
			// A missing row is cached as an empty row, so GetPickList returns null only for tables
			// never loaded, not for tables with no match.
			this._pickLists[tableName] = tableRow ?? DataContext.Current.Query(tableName).SelectAllColumns().EmptyRow();
		}

		/// <summary>
		/// Gets the exam values from database.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		/// <param name="criteria">The criteria.</param>
		public void GetExamValuesFromDB(string locationID, Dictionary<string, dynamic> criteria)
		{
			// The row read here is discarded; nothing is cached for PR_EXAM and locationID is
			// unused.
			this.GetTableRow(TableStringDeclarations.PR_EXAM, criteria);
		}

		/// <summary>
		/// Gets the table row.
		/// </summary>
		/// <param name="tableName">Name of the table.</param>
		/// <param name="criteria">The criteria.</param>
		/// <returns>The Table Row</returns>
		private TableRow GetTableRow(string tableName, Dictionary<string, object> criteria)
		{
			TableRow tableRow;
			// With empty criteria the first row of the whole table is taken; a null criteria
			// dictionary throws here.
			if (criteria.Keys.Count > 0)
			{
				tableRow = DataContext.Current.Query(tableName)
										.SelectAllColumns()
										.Where(criteria)
										.AsRows().FirstOrDefault();
			}
			else
			{
				tableRow = DataContext.Current.Query(tableName)
									  .SelectAllColumns()
									  .AsRows().FirstOrDefault();
			}

			return tableRow;
		}

		/// <summary>
		/// Adds the exam values.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		/// <param name="examValues">The exam values.</param>
		public void AddExamValues(string locationID, FilteredLookupValue examValues)
		{
			// Values for an unknown location are dropped silently; SetExamValues must create the
			// list first.
			if (this._prExam.ContainsKey(locationID))
			{
				this._prExam[locationID].Add(examValues);
			}
		}

		/// <summary>
		/// Sets the exam values.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		/// <param name="examValues">The exam values.</param>
		public void SetExamValues(string locationID, List<FilteredLookupValue> examValues)
		{
			if (this._prExam.ContainsKey(locationID))
			{
				this._prExam[locationID] = examValues;
			}
			else
			{
				this._prExam.Add(locationID, examValues);
			}
		}

        /// <summary>
        /// Adds the exam negative values.
        /// </summary>
        /// <param name="locationID">The exam screen location identifier.</param>
        /// <param name="examValues">The exam values.</param>
        public void AddExamNegativeValues(string locationID, FilteredLookupValue examValues)
		{
			// Like AddExamValues, this only appends after SetExamNegativeValues has created the
			// location's list.
			if (this._prExamNegative.ContainsKey(locationID))
			{
				this._prExamNegative[locationID].Add(examValues);
			}
		}

		/// <summary>
		/// Sets the exam negative values.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		/// <param name="examValues">The exam values.</param>
		public void SetExamNegativeValues(string locationID, List<FilteredLookupValue> examValues)
		{
			if (this._prExamNegative.ContainsKey(locationID))
			{
				this._prExamNegative[locationID] = examValues;
			}
			else
			{
				this._prExamNegative.Add(locationID, examValues);
			}
		}

		/// <summary>
		/// Gets the exam values for a location.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		/// <returns>the Exam Value list.</returns>
		public List<FilteredLookupValue> GetExamValues(string locationID)
		{
			// Throws KeyNotFoundException for a location never set or already removed; unlike
			// GetPickList there is no null return.
			return this._prExam[locationID];
		}

		/// <summary>
		/// Gets the exam negative values.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		/// <returns>The Exam values.</returns>
		public List<FilteredLookupValue> GetExamNegativeValues(string locationID)
		{
			// Throws KeyNotFoundException when the location has no negative list.
			return this._prExamNegative[locationID];
		}

		/// <summary>
		/// Removes the exam values for a location.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		public void RemoveExamValues(string locationID)
		{
			this._prExam.Remove(locationID);
		}

		/// <summary>
		/// Removes the exam negative values.
		/// </summary>
		/// <param name="locationID">The exam screen location identifier.</param>
		public void RemoveExamNegativeValues(string locationID)
		{
			this._prExamNegative.Remove(locationID);
		}
	}
}
