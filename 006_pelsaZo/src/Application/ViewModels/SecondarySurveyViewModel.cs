/*
 * Holds the shared state for a body-diagram secondary survey: the operation mode, the current
 * view, body part collections, and annotation maps keyed by HumanBodyView for whole-body,
 * rule-of-9 and TBSA marking. Its behaviour comes from delegates that other code assigns, such as
 * selecting a body part, saving an assessment image or resetting the body. The view model only
 * stores these delegates and never calls them. Bindable properties raise change notices, but the
 * dictionary properties and the plain auto-properties do not, so replacing them is not seen by
 * bindings.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using pelsaZo.Application.Helpers;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;

namespace pelsaZo.Application.ViewModels
{
    public class SecondarySurveyViewModel : BaseViewModel<ISecondarySurveyView>
    {
        public SecondarySurveyViewModel(ISecondarySurveyView view) : base(view) { }

        /// <summary>
        /// These delegates stay null until another component assigns them, so callers must check
        /// for null or set them up first.
        /// </summary>
        public Action<IAdorner> OnBodyPartSelection { get; set; }
        public Func<SecondarySurveyVm, ViewModel> GetViewModel { get; set; }
        public Action UpdateAssessedBodyParts { get; set; }
        public Func<OperationMode, HumanBodyView, byte[]> SaveAssessmentImage { get; set; }
        /// <summary>
        /// Two separate fields of the same type, each raising its own notice; they are not kept in
        /// sync.
        /// </summary>
        private OperationMode _selectedOperation, _selectedOperationMode;
        private object _currentView;
        private DateTime? _assessDateTime;

        private Point _transformCenter = new Point(0.5, 0.5);
        private ObservableCollection<IAdorner> _allBodyParts = new ObservableCollection<IAdorner>();
        private ObservableCollection<IAdorner> _assessedBodyPart = new ObservableCollection<IAdorner>();
        private ObservableCollection<IAdorner> _annotatedBodyPart = new ObservableCollection<IAdorner>();

        /// <summary>
        /// Annotation and body-part maps start empty, one list or entry per HumanBodyView.
        /// </summary>
        private Dictionary<HumanBodyView, List<ImageAnnotation>> _textAnnotations = new Dictionary<HumanBodyView, List<ImageAnnotation>>();
        private Dictionary<HumanBodyView, List<IAdorner>> _bodyPartsForRuleOf9 = new Dictionary<HumanBodyView, List<IAdorner>>();
        private Dictionary<HumanBodyView, List<IAdorner>> _bodyPartsForTbsa = new Dictionary<HumanBodyView, List<IAdorner>>();
        private Dictionary<HumanBodyView, DrawingAdorner> _wholeBodyAnnotationAdorner = new Dictionary<HumanBodyView, DrawingAdorner>();
        private Dictionary<HumanBodyView, Annotations> _ruleOf9Annotations = new Dictionary<HumanBodyView, Annotations>();
        private Dictionary<HumanBodyView, Annotations> _tbsaAnnotations = new Dictionary<HumanBodyView, Annotations>();
        private Dictionary<HumanBodyView, Annotations> _wholeBodyAnnotations = new Dictionary<HumanBodyView, Annotations>();

        public int NemsisVersion { get; set; }
        public bool IsGenderChanged { get; set; }

        public HumanBodyView BodyView { get; set; }
        public HumanBodyType BodyType { get; set; }
        public HumanBodyView BodyFrontBackView { get; set; }
        public double? TotalDaysOfPatient { get; set; }

        public Point TransformCenter
        {
            get { return _transformCenter; }
            set
            {
                _transformCenter = value;
                RaisePropertyChanged("TransformCenter");
            }
        }

        public OperationMode SelectedOperationMode
        {
            get { return _selectedOperationMode; }
            set
            {
                _selectedOperationMode = value;
                RaisePropertyChanged("SelectedOperationMode");
            }
        }

        public OperationMode SelectedOperation
        {
            get { return _selectedOperation; }
            set
            {
                _selectedOperation = value;
                RaisePropertyChanged("SelectedOperation");
            }
        }

        public object CurrentView
        {
            get { return _currentView; }
            set
            {
                _currentView = value;
                RaisePropertyChanged("CurrentView");
            }
        }

        public ObservableCollection<IAdorner> AssessedBodyPart
        {
            get { return _assessedBodyPart; }
            set
            {
                _assessedBodyPart = value;
                RaisePropertyChanged("AssessedBodyPart");
            }
        }

        public ObservableCollection<IAdorner> AnnotatedBodyPart
        {
            get { return _annotatedBodyPart; }
            set
            {
                _annotatedBodyPart = value;
                RaisePropertyChanged("AnnotatedBodyPart");
            }
        }

        public ObservableCollection<IAdorner> AllBodyParts
        {
            get { return _allBodyParts; }
            set
            {
                _allBodyParts = value;
                RaisePropertyChanged("AllBodyParts");
            }
        }

        /// <summary>
        /// Get-only, so callers change the dictionary in place; BodyPartsForRuleOf9 and
        /// BodyPartsForTbsa below work the same way.
        /// </summary>
        public Dictionary<HumanBodyView, List<ImageAnnotation>> TextAnnotations
        {
            get { return _textAnnotations; }
        }

        /// <summary>
        /// Unlike the other maps, this auto-property starts null until assigned.
        /// </summary>
        public Dictionary<HumanBodyView, Annotations> AllAnnotations { get; set; }

        public Dictionary<HumanBodyView, List<IAdorner>> BodyPartsForRuleOf9
        {
            get { return _bodyPartsForRuleOf9; }
        }

        /// <summary>
        /// Replacing this map, or the TBSA, whole-body adorner and whole-body annotation maps,
        /// raises no change notice.
        /// </summary>
        public Dictionary<HumanBodyView, Annotations> RuleOf9Annotations
        {
            get { return _ruleOf9Annotations; }
            set { _ruleOf9Annotations = value; }
        }

        public Dictionary<HumanBodyView, List<IAdorner>> BodyPartsForTbsa
        {
            get { return _bodyPartsForTbsa; }
        }

        public Dictionary<HumanBodyView, Annotations> TbsaAnnotations
        {
            get { return _tbsaAnnotations; }
            set { _tbsaAnnotations = value; }
        }

        public Dictionary<HumanBodyView, DrawingAdorner> WholeBodyAnnotationAdorner
        {
            get { return _wholeBodyAnnotationAdorner; }
            set { _wholeBodyAnnotationAdorner = value; }
        }

        public DateTime? AssessDateTime {
            get { return _assessDateTime; }
            set { _assessDateTime = value;
            RaisePropertyChanged("AssessDateTime");
            }
        }

        public Dictionary<HumanBodyView, Annotations> WholeBodyAnnotations
        {
            get { return _wholeBodyAnnotations; }
            set { _wholeBodyAnnotations = value; }
        }

        /// <summary>
        /// Matches on BodyPartId rather than object identity, so two distinct adorners with the
        /// same id count as contained. An empty list returns false, and the loop stops at the first
        /// match.
        /// </summary>
        public bool ContainsBodyPart(ObservableCollection<IAdorner> listToBeChecked, IAdorner bodyPart)
        {
            bool containsBodyPart = false;
            foreach (var assessedBodyPart in listToBeChecked)
            {
                if (assessedBodyPart.BodyPartId == bodyPart.BodyPartId)
                {
                    containsBodyPart = true;
                    break;
                }
            }
            return containsBodyPart;
        }

        /// <summary>
        /// Defaults to a no-op, so it can be invoked safely before another component replaces it.
        /// </summary>
        public Action ResetHumanBody = () => { };
    }

}
