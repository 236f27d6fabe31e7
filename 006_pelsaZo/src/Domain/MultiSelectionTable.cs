/*
 * Builds selection rows from a data reader, each with primary, secondary, other, present and
 * not-present flags plus id, name and an alternate value. Create reads the flags and id by column
 * position and searches for the alternate value by name. CreatePertinantNegative matches every
 * column by name, so column order does not matter there. Both read only the reader's current row,
 * so the caller must have advanced the reader to a row first.
 */
using System;
using System.Data;
using System.Linq;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// MultiSelectionTable class containing a Id NOT_PRESENT, PRESENT and OTHER keys
    /// </summary>
    public class MultiSelectionTable : Model
    {
        private int? _primary;
        private int? _secondary;
        private int? _other;
        /// <summary>
        /// Present is set only by CreatePertinantNegative; Create leaves it null.
        /// </summary>
        private int? _present;
        private int? _notPresent;
        private decimal? _alternateValue;
        private decimal? _id;
        private string _name;

        public int? Primary
        {
            get
            {
                return _primary;
            }
            set
            {
                _primary = value;
                RaisePropertyChanged("Primary");
            }
        }

        public int? Secondary
        {
            get
            {
                return _secondary;
            }
            set
            {
                _secondary = value;
                RaisePropertyChanged("Secondary");
            }
        }

        public int? Other
        {
            get
            {
                return _other;
            }
            set
            {
                _other = value;
                RaisePropertyChanged("Other");
            }
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public decimal? Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        public int? Present
        {
            get
            {
                return _present;
            }
            set
            {
                _present = value;
                RaisePropertyChanged("Present");
            }
        }

        public int? NotPresent
        {
            get
            {
                return _notPresent;
            }
            set
            {
                _notPresent = value;
                RaisePropertyChanged("NotPresent");
            }
        }

        public decimal? AlternateValue
        {
            get
            {
                return _alternateValue;
            }
            set
            {
                _alternateValue = value;
                RaisePropertyChanged("AlternateValue");
            }
        }

        /// <summary>
        /// Expects the columns PRIMARY, SECONDARY, OTHER, NOT_PRESENT, id and name at positions 0
        /// to 5; the names of those columns are not checked.
        /// </summary>
        public static MultiSelectionTable Create(IDataReader dataReader)
        {
            decimal? multiAlternateValue = null;
            // The alternate value may sit at any position, so its column is found by name.
            for (int x = 0; x < dataReader.FieldCount; x++)
            {
                // The match is a case-insensitive substring test, so any name containing
                // ALTERNATEVALUE counts. With columns PRIMARY, SECONDARY, OTHER, NOT_PRESENT, ID,
                // NAME, ALTERNATEVALUE it stops at x = 6.
                if (dataReader.GetName(x).ToUpper().Contains("ALTERNATEVALUE"))
                {
                    // Read through the nullable-int accessor and then cast, so it passes through
                    // the same read as the flags. Without a matching column it stays null.
                    multiAlternateValue = (decimal?)dataReader.GetValueNullableInt(x);

                    break;
                }
            }

            var result = new MultiSelectionTable
            {
                Primary = dataReader.GetValueNullableInt(0),   // PRIMARY
                Secondary = dataReader.GetValueNullableInt(1),     // SECONDARY
                Other = dataReader.GetValueNullableInt(2), // OTHER
                NotPresent = dataReader.GetValueNullableInt(3),   // NOT_PRESENT
                Id = dataReader.GetValue<decimal?>(4),  // Id
                Name = dataReader.GetValue<string>(5),  // Name
                AlternateValue = multiAlternateValue
            };

            return result;
        }

        /// <summary>
        /// Starts from an empty object and fills only the properties whose column is found, so any
        /// missing column leaves its property null.
        /// </summary>
        public static MultiSelectionTable CreatePertinantNegative(IDataReader dataReader)
        {
            MultiSelectionTable multiSelectionTable = new MultiSelectionTable();

            for (var x = 0; x < dataReader.FieldCount; x++)
            {
                // Names are upper-cased before the switch, so "Primary" and "PRIMARY" both match.
                // If a name occurs twice, the later column overwrites the earlier one.
                switch (dataReader.GetName(x).ToUpper())
                {
                    case "PRIMARY":
                        multiSelectionTable.Primary = dataReader.GetValueNullableInt(x);
                        break;
                    case "SECONDARY":
                        multiSelectionTable.Secondary = dataReader.GetValueNullableInt(x);
                        break;
                    case "OTHER":
                        multiSelectionTable.Other = dataReader.GetValueNullableInt(x);
                        break;
                    // The name must be exactly NOTPRESENT without an underscore; a column named
                    // NOT_PRESENT falls to the default case and is ignored.
                    case "NOTPRESENT":
                        multiSelectionTable.NotPresent = dataReader.GetValueNullableInt(x);
                        break;
                    case "PRESENT":
                        multiSelectionTable.Present = dataReader.GetValueNullableInt(x);
                        break;
                    case "ID":
                        multiSelectionTable.Id = dataReader.GetValue<decimal?>(x);
                        break;
                    case "NAME":
                        multiSelectionTable.Name = dataReader.GetValue<string>(x);
                        break;
                    // Here the alternate value is read directly as decimal?, unlike Create, which
                    // reads it through the nullable-int accessor.
                    case "ALTERNATEVALUE":
                        multiSelectionTable.AlternateValue = dataReader.GetValue<decimal?>(x);
                        break;
                    default:
                        break;
                }
            }

            return multiSelectionTable;
        }
    }
}
