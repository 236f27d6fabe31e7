/*
 * Code-behind for the chart pager view; its only code is the constructor that loads the XAML
 * markup.
 */
using System.Windows.Controls;

namespace pelsaZo.Presentation.UserControls
{
    /// <summary>
    /// Interaction logic for ChartPagerControl.xaml
    /// </summary>
    public partial class ChartPagerControl : UserControl
    {
        #region Fields

        #region Public

        #endregion

        #region Private

        #endregion

        #region Commands


        #endregion

        #endregion

        #region Constructors and Destructor

        public ChartPagerControl()
        {
            // InitializeComponent builds the element tree declared in XAML and must run before any
            // named element is used.
            InitializeComponent();
        }

        #endregion


        #region Methods

        #region Public

        #endregion

        #region Private Event Handler

        #endregion

        #endregion
    }
}
