/*
 * Holds a burn assessment: whether it covers the total body or uses the rule of nines, TBSA and
 * per-degree values as doubles, a BurnType and three object-typed findings for singed nasal hair,
 * carbon in mouth and poor ventilation, a COLevel as text and a collection of burnt areas. Each
 * setter stores the value and calls RaisePropertyChanged with the property's name; no setter
 * checks ranges or how the values relate.
 */
using System.Collections.ObjectModel;
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class BurnsAssessment : Model
    {
        #region Constructors

        /// <summary>
        /// Does nothing beyond the field initializers, so a new instance has IsTotalBody true,
        /// IsRuleOf9 false, every double at 0 and BodyAnteriorPosterior null.
        /// </summary>
        public BurnsAssessment()
        {
        }

        /// <summary>
        /// Defaults to true, the only bool in this class that does not start false.
        /// </summary>
        private bool isTotalBody = true;

        public bool IsTotalBody
        {
            get { return isTotalBody; }
            set
            {
                isTotalBody = value;
                RaisePropertyChanged("IsTotalBody");
            }
        }

        #endregion

        #region Properties

        private bool isRuleOf9;

        public bool IsRuleOf9
        {
            get { return isRuleOf9; }
            set
            {
                isRuleOf9 = value;
                RaisePropertyChanged("IsRuleOf9");
            }
        }

        /// <summary>
        /// A plain double; nothing ties it to FirstDegree, SecondDegree and ThirdDegree, so the
        /// caller must keep any total in step with them.
        /// </summary>
        private double tBSA;

        public double TBSA
        {
            get { return tBSA; }
            set
            {
                tBSA = value;
                RaisePropertyChanged("TBSA");
            }
        }

        private double firstDegree;

        public double FirstDegree
        {
            get { return firstDegree; }
            set
            {
                firstDegree = value;
                RaisePropertyChanged("FirstDegree");
            }
        }

        private double secondDegree;

        public double SecondDegree
        {
            get { return secondDegree; }
            set
            {
                secondDegree = value;
                RaisePropertyChanged("SecondDegree");
            }
        }

        private double thirdDegree;

        public double ThirdDegree
        {
            get { return thirdDegree; }
            set
            {
                thirdDegree = value;
                RaisePropertyChanged("ThirdDegree");
            }
        }

        private object burnType;

        public object BurnType
        {
            get { return burnType; }
            set
            {
                burnType = value;
                RaisePropertyChanged("BurnType");
            }
        }

        /// <summary>
        /// Object-typed like BurnType, CarbonInMouth and PoorVentilation, so it accepts any bound
        /// value and is null until set.
        /// </summary>
        private object singedNasalHair;

        public object SingedNasalHair
        {
            get { return singedNasalHair; }
            set
            {
                singedNasalHair = value;
                RaisePropertyChanged("SingedNasalHair");
            }
        }

        private object carbonInMouth;

        public object CarbonInMouth
        {
            get { return carbonInMouth; }
            set
            {
                carbonInMouth = value;
                RaisePropertyChanged("CarbonInMouth");
            }
        }

        private object poorVentilation;

        public object PoorVentilation
        {
            get { return poorVentilation; }
            set
            {
                poorVentilation = value;
                RaisePropertyChanged("PoorVentilation");
            }
        }

        /// <summary>
        /// Kept as text, so a level is neither parsed nor checked here.
        /// </summary>
        private string coLevel;

        public string COLevel
        {
            get { return coLevel; }
            set
            {
                coLevel = value;
                RaisePropertyChanged("COLevel");
            }
        }



        /// <summary>
        /// Null until assigned; replacing the collection raises a notification, while adding or
        /// removing items is reported by the ObservableCollection itself.
        /// </summary>
        private ObservableCollection <BurntArea> bodyAnteriorPosterior;
        public ObservableCollection<BurntArea> BodyAnteriorPosterior
        {
            get { return bodyAnteriorPosterior; }
            set
            {
                bodyAnteriorPosterior = value;
                RaisePropertyChanged("BodyAnteriorPosterior");
            }
        }
        #endregion        
    }
}
