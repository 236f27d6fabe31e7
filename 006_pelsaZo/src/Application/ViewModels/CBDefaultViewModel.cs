using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.Services;
using log4net;

namespace pelsaZo.Application.ViewModels
{
    /// <summary>
    /// Holds the state bound by a view of CBDefault entries: a page group, text, a list of entries,
    /// the selected entry, an array of category details, an image path and a visibility flag. Most
    /// setters raise change notification, but CategoryDetails and CBEArroeImagePath do not, so
    /// changing those after binding leaves the view with the old value. SaveRoleAction is a
    /// delegate taking an int that other code assigns.
    /// </summary>
    public class CBDefaultViewModel : BaseViewModel, INotifyPropertyChanged
    {
        string pageGroup;
        ObservableCollection<CBDefault> listBoxUp;
        CBDefault[] categoryDetails;
        CBDefault selectedCategory;
        string textUp;
        string cBEArroeImagePath;
        bool isVisible;

        public string TextUp
        {
            get { return textUp; }
            set
            {
                textUp = value;
                RaisePropertyChanged("TextUp");
            }
        }

        public Action<int> SaveRoleAction { get; set; }

        public string PageGroup
        {
            get { return pageGroup; }
            set
            {
                pageGroup = value;
                RaisePropertyChanged("PageGroup");
            }
        }

        /// <summary>
        /// Replacing the whole collection notifies bindings; changes to its items are reported by
        /// ObservableCollection itself.
        /// </summary>
        public ObservableCollection<CBDefault> ListBoxUp
        {
            get { return listBoxUp; }
            set
            {
                listBoxUp = value;
                RaisePropertyChanged("ListBoxUp");
            }
        }

        /// <summary>
        /// Not tied to ListBoxUp here; nothing checks that the selected entry is in that list.
        /// </summary>
        public CBDefault SelectedCategory
        {
            get { return selectedCategory; }
            set
            {
                selectedCategory = value;
                RaisePropertyChanged("SelectedCategory");
            }
        }

        /// <summary>
        /// Plain array with no notification, so element changes are never reported.
        /// </summary>
        public CBDefault[] CategoryDetails
        {
            get { return categoryDetails; }
            set { categoryDetails = value; }
        }

        public string CBEArroeImagePath
        {
            get { return this.cBEArroeImagePath; }
            set { this.cBEArroeImagePath = value; }
        }
        public bool IsVisible
        {
            get { return isVisible; }
            set { isVisible = value; RaisePropertyChanged("IsVisible"); }
        }
    }
}
