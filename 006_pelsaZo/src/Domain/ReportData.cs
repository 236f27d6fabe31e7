/*
 * Carries one report data item as a bindable object. It is a set of independent properties, each
 * backed by a private field, whose setter stores the value and raises PropertyChanged through the
 * inherited RaisePropertyChanged. Nothing is validated, converted or derived, so the object holds
 * exactly what a loader or the UI last assigned. Most flags and numeric settings are decimals and
 * the names and texts are strings, which matters when mapping values to and from storage.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{    
    /// <summary>
    /// This class is the class from which the object representing each data item will be instantiated.  
    /// </summary>
    public class ReportData : Model
    {
        #region Fields
        /// <summary>
        /// Backing fields for the properties below. Each property reads and writes only its own
        /// field, so setting one never changes or re-raises another.
        /// </summary>
        private int id;
        private string codeTable;
        private string columnName;
        private string comments;
        private string customWhere;
        private decimal dataInParent;
        private string dataType;
        private string devFlag;
        private decimal devId;
        private string displayName;
        private decimal excludeC;
        private decimal excludeQ;
        private decimal excludeR;
        private decimal excludeS;
        private decimal hidden;
        private decimal nonStandard;
        private decimal oneToMany;
        private decimal printFlag;
        private decimal prPage;
        private decimal quickPick;
        private decimal requiredField;
        private string tableName;
        private string xmlAttributeName;
        private decimal xmlSection;
        private decimal xmlTagName;
        private string codeTableDriver;
        #endregion
        /// <summary>
        /// Id is an int while the numeric settings below are decimals, so values read from a
        /// decimal source need conversion before they are assigned here.
        /// </summary>
        public int Id
        {
            get { return id; }
            // The setter raises PropertyChanged with a literal name on every assignment, even when
            // the value is unchanged. The string must match the property name for bindings to
            // refresh, so rename both together.
            set { id = value;
                RaisePropertyChanged("Id");
            }
        }
        /// <summary>
        /// String properties such as CodeTable, ColumnName and CustomWhere accept null or empty
        /// text without any check.
        /// </summary>
        public string CodeTable
        {
            get { return codeTable; }
            set { codeTable = value;
                RaisePropertyChanged("CodeTable");
            }
        }
        public string ColumnName
        {
            get { return columnName; }
            set { columnName = value;
                RaisePropertyChanged("ColumnName");
            }
        }
        public string Comments
        {
            get { return comments; }
            set { comments = value;
                RaisePropertyChanged("Comments");
            }
        }
        public string CustomWhere
        {
            get { return customWhere; }
            set { customWhere = value;
                RaisePropertyChanged("CustomWhere");
            }
        }
        public decimal DataInParent
        {
            get { return dataInParent; }
            set { dataInParent = value;
                RaisePropertyChanged("DataInParent");
            }
        }
        public string DataType
        {
            get { return dataType; }
            set { dataType = value;
                RaisePropertyChanged("DataType");
            }
        }
        public string DevFlag
        {
            get { return devFlag; }
            set { devFlag = value;
                RaisePropertyChanged("DevFlag");
            }
        }
        public decimal DevId
        {
            get { return devId; }
            set { devId = value;
                RaisePropertyChanged("DevId");
            }
        }
        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value;
                RaisePropertyChanged("DisplayName");
            }
        }   
        /// <summary>
        /// ExcludeC, ExcludeQ, ExcludeR, ExcludeS, Hidden, Nonstandard, OneToMany, PrintFlag,
        /// PrPage, QuickPick and RequiredField are decimals. Any number assigned is stored as is,
        /// and nothing limits them to 0 or 1.
        /// </summary>
        public decimal ExcludeC
        {
            get { return excludeC; }
            set { excludeC = value;
                RaisePropertyChanged("ExcludeC");
            }
        }
        public decimal ExcludeQ
        {
            get { return excludeQ; }
            set { excludeQ = value;
                RaisePropertyChanged("ExcludeQ");
            }
        }
        public decimal ExcludeR
        {
            get { return excludeR; }
            set { excludeR = value;
                RaisePropertyChanged("ExcludeR");
            }
        }
        public decimal ExcludeS
        {
            get { return excludeS; }
            set { excludeS = value;
                RaisePropertyChanged("ExcludeS");
            }
        }
        public decimal Hidden
        {
            get { return hidden; }
            set { hidden = value;
                RaisePropertyChanged("Hidden");
            }
        }
        /// <summary>
        /// The property is spelled Nonstandard and its field nonStandard. The notification uses the
        /// property spelling, which is the name bindings listen for.
        /// </summary>
        public decimal Nonstandard
        {
            get { return nonStandard; }
            set { nonStandard = value;
                RaisePropertyChanged("Nonstandard");
            }
        }
        public decimal OneToMany
        {
            get { return oneToMany; }
            set { oneToMany = value;
                RaisePropertyChanged("OneToMany");
            }
        }
        public decimal PrintFlag
        {
            get { return printFlag; }
            set { printFlag = value;
                RaisePropertyChanged("PrintFlag");
            }
        }
        public decimal PrPage
        {
            get { return prPage; }
            set { prPage = value;
                RaisePropertyChanged("PrPage");
            }
        }
        public decimal QuickPick
        {
            get { return quickPick; }
            set { quickPick = value;
                RaisePropertyChanged("QuickPick");
            }
        }
            
        public decimal RequiredField
        {
            get { return requiredField; }
            set { requiredField = value;
                RaisePropertyChanged("RequiredField");
            }
        }
        public string TableName
        {
            get { return tableName; }
            set { tableName = value;
                RaisePropertyChanged("TableName");
            }
        }
        public string XmlAttributeName
        {
            get { return xmlAttributeName; }
            set { xmlAttributeName = value;
                RaisePropertyChanged("XmlAttributeName");
            }
        }
        /// <summary>
        /// XmlSection and XmlTagName are decimals, while XmlAttributeName next to them is a string.
        /// </summary>
        public decimal XmlSection
        {
            get { return xmlSection; }
            set { xmlSection = value;
                RaisePropertyChanged("XmlSection");
            }
        }
        public decimal XmlTagName
        {
            get { return xmlTagName; }
            set { xmlTagName = value;
                RaisePropertyChanged("XmlTagName");
            }
        }
        /// <summary>
        /// CodeTableDriver, like CodeTable, is a free string, and nothing here ties the two
        /// together.
        /// </summary>
        public string CodeTableDriver
        {
            get { return codeTableDriver; }
            set { codeTableDriver = value;
                RaisePropertyChanged("CodeTableDriver");
            }
        }
        /// <summary>
        /// Name and its field sit outside the Fields region but follow the same store-then-notify
        /// pattern.
        /// </summary>
        private string name;
        public string Name {
            get { return name; }
            set { name = value;
                RaisePropertyChanged("Name");
            }
        }
    }
}
