/*
 * Window implementing IVitalsView that sizes itself to 72% of the primary screen height and 74% of
 * its width when constructed. Its activation and deactivation handlers have empty bodies. It nests
 * a Proceduredata class that holds one string property.
 */
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using System;
using System.Windows;
using System.Windows.Controls;

namespace pelsaZo.Presentation.Views
{
    /// <summary>
    /// Interaction logic for VitalWindow.xaml
    /// </summary>
    public partial class Vitals : WindowBase, IVitalsView
    {
        #region Constructor

        public Vitals()
        {
            InitializeComponent();
            this.Height = SystemParameters.PrimaryScreenHeight * .72;
            this.Width = SystemParameters.PrimaryScreenWidth * 0.74;
        }

        #endregion

        #region Event Handlers
        /// <summary>
        /// This override does not call the base handler, so activation runs no code here.
        /// </summary>
        protected override void WindowBaseActivated(object sender, EventArgs e)
        {
        }


        private void WindowBase_Deactivated(object sender, EventArgs e)
        {
        }

        #endregion

        #region UTILITY

        public class Proceduredata
        {
            public string Procontent { get; set; }
        }

        #endregion
    }
}
