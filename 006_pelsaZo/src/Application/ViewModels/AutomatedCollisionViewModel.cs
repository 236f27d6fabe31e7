/*
 * Holds the manufacturer, make and model search texts and three search commands for a view to
 * bind. The text setters raise change notification; the command properties do not, and no command
 * is created here, so whatever code builds this object has to assign them.
 */
using System.Windows;
using System.Windows.Input;
using pelsaZo.Domain;
using pelsaZo.Framework;
using log4net;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.ViewModels
{
    public class AutomatedCollisionViewModel:BaseViewModel
    {
        private string vehicalMfgText;
        private string vehicalMakeText;
        private string vehicalModelText;
        /// <summary>
        /// Backs SearchCommandMfg despite its shorter name.
        /// </summary>
        private ICommand searchCommand;
        private ICommand searchCommandMake;
        private ICommand searchCommandModel;

        public ICommand SearchCommandMfg
        {
            get
            {
                return this.searchCommand;
            }
            // Raises no change notification, so a binding that has already read this property
            // keeps the old command.
            set
            {
                this.searchCommand = value;
            }
        }
        public ICommand SearchCommandMake
        {
            get
            {
                return this.searchCommandMake;
            }
            set
            {
                this.searchCommandMake = value;
            }
        }

        public ICommand SearchCommandModel
        {
            get
            {
                return this.searchCommandModel;
            }
            set
            {
                this.searchCommandModel = value;
            }
        }

        public string VehicalMfgText
        {
            get { return vehicalMfgText; }
            // Stores any value, including null or empty, without checks, then notifies bindings by
            // property name.
            set
            {
                vehicalMfgText = value;
                RaisePropertyChanged("VehicalMfgText");
            }
        }

        public string VehicalModelText
        {
            get { return vehicalModelText; }
            set
            {
                vehicalModelText = value;
                RaisePropertyChanged("VehicalModelText");
            }
        }

        public string VehicalMakeText
        {
            get { return vehicalMakeText; }
            set
            {
                vehicalMakeText = value;
                RaisePropertyChanged("VehicalMakeText");
            }
        }
    }
}
