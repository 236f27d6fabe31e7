using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// One step of a protocol flow chart that opens a procedure: the action and comments it
    /// pre-fills and the event of a procedure it already recorded (0 while none).
    /// </summary>
    public class ProtocolCommandViewModel : ViewModel
    {
        private string procedureAction;
        private string procedureComments;
        private decimal procedureEventId;

        public string ProcedureAction
        {
            get { return procedureAction; }
            set
            {
                procedureAction = value;
                RaisePropertyChanged("ProcedureAction");
            }
        }

        public string ProcedureComments
        {
            get { return procedureComments; }
            set
            {
                procedureComments = value;
                RaisePropertyChanged("ProcedureComments");
            }
        }

        public decimal ProcedureEventId
        {
            get { return procedureEventId; }
            set
            {
                procedureEventId = value;
                RaisePropertyChanged("ProcedureEventId");
            }
        }
    }
}
