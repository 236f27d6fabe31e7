/*
 * Pairs one BurntBodyArea with anterior and posterior values as doubles, each setter calling
 * RaisePropertyChanged with its property name.
 */
using pelsaZo.Framework;

namespace pelsaZo.Domain
{
    public class BurntArea : Model
    {
        /// <summary>
        /// Empty, so both values start at 0 and BodyPart at its default until set.
        /// </summary>
        public BurntArea()
        {
        }

        #region Properties

        private BurntBodyArea bodyPart;
        public BurntBodyArea BodyPart
        {
            get { return bodyPart; }
            set
            {
                bodyPart = value;
                RaisePropertyChanged("BodyPart");
            }
        }

        /// <summary>
        /// No range check; any double, negatives included, is stored.
        /// </summary>
        private double anterior;
        public double Anterior
        {
            get { return anterior; }
            set
            {
                anterior = value;
                RaisePropertyChanged("Anterior");
            }
        }

        private double posterior;
        public double Posterior
        {
            get { return posterior; }
            set
            {
                posterior = value;
                RaisePropertyChanged("Posterior");
            }
        }
        #endregion                
    }
}
