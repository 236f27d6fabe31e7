/*
 * Holds one fluid row for the vitals page: id, name, unit and two TableRow values for the before
 * and during tables. Id and both table rows raise PropertyChanged on set, while Name and Unit do
 * not.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    /// <summary>
    /// Class for fluid data on vitals page
    /// </summary>
    public class Fluid : Model
    {
        private decimal id;
        private string name;
        private string unit;
        /// <summary>
        /// These hold references to TableRow objects; the setters store the given instance and do
        /// not copy it.
        /// </summary>
        private pelsaZo.Data.Repositories.TableRow fluidsBeforeTable;
        private pelsaZo.Data.Repositories.TableRow fluidsDuringTable;

        public decimal Id
        {
            get
            {
                return id;
            }

            set
            {
                id = value;
                RaisePropertyChanged("Id");
            }
        }

        public string Name
        {
            get
            {
                return name;
            }

            // No notification here, so a name changed after binding is not shown until the view
            // reads it again.
            set
            {
                name = value;
            }
        }

        public string Unit
        {
            get
            {
                return unit;
            }

            set
            {
                unit = value;
            }
        }

        public pelsaZo.Data.Repositories.TableRow FluidsBeforeTable
        {
            get
            {
                return fluidsBeforeTable;
            }

            set
            {
                fluidsBeforeTable = value;
                RaisePropertyChanged("FluidsBeforeTable");
            }
        }

        public pelsaZo.Data.Repositories.TableRow FluidsDuringTable
        {
            get
            {
                return fluidsDuringTable;
            }

            set
            {
                fluidsDuringTable = value;
                RaisePropertyChanged("FluidsDuringTable");
            }
        }
    }
}
