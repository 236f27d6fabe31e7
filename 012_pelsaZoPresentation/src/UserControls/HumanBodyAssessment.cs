/*
 * Drives an interactive body diagram: an Image (humanBody) with adorners layered over it for
 * body-part selection, free-hand and text annotation, and burn marking by TBSA strokes or
 * rule-of-nines regions. UserControl_Loaded must run first. It takes the SecondarySurveyViewModel
 * from DataContext, picks a body type from sex and age, builds the adorners and restores saved
 * data. It then creates the per-view undo/redo stacks and hands the view model reset and
 * image-save delegates. Toolbar handlers switch SelectedOperationMode and adorner visibility, and
 * adorner callbacks push undo entries and recompute burn percentages. SaveImage composes the
 * diagram and overlays into PNG bytes, writing intermediate files under Capture\.
 */
namespace pelsaZo.Presentation.UserControls
{
   #region Using Directives
   using System;
   using System.Collections.Generic;
   using System.ComponentModel;
   using System.Data;
   using System.Linq;
   using System.Reflection;
   using System.Windows;
   using System.Windows.Automation.Peers;
   using System.Windows.Automation.Provider;
   using System.Windows.Controls;
   using System.Windows.Documents;
   using System.Windows.Media;
   using System.Windows.Media.Imaging;
   using System.Windows.Shapes;
   using System.Windows.Input;
   using System.IO;
   using System.Windows.Ink;

   using pelsaZo.Application.ViewModels;
   using pelsaZo.Application.Views.Adorners;
   using pelsaZo.Domain;
   using pelsaZo.Framework.Dynamic.Models;
   using pelsaZo.Application.Views;
   #endregion members

   /// <summary>
   /// Interaction logic for HumanBodyAssessment.xaml
   /// This user control represents human body parts that can be assessed. Distinct body parts are selectable.
   /// </summary>
   public partial class HumanBodyAssessment : UserControl, INotifyPropertyChanged
   {
      /// <summary>
      /// The last main body part clicked that still had a visible highlight, or null.
      /// ClearPreviousAssessedParts reads and rewrites it. bodyPart_MouseLeave keeps its highlight
      /// on, and also the highlight of any part sharing its BodyPartId.
      /// </summary>
      private IAdorner _focusedAdorner = null;
      /// <summary>
      /// Initial capacity given to every undo and redo stack. Stack&lt;T&gt;'s constructor argument
      /// only presizes storage, so pushes beyond five still succeed and no entry is dropped.
      /// </summary>
      private const Int32 c_totalNoOfOperations = 5;

      /// <summary>
      /// Raised by btnBlowupWindow_Click each time the blow-up toggle is clicked, carrying that
      /// click's event args, before the diagram is moved or reset.
      /// </summary>
      public event EventHandler Rightpanelcollapsed;
      #region Constructing the human body
      /// <summary>
      /// Set only in UserControl_Loaded from DataContext. Most handlers and helpers dereference it,
      /// so they rely on Loaded having run first.
      /// </summary>
      private SecondarySurveyViewModel _viewModel = null;
      /// <summary>
      /// Mouse position, in imageBorder coordinates, where a pan drag started. With _origin, the
      /// translate offset at that moment, it lets humanBody_MouseMove compute the new offset from
      /// the total drag distance rather than from per-move deltas.
      /// </summary>
      private Point _start;
      private Point _origin;
      /// <summary>
      /// Annotation ink colour. rdbColor_Click sets it and SetPencilType passes it to the
      /// whole-body drawing adorner, so the chosen colour carries over when the pencil type
      /// changes.
      /// </summary>
      private System.Windows.Media.Color _color = System.Windows.Media.Colors.Red;
      private string _imageDirectory = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().GetName().CodeBase); 

      /// <summary>
      /// Undo and redo stacks for annotations, one pair per HumanBodyView. Loaded adds a stack for
      /// every enum value, so indexing by _viewModel.BodyView works after Loaded. Undo and redo are
      /// the same operation with the stack roles swapped: the popped entry is applied and its
      /// inverse pushed onto the other stack.
      /// </summary>
      private Dictionary<HumanBodyView, Stack<AnnotationDetails>> _undoAnnotations = new Dictionary<HumanBodyView, Stack<AnnotationDetails>>();
      private Dictionary<HumanBodyView, Stack<AnnotationDetails>> _redoAnnotations = new Dictionary<HumanBodyView, Stack<AnnotationDetails>>();
      /// <summary>
      /// TBSA stroke stacks. Loaded creates entries only for Front and Back, the views burn mode
      /// switches to, so indexing them with any other view throws KeyNotFoundException.
      /// </summary>
      private Dictionary<HumanBodyView, Stack<BurnDetails>> _undoBurns = new Dictionary<HumanBodyView, Stack<BurnDetails>>();
      private Dictionary<HumanBodyView, Stack<BurnDetails>> _redoBurns = new Dictionary<HumanBodyView, Stack<BurnDetails>>();
      /// <summary>
      /// Rule-of-nines stacks, Front and Back only as for _undoBurns. Each entry holds an area
      /// adorner and the burn degree it had before a click.
      /// </summary>
      private Dictionary<HumanBodyView, Stack<RuleOf9BurnDetails>> _undoRuleOf9Burns = new Dictionary<HumanBodyView, Stack<RuleOf9BurnDetails>>();
      private Dictionary<HumanBodyView, Stack<RuleOf9BurnDetails>> _redoRuleOf9Burns = new Dictionary<HumanBodyView, Stack<RuleOf9BurnDetails>>();
      /// <summary>
      /// Constructor of the HumanBodyAssessment class.
      /// </summary>
      public HumanBodyAssessment()
      {
         // Builds the XAML-declared elements. The adorners come later in Loaded, because they need
         // the view model and the laid-out size of humanBody.
         InitializeComponent();
      }

      /// <summary>
      /// Fractional point, each coordinate a share of humanBody's width or height, as
      /// GetTransformCenter computes it. (0.5, 0.5) is the middle of the image, which
      /// ResetHumanBody restores.
      /// </summary>
      private Point _transformCenter = new Point(0.5, 0.5);
      /// <summary>
      /// Sub body parts added by CreateSubBodyParts. bodyPart_MouseLeftButtonDown shows those
      /// belonging to the current view when a part with sub parts is clicked, and
      /// ClearPreviousAssessedParts fades unassessed ones again.
      /// </summary>
      private List<IAdorner> _subBodyParts = new List<IAdorner>();

      /// <summary>Gets or sets transform centre.</summary>
      /// <value>The tramsform centre.</value>
      public Point TransformCenter
      {
         get { return _transformCenter; }
         set
         {
            _transformCenter = value;
            // PropertyChanged is initialised with an empty delegate, so raising it here needs no
            // null check.
            PropertyChanged(this, new PropertyChangedEventArgs("TransformCenter"));
         }
      }
      public List<IAdorner> SubBodyParts
      {
         get { return _subBodyParts; }
      }

      public event PropertyChangedEventHandler PropertyChanged = delegate { };

        /// <summary>Shows adorners for an selected body parts.</summary>
        /// <param name="bodyPart">The body part.</param>
        public void ShowBodyAssessment(IAdorner bodyPart)
        {
            // Passes the clicked adorner to the view model's selection handling.
            // bodyPart_MouseLeftButtonDown calls this last, after the highlight state has been
            // updated.
            _viewModel.OnBodyPartSelection(bodyPart);
        }

        /// <summary>
        /// Event handler for Loaded event of the UserControl
        /// Sets the body type
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            _viewModel = DataContext as SecondarySurveyViewModel;
            if (_viewModel != null)
            {
                // The static helper that builds the body-part adorners gets the view model's
                // tables before CreateHumanBodyParts runs through OnBodyTypeChanged below.
                HumanBodyPartHelper.Tables = _viewModel.Tables;
                // Lets the view model reset zoom and pan. UpdateLayout then forces an immediate
                // layout pass so the reset transform takes effect at once.
                _viewModel.ResetHumanBody = () =>
                {
                    ResetHumanBody();
                    UpdateLayout();
                };
            }

            // SEX is read from the PT_MAIN table and, with TotalDaysOfPatient, selects the
            // starting diagram through GetBodyType.
            var gender = _viewModel.Tables.GetValue<DynamicModel>("PT_MAIN").GetValue<string>("SEX");
            var ageInDays = _viewModel.TotalDaysOfPatient;
            var bodyType = GetBodyType(gender, ageInDays);
            // Each case checks the matching radio button and then builds the diagram with
            // clearExistingAssessment false, so data already held for the patient is kept.
            // Checking a radio also raises its Checked handler, which acts only when the chosen
            // type differs from _viewModel.BodyType.
            switch (bodyType)
            {
                case HumanBodyType.Female:
                    rdbFemale.IsChecked = true;
                    OnBodyTypeChanged(HumanBodyType.Female, false);
                    break;
                case HumanBodyType.Child:
                    rdbBoy.IsChecked = true;
                    OnBodyTypeChanged(HumanBodyType.Child, false);
                    break;
                case HumanBodyType.Infant:
                    rdbInfant.IsChecked = true;
                    OnBodyTypeChanged(HumanBodyType.Infant, false);
                    break;
                default:
                    rdbMale.IsChecked = true;
                    OnBodyTypeChanged(HumanBodyType.Male, false);
                    break;
            }
            _viewModel.UpdateAssessedBodyParts();      //for modify, updating model from dynamic tables
            // Restoring runs after OnBodyTypeChanged because it looks up adorners that
            // CreateHumanBodyParts has just built: WholeBodyAnnotationAdorner, BodyPartsForTbsa
            // and BodyPartsForRuleOf9.
            UpdateBodyAnnotations(); //for modify, updating model from dynamic tables
            UpdateBurnAnnotations();
            // Starts in select mode: checking btnSelect raises btnSelect_Checked and so
            // OnSelectOperation.
            btnSelect.IsChecked = true;
            // The stacks are created only after the saved annotations were restored.
            // AddTextAnnotationToHumanBody pushes an undo entry only when a stack for the view
            // exists, so restored text is not undoable. ClearAllUndoRedoLists, run earlier by
            // OnBodyTypeChanged, likewise skips views with no stack.
            foreach (HumanBodyView bodyView in Enum.GetValues(typeof(HumanBodyView)))
            {
                _undoAnnotations.Add(bodyView, new Stack<AnnotationDetails>(c_totalNoOfOperations));
                _redoAnnotations.Add(bodyView, new Stack<AnnotationDetails>(c_totalNoOfOperations));
            }
            _undoBurns.Add(HumanBodyView.Front, new Stack<BurnDetails>(c_totalNoOfOperations));
            _undoBurns.Add(HumanBodyView.Back, new Stack<BurnDetails>(c_totalNoOfOperations));
            _redoBurns.Add(HumanBodyView.Front, new Stack<BurnDetails>(c_totalNoOfOperations));
            _redoBurns.Add(HumanBodyView.Back, new Stack<BurnDetails>(c_totalNoOfOperations));
            _undoRuleOf9Burns.Add(HumanBodyView.Front, new Stack<RuleOf9BurnDetails>(c_totalNoOfOperations));
            _undoRuleOf9Burns.Add(HumanBodyView.Back, new Stack<RuleOf9BurnDetails>(c_totalNoOfOperations));
            _redoRuleOf9Burns.Add(HumanBodyView.Front, new Stack<RuleOf9BurnDetails>(c_totalNoOfOperations));
            _redoRuleOf9Burns.Add(HumanBodyView.Back, new Stack<RuleOf9BurnDetails>(c_totalNoOfOperations));
            // Lets the view model request a snapshot of a given mode and view. The delegate
            // returns SaveImage's PNG bytes, or null for any mode other than Annotation and
            // BurnAssessment.
            _viewModel.SaveAssessmentImage = (operationMode, bodyView) => { return SaveImage(operationMode, bodyView); };
        }

        /// <summary>
        /// Returns body type for human body, based on gender & age in days.
        /// </summary>
        /// <param name="pGender"></param>
        /// <param name="ageInDays"></param>
        /// <returns></returns>
        public static HumanBodyType GetBodyType(string pGender, double? ageInDays)
        {
            // Age in years is days divided by 365 with no leap-year correction. A null age leaves
            // it null, and every lifted comparison with null below is false, so the choice falls
            // through to gender.
            double? ageInYears = null;
            if (ageInDays.HasValue)
            {
                ageInYears = ageInDays.Value / 365;
            }
            // Examples: 500 days gives about 1.37 years, Infant; 3650 days gives 10, Child; 6000
            // days gives about 16.4, so gender decides. Age 0 is Infant, and a negative age fails
            // both checks and is decided by gender.
            if (ageInYears >= 0 && ageInYears < 2)
            {
                return HumanBodyType.Infant;
            }
            else if (ageInYears > 0 && ageInYears < 15)
            {
                return HumanBodyType.Child;
            }
            else if (pGender == "F" || pGender == "MtF")
            {
                // Only the exact, case-sensitive strings "F" and "MtF" give Female. Any other
                // value, null included, reaches the Male return.
                return HumanBodyType.Female;
            }
            return HumanBodyType.Male;
        }

        /// <summary>
        ///  Updates Burn Annotations
        /// </summary>
        private void UpdateBurnAnnotations()
        {
            // Saved TBSA strokes take priority: rule-of-nines degrees are restored only when the
            // view model holds no TBSA annotations at all.
            if (_viewModel.TbsaAnnotations != null && _viewModel.TbsaAnnotations.Count > 0)
            {
                foreach (var bodyView in _viewModel.TbsaAnnotations.Keys)
                {
                    if (_viewModel.TbsaAnnotations[bodyView] != null)
                    {
                        foreach (var annotation in _viewModel.TbsaAnnotations[bodyView].TBSAAnnotations)
                        {
                            // The annotation's BodyPart number is cast to HumanBodyPart and looked
                            // up among the TBSA adorners of the same view. When nothing matches,
                            // or the match is not a DrawingAdorner, the annotation is skipped.
                            DrawingAdorner bodyPartAdorner = GetBodyPart(_viewModel.BodyPartsForTbsa[bodyView], (HumanBodyPart)annotation.BodyPart) as DrawingAdorner;
                            if (bodyPartAdorner != null && annotation.BurnStrokes != null)
                            {
                                StrokeCollection sc = new StrokeCollection();
                                // BurnStrokes, ACollection, RCollection, GCollection and
                                // BCollection are parallel arrays indexed by i. A null stroke is
                                // skipped but i still advances, so colours stay aligned with their
                                // strokes.
                                for (int i = 0; i < annotation.BurnStrokes.Length; i++)
                                {
                                    if (annotation.BurnStrokes[i] != null)
                                    {
                                        Stroke tempStroke = new Stroke(new StylusPointCollection(annotation.BurnStrokes[i]));
                                        var c = new System.Windows.Media.Color()
                                        {
                                            A = annotation.ACollection[i],
                                            B = annotation.BCollection[i],
                                            R = annotation.RCollection[i],
                                            G = annotation.GCollection[i]
                                        };
                                        tempStroke.DrawingAttributes.Color = c;
                                        sc.Add(tempStroke);
                                    }
                                }
                                // Assigning the rebuilt collection to the adorner puts the saved
                                // burn drawing back on that body region.
                                bodyPartAdorner.BurnStrokes = sc;
                            }
                        }

                    }
                }
            }
            else if (_viewModel.RuleOf9Annotations != null && _viewModel.RuleOf9Annotations.Count > 0)
            {
                foreach (var bodyView in _viewModel.RuleOf9Annotations.Keys)
                {
                    if (_viewModel.RuleOf9Annotations[bodyView] != null)
                    {
                        foreach (var annotation in _viewModel.RuleOf9Annotations[bodyView].RuleOf9Annotations)
                        {
                            // Restores the saved degree of the matching rule-of-nines region; the
                            // stored number is cast straight to BurnDegree.
                            BurntBodyAreaAdorner bodyPartAdorner = GetBodyPart(_viewModel.BodyPartsForRuleOf9[bodyView], (HumanBodyPart)annotation.BodyPart) as BurntBodyAreaAdorner;
                            bodyPartAdorner.SetBurnDegree((BurnDegree)annotation.DegreeOfBurn);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///  Gets a body part using bodypart enumerator value
        /// </summary>
        private IAdorner GetBodyPart(List<IAdorner> bodyParts, HumanBodyPart bodyPart)
        {
            // Linear scan with no early exit, so with duplicate ids the last matching adorner is
            // returned; null when none matches.
            IAdorner retValue = null;
            foreach (var tempBodyPart in bodyParts)
            {
                if (bodyPart == tempBodyPart.BodyPartId)
                {
                    retValue = tempBodyPart;
                }
            }
            return retValue;
        }

        /// <summary>
        ///  Updates Body Annotations
        /// </summary>
        private void UpdateBodyAnnotations()
        {
            // Each saved view contributes its text annotations, re-created as ImageAnnotations on
            // humanBody, and its freehand strokes, rebuilt onto that view's whole-body
            // DrawingAdorner.
            if (_viewModel.AllAnnotations != null)
            {
                foreach (var bodyView in _viewModel.AllAnnotations.Keys)
                {
                    foreach (TextAnnotation annotation in _viewModel.AllAnnotations[bodyView].TextAnnotations)
                    {
                        // Going through AddTextAnnotationToHumanBody also ties each restored text
                        // to the body part under it, exactly as for text the user types.
                        AddTextAnnotationToHumanBody(humanBody, bodyView, annotation.Location, annotation.Text);
                    }
                    DrawingAdorner Adorner = _viewModel.WholeBodyAnnotationAdorner[bodyView];
                    foreach (FreehandAnnotation annotation in _viewModel.AllAnnotations[bodyView].FreehandAnnotations)
                    {
                        if (annotation.BurnStrokes != null)
                        {
                            StrokeCollection sc = new StrokeCollection();
                            // StrokeColorCollection, ThicknessCollection and FillColorCollection
                            // run parallel to BurnStrokes. Stroke colour is built with FromArgb
                            // from the stored alpha, red, green and blue.
                            for (int i = 0; i < annotation.BurnStrokes.Length; i++)
                            {
                                if (annotation.BurnStrokes[i] != null)
                                {
                                    var stroke = new Stroke(new StylusPointCollection(annotation.BurnStrokes[i]));
                                    stroke.DrawingAttributes.Color = System.Windows.Media.Color.FromArgb(
                                        annotation.StrokeColorCollection[i].Alpha, annotation.StrokeColorCollection[i].Red,
                                        annotation.StrokeColorCollection[i].Green, annotation.StrokeColorCollection[i].Blue);
                                    stroke.DrawingAttributes.Width = annotation.ThicknessCollection[i].Width;
                                    stroke.DrawingAttributes.Height = annotation.ThicknessCollection[i].Height;
                                    sc.Add(stroke);
                                    // A stroke with a stored fill colour is rebuilt as a closed
                                    // shape: a Polygon with that fill is registered for the stroke
                                    // through AddClosedShape. FillColorCollection may be null, or
                                    // hold nulls for unfilled strokes.
                                    if (annotation.FillColorCollection != null && annotation.FillColorCollection[i] != null)
                                    {
                                        var shape = new Polygon();
                                        var c = new System.Windows.Media.Color()
                                        {
                                            A = annotation.FillColorCollection[i].Alpha,
                                            R = annotation.FillColorCollection[i].Red,
                                            G = annotation.FillColorCollection[i].Green,
                                            B = annotation.FillColorCollection[i].Blue
                                        };
                                        shape.Fill = new SolidColorBrush(c);
                                        Adorner.AddClosedShape(shape, stroke);
                                    }
                                }
                            }
                            // All strokes of the annotation are set on the whole-body adorner in
                            // one assignment once the loop has built them.
                            Adorner.BurnStrokes = sc;
                        }
                    }
                }
            }
        }
        #endregion

        #region Menubar and Toolbar Operations
      private void btnPan_Checked(object sender, RoutedEventArgs e)
      {
         OnPanOperation();
      }

        private void OnPanOperation()
        {
            // Pan mode uses a hand cursor and collapses both tool panels. It hides all body-part,
            // annotation and burn overlays, so left-button presses on the diagram reach
            // humanBody's drag handlers.
            humanBody.Cursor = Cursors.Hand;
            dgAnnotate.Visibility = System.Windows.Visibility.Collapsed;
            dgBurn.Visibility = System.Windows.Visibility.Collapsed;
            ShowHideAdorners(_viewModel.BodyView, System.Windows.Visibility.Hidden, System.Windows.Visibility.Hidden, System.Windows.Visibility.Hidden);
            ShowHideRotationButtons(System.Windows.Visibility.Visible);
            _viewModel.SelectedOperationMode = OperationMode.Pan;
            // Every mode switch ends by refreshing undo/redo, because their enabled state depends
            // on SelectedOperationMode and on the current view's stacks.
            UpdateUndoRedoButtonStatus();
        }

        private void btnAnnotate_Checked(object sender, RoutedEventArgs e)
        {
            OnAnnotateOperation();
        }

        private void OnAnnotateOperation()
        {
            // Annotation mode shows the annotation panel and only the current view's text adorners
            // and whole-body drawing adorner.
            humanBody.Cursor = Cursors.Arrow;
            dgBurn.Visibility = System.Windows.Visibility.Collapsed;
            dgAnnotate.Visibility = System.Windows.Visibility.Visible;
            ShowHideAdorners(_viewModel.BodyView, System.Windows.Visibility.Hidden, System.Windows.Visibility.Visible,
                             System.Windows.Visibility.Hidden);
            ShowHideRotationButtons(System.Windows.Visibility.Visible);
            _viewModel.SelectedOperationMode = OperationMode.Annotation;
            // Set after ShowHideAdorners because its last step, ShowHideBurntParts, hides every
            // DrawingAdorner, the whole-body annotation adorner included. Without this line the
            // ink would stay hidden.
            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].Visibility = System.Windows.Visibility.Visible;
            // Checking btnPencil runs btnPencil_Checked, so the pencil tool is active with its
            // shape setting and colour applied.
            btnPencil.IsChecked = true;
            UpdateUndoRedoButtonStatus();
        }
      private void btnBurn_Checked(object sender, RoutedEventArgs e)
      {
         // Burn adorners and burn stacks exist only for Front and Back. The front/back toggle is
         // forced to unchecked and its handler called directly, which sets the view to Front and
         // redisplays it before burn mode is applied.
         btnFrontBack.IsChecked = false;
         btnFrontBack_Click(null, null);
         OnBurnOperation();
      }
        private void OnBurnOperation()
        {
            humanBody.Cursor = Cursors.Arrow;
            dgAnnotate.Visibility = System.Windows.Visibility.Collapsed;
            dgBurn.Visibility = System.Windows.Visibility.Visible;
            // The burn view model's IsTotalBody decides whether ShowHideAdorners reveals the TBSA
            // drawing adorners or the rule-of-nines regions.
            SecondarySurveyBurnAssessmentViewModel burnVm = _viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel;
            _viewModel.SelectedOperationMode = OperationMode.BurnAssessment;
            ShowHideAdorners(_viewModel.BodyView, System.Windows.Visibility.Hidden, System.Windows.Visibility.Hidden,
                          System.Windows.Visibility.Visible, burnVm.Assessment.IsTotalBody);
            // Checking btnBurnPencil raises its Checked handler, which applies the selected degree
            // to every TBSA adorner of the front/back view.
            btnBurnPencil.IsChecked = true;
            rdbFirstDegree.IsChecked = true;
            // Rotation buttons are hidden in burn mode, leaving the front/back toggle as the only
            // way to change view.
            ShowHideRotationButtons(System.Windows.Visibility.Hidden);
            UpdateUndoRedoButtonStatus();
        }

        private void ShowHideRotationButtons(System.Windows.Visibility visibility)
        {
            btnLeft.Visibility = visibility;
            btnRight.Visibility = visibility;
            btnUp.Visibility = visibility;
            btnDown.Visibility = visibility;
        }

        private void btnSelect_Checked(object sender, RoutedEventArgs e)
        {
            OnSelectOperation();
        }
        
        private void OnSelectOperation()
        {
            // Select mode shows the current view's body-part rectangles and hides annotations and
            // burns, so clicks on parts reach bodyPart_MouseLeftButtonDown.
            humanBody.Cursor = Cursors.Arrow;
            dgAnnotate.Visibility = System.Windows.Visibility.Collapsed;
            dgBurn.Visibility = System.Windows.Visibility.Collapsed;
            ShowHideAdorners(_viewModel.BodyView, System.Windows.Visibility.Visible, System.Windows.Visibility.Hidden, System.Windows.Visibility.Hidden);
            ShowHideRotationButtons(System.Windows.Visibility.Visible);
            _viewModel.SelectedOperationMode = OperationMode.Select;
            UpdateUndoRedoButtonStatus();
        }
      private void btnReset_Click(object sender, RoutedEventArgs e)
      {
         ResetHumanBody();
      }

      private void btnZoomOut_Click(object sender, RoutedEventArgs e)
      {
         // Each zoom button moves the slider by 10; ResetHumanBody puts it back at 100.
         sldZoom.Value -= 10;
      }

      private void btnZoomIn_Click(object sender, RoutedEventArgs e)
      {
         sldZoom.Value += 10;
      }

      private void humanBody_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
      {
         // In pan mode the mouse is captured so move and up events keep arriving even when the
         // pointer leaves the image. The start point and the current translate offset are stored
         // for humanBody_MouseMove.
         if (_viewModel.SelectedOperationMode == OperationMode.Pan)
         {
            humanBody.CaptureMouse();
            // RenderTransform must be a TransformGroup that holds a TranslateTransform, and First
            // throws if there is none. The same lookup is repeated wherever the offset is read or
            // set.
            var translate = (TranslateTransform)((TransformGroup)humanBody.RenderTransform).Children.First(tr => tr is TranslateTransform);
            this._start = e.GetPosition(imageBorder);
            this._origin = new Point(translate.X, translate.Y);
         }
         else if (_viewModel.SelectedOperation == OperationMode.TypeText)
         {
            // With the text tool, a click places a new text annotation at the click point moved 4
            // pixels up and left: a click at (120, 80) puts it at (116, 76).
            var image = sender as Image;
            var textLocation = e.GetPosition(image);
            textLocation.Offset(-4, -4);
            AddTextAnnotationToHumanBody(image, _viewModel.BodyView, textLocation);
         }
      }

      private void AddTextAnnotationToHumanBody(Image image, HumanBodyView bodyView, Point textLocation, string textString = null)
      {

         // Both styles come from resources. ImageAnnotation.Create uses the overload with text
         // when textString is given, as when restoring saved text, and the empty one for a user
         // click.
         var itemStyle = FindResource("AnnotationStyle") as Style;
         var editorStyle = FindResource("AnnotationEditorStyle") as Style;
         ImageAnnotation imgAnn = null;
         if (textString != null)
            imgAnn = ImageAnnotation.Create(image, bodyView, textString, textLocation, itemStyle, editorStyle);
         else
            imgAnn = ImageAnnotation.Create(image, bodyView, textLocation, itemStyle, editorStyle);


         // Subscribing lets a later deletion, reported as IsDeleted, remove the annotation from
         // the view model and record an undo entry.
         imgAnn.PropertyChanged += imgAnn_PropertyChanged;
         // The per-view list is created on first use.
         if (!_viewModel.TextAnnotations.ContainsKey(bodyView))
            _viewModel.TextAnnotations[bodyView] = new List<ImageAnnotation>();

         _viewModel.TextAnnotations[bodyView].Add(imgAnn);
         // The entry records the inverse action: undoing this add means removing imgAnn, hence
         // OperationType.Remove.
         if (_undoAnnotations.ContainsKey(bodyView))
         {
            _undoAnnotations[bodyView].Push(new AnnotationDetails(OperationMode.TypeText, OperationType.Remove, imgAnn, null));
         }
         // The first main body part under the text point becomes its underlying part. It joins
         // AnnotatedBodyPart only when it is neither already assessed nor already annotated, so
         // the list gets no duplicates.
         var adorner = FindUnderlyingBodyParts(textLocation);
         if (adorner != null)
         {
            imgAnn.UnderlyingBodyPart = adorner;
            if (!_viewModel.ContainsBodyPart(_viewModel.AssessedBodyPart, adorner) && !_viewModel.ContainsBodyPart(_viewModel.AnnotatedBodyPart, adorner))
               _viewModel.AnnotatedBodyPart.Add(adorner);
         }
         UpdateUndoRedoButtonStatus();
      }

      void imgAnn_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         // Only deletion matters here. The annotation is removed from the current view's list and
         // an Add entry is pushed, so undo brings it back.
         if (e.PropertyName.Equals("IsDeleted"))
         {
            var annotation = sender as ImageAnnotation;
            if (_viewModel.TextAnnotations.ContainsKey(_viewModel.BodyView) && _viewModel.TextAnnotations[_viewModel.BodyView].Contains(annotation))
            {
               _viewModel.TextAnnotations[_viewModel.BodyView].Remove(annotation);
               _undoAnnotations[_viewModel.BodyView].Push(new AnnotationDetails(OperationMode.TypeText, OperationType.Add, annotation, null));
            }

            // The underlying part leaves AnnotatedBodyPart only when no remaining text annotation
            // in the current view still sits on it. The removal above happens first, so the
            // deleted annotation itself is not counted.
            if (_viewModel.AnnotatedBodyPart.Contains(annotation.UnderlyingBodyPart))
            {
               if (CanRemoveAnnotatedBodyPart(annotation.UnderlyingBodyPart))
               {
                  _viewModel.AnnotatedBodyPart.Remove(annotation.UnderlyingBodyPart);
               }
            }
            UpdateUndoRedoButtonStatus();
         }
      }

      private bool CanRemoveAnnotatedBodyPart(IAdorner underlyingBodyPart)
      {
         // True unless some text annotation of the current view references the part; a view with
         // no list yet also gives true.
         bool retValue = true;
         if (_viewModel.TextAnnotations.ContainsKey(_viewModel.BodyView))
         {
            foreach (var annotation in _viewModel.TextAnnotations[_viewModel.BodyView])
            {
               if (annotation.UnderlyingBodyPart == underlyingBodyPart)
               {
                  retValue = false;
                  break;
               }
            }
         }
         return retValue;
      }

      private void humanBody_MouseMove(object sender, MouseEventArgs e)
      {
         // Moves only while the pan capture is held. The offset is the stored origin plus the
         // total drag: start (100, 100), origin (0, 0) and pointer at (130, 90) give v = (-30, 10)
         // and translate (30, -10).
         if (humanBody.IsMouseCaptured)
         {
            var translate = (TranslateTransform)((TransformGroup)humanBody.RenderTransform).Children.First(tr => tr is TranslateTransform);
            Vector v = this._start - e.GetPosition(imageBorder);
            translate.X = this._origin.X - v.X;
            translate.Y = this._origin.Y - v.Y;
            humanBody.InvalidateVisual();
         }
      }

      private void humanBody_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
      {
         // Releasing capture ends any pan; the call has no effect when the image holds no capture.
         humanBody.ReleaseMouseCapture();
         humanBody.InvalidateVisual();
      }
        #endregion

        private void bodyPart_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var bodyPart = sender as IAdorner;
            // Only parts whose id text contains one of CanZoomBodyPart's words are zoomed to. The
            // translate moves the part's centre to the image centre: width 400 and a part at X
            // 300, 40 wide, put its centre at 320, so translate.X is 200 - 320 = -120.
            if (CanZoomBodyPart(bodyPart.BodyPartId.ToSafeString()))
            {
                TransformCenter = GetTransformCenter(bodyPart, humanBody);
                var translate = (TranslateTransform)((TransformGroup)humanBody.RenderTransform).Children.First(tr => tr is TranslateTransform);
                translate.X = humanBody.ActualWidth / 2 - (bodyPart.Location.X + bodyPart.Size.Width / 2);
                translate.Y = humanBody.ActualHeight / 2 - (bodyPart.Location.Y + bodyPart.Size.Height / 2);
                humanBody.InvalidateVisual();
                // GetZoomValue picks the slider value that fits the part, and the slider is set
                // after TransformCenter and the translate.
                double zoomValue = GetZoomValue(bodyPart, humanBody);
                sldZoom.Value = zoomValue;
            }

            // Clicking a part that has sub parts shows those of them that list the current view
            // and hides the rest. The casts expect every sub part to be a RectangleAdorner.
            if (bodyPart.HasSubBodyPart)
            {
                foreach (IAdorner subBodyPart in _subBodyParts)
                {
                    (subBodyPart as System.Windows.Documents.Adorner).Visibility = (subBodyPart as RectangleAdorner).BodyView.Contains(_viewModel.BodyView) ?
                        System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
            }
            // Highlight bookkeeping runs before the view model is told of the selection.
            ClearPreviousAssessedParts(bodyPart);
            ShowBodyAssessment(bodyPart);
        }

        /// <summary>
        /// Applies the opacity to every adorner in AllBodyParts with the same BodyPartId, so all
        /// copies of a part change together.
        /// </summary>
        private void SetOpacity(IAdorner bodyPartAdorner, double opacityValue)
        {
            (from b in _viewModel.AllBodyParts where b.BodyPartId == bodyPartAdorner.BodyPartId select b).ToArray().ForEach((o) => (o as System.Windows.Documents.Adorner).Opacity = opacityValue);
        }

        /// <summary>
        /// Hides every visible, unassessed part except those sharing the current part's id, leaving
        /// a single hover or focus highlight.
        /// </summary>
        private void SetOpacityToDefaultOfNonAssessedPart(IAdorner currentAdorner)
        {
            (from b in _viewModel.AllBodyParts where !b.IsAssessed && b.BodyPartId != currentAdorner.BodyPartId && (b as System.Windows.Documents.Adorner).Opacity > 0 select b)
                .ToArray().ForEach((o) => (o as System.Windows.Documents.Adorner).Opacity = 0);
        }

        private void ClearPreviousAssessedParts(IAdorner adorner)
        {
            // Three cases, checked in order. Clicking the focused unassessed part again hides its
            // highlight, a toggle. Clicking another part while an unassessed focused part is
            // visible hides the old one. With nothing focused, an unassessed part still at opacity
            // 0 gets 0.5.
            if (!adorner.IsAssessed
                && _focusedAdorner != null
                && _focusedAdorner == adorner
                && (_focusedAdorner as System.Windows.Documents.Adorner).Opacity > 0)
            {
                SetOpacity(_focusedAdorner, 0);
            }
            else if (_focusedAdorner != null
                && !_focusedAdorner.IsAssessed
                && _focusedAdorner != adorner
                && (_focusedAdorner as System.Windows.Documents.Adorner).Opacity > 0)
            {
                SetOpacity(_focusedAdorner, 0);
            }
            else if (!adorner.IsAssessed
                && _focusedAdorner == null
                && (adorner as System.Windows.Documents.Adorner).Opacity <= 0)
            {
                SetOpacity(adorner, 0.5);
            }
            // Afterwards every other unassessed highlight goes. The clicked part becomes the focus
            // only if it has no sub parts and is still visible, so a second click, which set it to
            // 0, clears the focus.
            SetOpacityToDefaultOfNonAssessedPart(adorner);
            _focusedAdorner = (!adorner.HasSubBodyPart && (adorner as System.Windows.Documents.Adorner).Opacity > 0) ? adorner : null;
            // Visible, unassessed sub parts are faded out after every click; assessed ones keep
            // their opacity.
            _subBodyParts.ForEach(o =>
            {
                if (!o.IsAssessed
                && (o as System.Windows.Documents.Adorner).Opacity > 0)
                {
                    (o as System.Windows.Documents.Adorner).Opacity = 0;
                }
            });
        }

        private bool CanZoomBodyPart(string bodyPart)
        {
            var canZoom = false;
            // Case-sensitive substring match on the id text: ids such as "LeftFoot" or
            // "RightThumb" zoom, "LeftLeg" does not.
            var zoomableBodyParts = new string[] { "Finger", "Thumb", "Wrist", "Toe", "Ankle", "Foot" };
            foreach (var part in zoomableBodyParts)
            {
                if (bodyPart.Contains(part))
                {
                    canZoom = true;
                    break;
                }
            }
            return canZoom;
        }

      private void bodyPart_MouseEnter(object sender, MouseEventArgs e)
      {
         // Hover shows a half-opacity highlight on every part sharing the id.
         SetOpacity(sender as IAdorner, 0.5);
      }

      private void bodyPart_MouseLeave(object sender, MouseEventArgs e)
      {
            var adorner = sender as IAdorner;
            // Leaving the focused part changes nothing. Leaving a part that shares the focused
            // part's id also keeps the highlight, since SetOpacity would change the focused copy
            // too. Otherwise an assessed part returns to 0.5 and an unassessed one to 0.
            if (adorner != _focusedAdorner)
            {
                if (_focusedAdorner != null
                    && _viewModel.AllBodyParts.Where(b => b.BodyPartId == _focusedAdorner.BodyPartId).ToArray().Contains(adorner))
                {
                    return;
                }

                if (adorner.IsAssessed)
                {
                    SetOpacity(adorner, 0.5);
                }
                else
                {
                    SetOpacity(adorner, 0);
                }
            }
      }

        private void btnFill_Checked(object sender, RoutedEventArgs e)
        {
            // Fill is stored as SelectedOperation, the tool within a mode, which is separate from
            // SelectedOperationMode.
            _viewModel.SelectedOperation = OperationMode.DrawingFill;
        }

        private void btnText_Checked(object sender, RoutedEventArgs e)
        {
            // With the text tool the whole-body drawing adorner is hidden, so clicks land on
            // humanBody and reach the text branch of humanBody_MouseLeftButtonDown.
            humanBody.Cursor = System.Windows.Input.Cursors.Pen;
            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].Visibility = Visibility.Hidden;
            _viewModel.SelectedOperation = OperationMode.TypeText;
        }

        private IAdorner FindUnderlyingBodyParts(Point textLocation)
        {
            IAdorner retValue = null;
            // Takes the first RectangleAdorner in layer order that lists the current view,
            // contains the point and has no sub parts. The result is null when none qualifies or
            // the layer returns no adorners.
            var adorners = AdornerLayer.GetAdornerLayer(humanBody).GetAdorners(humanBody);
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    IAdorner candidate = adorner as RectangleAdorner;
                    if (candidate != null
                        && (candidate as RectangleAdorner).BodyView.Contains(_viewModel.BodyView)
                        && candidate.Contains(textLocation)
                        && !candidate.HasSubBodyPart)
                    {
                        retValue = candidate;
                        break;
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Resets zoom and position of the human body image.
        /// </summary>
        public void ResetHumanBody()
        {
            // Zoom 100, a zero translate and a centred transform origin restore the starting view;
            // InvalidateVisual asks for a redraw.
            sldZoom.Value = 100;
            var translate = (TranslateTransform)((TransformGroup)humanBody.RenderTransform).Children.First(tr => tr is TranslateTransform);
            translate.X = 0;
            translate.Y = 0;
            TransformCenter = new Point(0.5, 0.5);
            humanBody.InvalidateVisual();
        }

        private void ShowHideAdorners(HumanBodyView bodyView, System.Windows.Visibility showBodyParts, System.Windows.Visibility showAnnotations, System.Windows.Visibility showBurntParts, bool? isTbsa = null)
        {
            var adorners = AdornerLayer.GetAdornerLayer(humanBody).GetAdorners(humanBody);
            // Order matters: ShowHideBurntParts runs last and hides every DrawingAdorner, so a
            // caller that wants the whole-body annotation adorner shown sets its Visibility
            // afterwards. A null isTbsa shows both burn sets.
            ShowHideBodyParts(bodyView, adorners, showBodyParts);
            ShowHideAnnotations(bodyView, adorners, showAnnotations);
            ShowHideBurntParts(bodyView, adorners, showBurntParts, isTbsa);
        }

        private void ShowHideBodyParts(HumanBodyView bodyView, System.Windows.Documents.Adorner[] adorners, System.Windows.Visibility visibile)
        {
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    // RectangleAdorner.BodyView holds several views; a part appears only in views
                    // it lists and is hidden elsewhere, whatever visibility was asked for.
                    if (adorner is RectangleAdorner)
                    {
                        if ((adorner as RectangleAdorner).BodyView.Contains(bodyView))
                        {
                            adorner.Visibility = visibile;
                        }
                        else
                        {
                            adorner.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                }
            }
        }

        private void ShowHideAnnotations(HumanBodyView bodyView, System.Windows.Documents.Adorner[] adorners, System.Windows.Visibility visibile)
        {
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    // Text adorners follow their own BodyView. The whole-body drawing adorner is
                    // matched by its AnnotationBody id and by being the given view's entry, so
                    // other views' drawing adorners are left as they are.
                    if (adorner is ImageAnnotationAdorner)
                    {
                        if ((adorner as ImageAnnotationAdorner).BodyView == bodyView)
                        {
                            adorner.Visibility = visibile;
                        }
                        else
                        {
                            adorner.Visibility = System.Windows.Visibility.Hidden;
                        }
                    }
                    else if (adorner is DrawingAdorner
                        && (adorner as DrawingAdorner).BodyPartId == HumanBodyPart.AnnotationBody
                        && adorner == _viewModel.WholeBodyAnnotationAdorner[bodyView])
                    {
                        adorner.Visibility = visibile;
                    }
                }
            }
        }

        private void ShowHideBurntParts(HumanBodyView bodyView, System.Windows.Documents.Adorner[] adorners, System.Windows.Visibility visibile, bool? isTbsa = null)
        {
            if (adorners != null)
            {
                foreach (var adorner in adorners)
                {
                    // First hides every burn region and every DrawingAdorner, TBSA and annotation
                    // ones alike. Then, only in burn mode with Visible asked for, it shows the
                    // given view's rule-of-nines regions (isTbsa null or false) and TBSA adorners
                    // (isTbsa null or true).
                    if (adorner is BurntBodyAreaAdorner || adorner is DrawingAdorner)
                    {
                        adorner.Visibility = System.Windows.Visibility.Hidden;
                    }
                }
            }
            if (_viewModel.SelectedOperationMode == OperationMode.BurnAssessment && visibile == System.Windows.Visibility.Visible)
            {
                if (!isTbsa.HasValue || !isTbsa.Value)
                {
                    if (_viewModel.BodyPartsForRuleOf9.ContainsKey(bodyView))
                    {
                        foreach (IAdorner adorner in _viewModel.BodyPartsForRuleOf9[bodyView])
                        {
                            (adorner as System.Windows.Documents.Adorner).Visibility = visibile;
                        }
                    }
                }
                if (!isTbsa.HasValue || isTbsa.Value)
                {
                    if (_viewModel.BodyPartsForTbsa.ContainsKey(bodyView))
                    {
                        foreach (IAdorner adorner in _viewModel.BodyPartsForTbsa[bodyView])
                        {
                            (adorner as System.Windows.Documents.Adorner).Visibility = visibile;
                        }
                    }
                }
            }
        }

        #region body part, silhouette changes
        /// <summary>
        /// Displays the image corresponding to view (front, back) and type of body
        /// </summary>
        private void DisplayImage()
        {
            // The image is one of the diagram paths that HumanBodyPartHelper.BodyImagePath lists,
            // loaded from the resources of the assembly that path names.
            string path = BodyImagePathFor(_viewModel.BodyType, _viewModel.BodyView, _viewModel.NemsisVersion >= 5);
            // BeginInit and EndInit bracket the UriSource assignment, as BitmapImage requires; the
            // pack URI names an application resource.
            BitmapImage bi = new BitmapImage();
            bi.BeginInit();
            bi.UriSource = new Uri("pack://application:,,," + path, UriKind.RelativeOrAbsolute);
            bi.EndInit();
            humanBody.Source = bi;
        }

        /// <summary>
        /// The diagram path of a body type and view: the type's folder (Girl is drawn as Infant),
        /// then its front, back, anterior or posterior picture, the "ems_new" one of the last two
        /// under NEMSIS 3.5. Names match without case and underscores ("MaleAnterior.png" and
        /// "male_anterior_ems_new.png"); a view with no picture of its own throws.
        /// </summary>
        private static string BodyImagePathFor(HumanBodyType bodyType, HumanBodyView bodyView, bool isNemsis35)
        {
            string folder = bodyType == HumanBodyType.Male ? "Male" : bodyType == HumanBodyType.Female ? "Female" : bodyType == HumanBodyType.Boy ? "Boy" : "Infant";
            string view = bodyView.ToString().ToLowerInvariant();
            if (isNemsis35 && (bodyView == HumanBodyView.Anterior || bodyView == HumanBodyView.Posterior))
            {
                // Example: Female and Posterior with the flag set give "femaleposterioremsnew",
                // which a "female_posterior_ems_new.png" key under /Female/ matches.
                view += "emsnew";
            }
            return HumanBodyPartHelper.BodyImagePath.Keys.First(k => k.Contains("/" + folder + "/")
                && System.IO.Path.GetFileNameWithoutExtension(k).Replace("_", string.Empty).ToLowerInvariant() == folder.ToLowerInvariant() + view);
        }

        private void btnFrontBack_Click(object sender, RoutedEventArgs e)
        {
            // The toggle alone decides: checked means Back, unchecked Front. BodyFrontBackView is
            // kept apart from BodyView because the burn tools index by it, while BodyView may be a
            // rotated view.
            _viewModel.BodyFrontBackView = (btnFrontBack.IsChecked == true) ? HumanBodyView.Back : HumanBodyView.Front;
            _viewModel.BodyView = _viewModel.BodyFrontBackView;
            OnBodyViewChanged();
        }

        private void btnUp_Click(object sender, RoutedEventArgs e)
        {
            // The rotation helpers map the current view to its neighbour, and the new view is
            // redisplayed with the current mode re-applied.
            _viewModel.BodyView = HumanBodyPartHelper.RotateImageToTop(_viewModel.BodyView);
            OnBodyViewChanged();
        }

        private void btnDown_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.BodyView = HumanBodyPartHelper.RotateImageToBottom(_viewModel.BodyView);
            OnBodyViewChanged();
        }

        private void btnRight_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.BodyView = HumanBodyPartHelper.RotateImageToRight(_viewModel.BodyView);
            OnBodyViewChanged();
        }

        private void btnLeft_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.BodyView = HumanBodyPartHelper.RotateImageToLeft(_viewModel.BodyView);
            OnBodyViewChanged();
        }
        #endregion

        #region Menubar and Toolbar Operations
        private void btnUndo_Click(object sender, RoutedEventArgs e)
        {
            // Undo acts on the stacks of the current mode and view. For burns, IsTotalBody picks
            // TBSA strokes or rule-of-nines degrees. Redo calls the same methods with the stacks
            // swapped, and other modes do nothing.
            switch (_viewModel.SelectedOperationMode)
            {
                case OperationMode.Annotation:
                    UndoRedoAnnotation(_undoAnnotations[_viewModel.BodyView], _redoAnnotations[_viewModel.BodyView]);
                    break;
                case OperationMode.BurnAssessment:
                    if ((_viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel).Assessment.IsTotalBody)
                    {
                        UndoRedoTbsaBurns(_undoBurns[_viewModel.BodyView], _redoBurns[_viewModel.BodyView]);
                    }
                    else
                    {
                        UndoRedoRuleOf9Burns(_undoRuleOf9Burns[_viewModel.BodyView], _redoRuleOf9Burns[_viewModel.BodyView]);
                    }
                    break;
            }
            UpdateUndoRedoButtonStatus();
        }

        private void btnRedo_Click(object sender, RoutedEventArgs e)
        {
            switch (_viewModel.SelectedOperationMode)
            {
                case OperationMode.Annotation:
                    UndoRedoAnnotation(_redoAnnotations[_viewModel.BodyView], _undoAnnotations[_viewModel.BodyView]);
                    break;
                case OperationMode.BurnAssessment:
                    if ((_viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel).Assessment.IsTotalBody)
                    {
                        UndoRedoTbsaBurns(_redoBurns[_viewModel.BodyView], _undoBurns[_viewModel.BodyView]);
                    }
                    else
                    {
                        UndoRedoRuleOf9Burns(_redoRuleOf9Burns[_viewModel.BodyView], _undoRuleOf9Burns[_viewModel.BodyView]);
                    }
                    break;
            }
            UpdateUndoRedoButtonStatus();
        }

        private void UpdateUndoRedoButtonStatus()
        {
            // Each button is enabled only while its stack is non-empty; Select, None and Pan
            // disable both. Modes without a case leave the buttons as they were.
            switch (_viewModel.SelectedOperationMode)
            {
                case OperationMode.Annotation:
                    btnUndo.IsEnabled = _undoAnnotations[_viewModel.BodyView].Count > 0;
                    btnRedo.IsEnabled = _redoAnnotations[_viewModel.BodyView].Count > 0;
                    break;
                case OperationMode.BurnAssessment:
                    if ((_viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel).Assessment.IsTotalBody)
                    {
                        btnUndo.IsEnabled = _undoBurns[_viewModel.BodyView].Count > 0;
                        btnRedo.IsEnabled = _redoBurns[_viewModel.BodyView].Count > 0;
                    }
                    else
                    {
                        btnUndo.IsEnabled = _undoRuleOf9Burns[_viewModel.BodyView].Count > 0;
                        btnRedo.IsEnabled = _redoRuleOf9Burns[_viewModel.BodyView].Count > 0;
                    }
                    break;
                case OperationMode.Select:
                case OperationMode.None:
                    btnUndo.IsEnabled = false;
                    btnRedo.IsEnabled = false;
                    break;
                case OperationMode.Pan:
                    btnUndo.IsEnabled = false;
                    btnRedo.IsEnabled = false;
                    break;
            }
        }

        private void AnnotationAdded(DrawingAdorner bodyPart, StrokeCollection strokes, UIElement[] children)
        {
            // Drawing callbacks store the stroke collection they receive as the state to restore.
            // Ink added on the whole-body adorner is recorded as Remove and erased ink as Add.
            _undoAnnotations[_viewModel.BodyView].Push(new AnnotationDetails(OperationMode.Stroke, OperationType.Remove, strokes, children));
            UpdateUndoRedoButtonStatus();
        }

        private void AnnotationErased(DrawingAdorner bodyPart, StrokeCollection strokes, UIElement[] children)
        {
            _undoAnnotations[_viewModel.BodyView].Push(new AnnotationDetails(OperationMode.Stroke, OperationType.Add, strokes, children));
            UpdateUndoRedoButtonStatus();
        }

        private void ShapeAdded(DrawingAdorner bodyPart, StrokeCollection strokes, UIElement[] children)
        {
            // Shape entries also carry the child elements, so undo can give back the filled
            // polygons through SetChildren.
            _undoAnnotations[_viewModel.BodyView].Push(new AnnotationDetails(OperationMode.Shape, OperationType.Remove, strokes, children));
            UpdateUndoRedoButtonStatus();
        }

        private void ShapeErased(DrawingAdorner bodyPart, StrokeCollection strokes, UIElement[] children)
        {
            _undoAnnotations[_viewModel.BodyView].Push(new AnnotationDetails(OperationMode.Shape, OperationType.Add, strokes, children));
            UpdateUndoRedoButtonStatus();
        }

        private void UndoRedoAnnotation(Stack<AnnotationDetails> undoStack, Stack<AnnotationDetails> redoStack)
        {
            if (undoStack.Count > 0)
            {
                var details = undoStack.Pop();
                var fillShape = _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView];
                // If a popped stroke or shape entry holds as many strokes as the adorner now
                // shows, it is taken to describe the current state. It moves to the other stack
                // with its type inverted, and the next entry is popped instead. This happens only
                // while another entry remains.
                if (details.Operation != OperationMode.TypeText && fillShape.BurnStrokes.Count == (details.Object as StrokeCollection).Count)
                {
                    if (undoStack.Count > 0)
                    {
                        if (details.TypeOfOperation == OperationType.Add)
                        {
                            redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Remove, details.Object,
                                                                 details.Children));
                        }
                        else if (details.TypeOfOperation == OperationType.Remove)
                        {
                            redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Add, details.Object,
                                                                 details.Children));
                        }
                        details = undoStack.Pop();
                    }
                }
                if (details != null)
                {
                    // Applying an entry pushes its inverse onto the other stack. Text entries show
                    // or hide the ImageAnnotation and add it to or remove it from the view's list.
                    // Stroke and shape entries set the stored strokes on the adorner, and shape
                    // entries also set the children.
                    switch (details.Operation)
                    {
                        case OperationMode.TypeText:
                            switch (details.TypeOfOperation)
                            {
                                case OperationType.Add:
                                    redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Remove, details.Object, details.Children));
                                    _viewModel.TextAnnotations[_viewModel.BodyView].Add(details.Object as ImageAnnotation);
                                    (details.Object as ImageAnnotation).ShowHide(Visibility.Visible);
                                    break;
                                case OperationType.Remove:
                                    redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Add, details.Object, details.Children));
                                    _viewModel.TextAnnotations[_viewModel.BodyView].Remove(details.Object as ImageAnnotation);
                                    (details.Object as ImageAnnotation).ShowHide(Visibility.Hidden);
                                    break;
                            }
                            break;
                        case OperationMode.Stroke:
                            switch (details.TypeOfOperation)
                            {
                                case OperationType.Add:
                                    redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Remove,
                                                                         details.Object, details.Children));
                                    fillShape.BurnStrokes = details.Object as StrokeCollection;
                                    break;
                                case OperationType.Remove:
                                    redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Add,
                                                                         details.Object, details.Children));
                                    fillShape.BurnStrokes = details.Object as StrokeCollection;
                                    break;
                            }
                            break;
                        case OperationMode.Shape:
                            switch (details.TypeOfOperation)
                            {
                                case OperationType.Add:
                                    redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Remove,
                                                                         details.Object, details.Children));
                                    fillShape.BurnStrokes = details.Object as StrokeCollection;
                                    fillShape.SetChildren(details.Children as UIElementCollection);
                                    break;
                                case OperationType.Remove:
                                    redoStack.Push(new AnnotationDetails(details.Operation, OperationType.Add, details.Object, details.Children));
                                    fillShape.BurnStrokes = details.Object as StrokeCollection;
                                    fillShape.SetChildren(details.Children as UIElementCollection);
                                    break;
                            }
                            break;
                    }
                }
            }
        }

        private void BurnStrokeAdded(DrawingAdorner bodyPart, StrokeCollection strokes, UIElement[] children)
        {
            // TBSA callbacks store the region adorner together with its strokes, so undo restores
            // strokes on the right body region.
            _undoBurns[_viewModel.BodyView].Push(new BurnDetails(OperationMode.BurnAssessment, OperationType.Remove, bodyPart, strokes));
            UpdateUndoRedoButtonStatus();
        }

        private void BurnStrokeErased(DrawingAdorner bodyPart, StrokeCollection strokes, UIElement[] children)
        {
            _undoBurns[_viewModel.BodyView].Push(new BurnDetails(OperationMode.BurnAssessment, OperationType.Add, bodyPart, strokes));
            UpdateUndoRedoButtonStatus();
        }

        private void UndoRedoTbsaBurns(Stack<BurnDetails> undoStack, Stack<BurnDetails> redoStack)
        {
            if (undoStack.Count > 0)
            {
                var details = undoStack.Pop();
                // Same test as for annotations: an entry whose stroke count equals the region's
                // current count moves, inverted, to the other stack, and the next entry is popped
                // if any remains. The chosen entry then sets the region's BurnStrokes to its
                // stored collection.
                if (details.BodyPart.BurnStrokes.Count == (details.Object as StrokeCollection).Count)
                {
                    if (undoStack.Count > 0)
                    {
                        if (details.TypeOfOperation == OperationType.Add)
                        {
                            redoStack.Push(new BurnDetails(details.Operation, OperationType.Remove, details.BodyPart, details.Object));
                        }
                        else if (details.TypeOfOperation == OperationType.Remove)
                        {
                            redoStack.Push(new BurnDetails(details.Operation, OperationType.Add, details.BodyPart, details.Object));
                        }
                        details = undoStack.Pop();
                    }
                }
                if (details != null && details.Operation == OperationMode.BurnAssessment)
                {
                    switch (details.TypeOfOperation)
                    {
                        case OperationType.Add:
                            redoStack.Push(new BurnDetails(details.Operation, OperationType.Remove,
                                                                 details.BodyPart, details.Object));
                            details.BodyPart.BurnStrokes = details.Object as StrokeCollection;
                            break;
                        case OperationType.Remove:
                            redoStack.Push(new BurnDetails(details.Operation, OperationType.Add,
                                                                 details.BodyPart, details.Object));
                            details.BodyPart.BurnStrokes = details.Object as StrokeCollection;
                            break;
                    }
                }
            }
        }

        private void UndoRedoRuleOf9Burns(Stack<RuleOf9BurnDetails> undoStack, Stack<RuleOf9BurnDetails> redoStack)
        {
            if (undoStack.Count > 0)
            {
                RuleOf9BurnDetails details = undoStack.Pop();
                if (details != null)
                {
                    // The region's current degree goes onto the other stack before the stored one
                    // is set. Example: a region at First clicked to Third pushed (region, First).
                    // Undo pushes (region, Third) and sets First, and redo pushes (region, First)
                    // and sets Third.
                    redoStack.Push(new RuleOf9BurnDetails(details.BodyPart, details.BodyPart.BurnDegree));
                    details.BodyPart.SetBurnDegree(details.BurnDegree);
                }
            }
        }

        private void btnBlowupWindow_Click(object sender, RoutedEventArgs e)
        {
            // The panel event is raised first, whether the window is being expanded or collapsed.
            Rightpanelcollapsed(this, e);
            if ((sender as System.Windows.Controls.Primitives.ToggleButton).IsChecked.Value)
            {
                var translate = (TranslateTransform)((TransformGroup)humanBody.RenderTransform).Children.First(tr => tr is TranslateTransform);
                translate.X = 0;
                // Expanded: no horizontal offset and, except in the hand views, a downward shift
                // of a quarter of the image height; a Source 800 high gives Y = 200. Collapsing
                // resets zoom and position.
                if (!(_viewModel.BodyView == HumanBodyView.LeftHand || _viewModel.BodyView == HumanBodyView.RightHand))
                {
                    translate.Y = (humanBody.Source.Height / 100) * 25;
                }
                humanBody.InvalidateVisual();
            }
            else
            {
                ResetHumanBody();
            }
        }
        #endregion

        private byte[] SaveImage(OperationMode operationMode, HumanBodyView bodyView)
        {
            byte[] image = null;
            // The output is the size of the vbHuman viewbox. The plain diagram is loaded from
            // GetFileName's path, which is named after the body type and view.
            Size vbSize = new Size(vbHuman.ActualWidth, vbHuman.ActualHeight);
            BitmapImage biHuman;
            string Filename = GetFileName(bodyView);
            GetHumanBody(vbSize, out biHuman, Filename);
            if (operationMode == OperationMode.Annotation)
            {
                // Annotation capture first shows the view's text adorners and then, after
                // ShowHideAdorners has hidden it, the drawing adorner. Burn capture sets its own
                // visibility in GetBurnImage.
                ShowHideAdorners(bodyView, Visibility.Hidden, Visibility.Visible, Visibility.Hidden);
                _viewModel.WholeBodyAnnotationAdorner[bodyView].Visibility = Visibility.Visible;
                image = GetAnnotationImage(bodyView, biHuman, vbSize);
            }
            if (operationMode == OperationMode.BurnAssessment)
            {
                image = GetBurnImage(bodyView, biHuman, vbSize);
            }
            // Null for any mode other than Annotation and BurnAssessment.
            return image;
        }

        private byte[] GetAnnotationImage(HumanBodyView bodyView, BitmapImage biHuman, Size size)
        {
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            // Layers are drawn in order onto one DrawingVisual: the diagram stretched to the
            // viewbox, then the whole-body ink, then each text annotation.
            drawingContext.DrawImage(biHuman, new Rect(0, 0, vbHuman.ActualWidth, vbHuman.ActualHeight));
            var Adorner = _viewModel.WholeBodyAnnotationAdorner[bodyView];
            // The ink is rendered to a PNG file and loaded back as a BitmapImage. Factor -10 makes
            // that bitmap 10 pixels taller than the adorner's bounds, and its content is drawn 5
            // pixels down.
            CreateBitmapFromVisual(Adorner, @"Capture\AnnotationImage_" + bodyView.ToString() + ".png",-10, new Point(0, 5));
            BitmapImage biAnnotation = new BitmapImage();
            biAnnotation.BeginInit();
            biAnnotation.UriSource = new Uri(@"Capture\AnnotationImage_" + bodyView.ToString() + ".png", UriKind.RelativeOrAbsolute);
            biAnnotation.EndInit();
            drawingContext.DrawImage(biAnnotation, new Rect(0, 0, vbHuman.ActualWidth, vbHuman.ActualHeight));
            if (_viewModel.TextAnnotations.ContainsKey(bodyView))
            {
                var textAnnotations = _viewModel.TextAnnotations[bodyView];
                for (int i = 0; i < textAnnotations.Count; i++)
                {
                    // Each text adorner becomes its own file, named by list position, and is drawn
                    // at a fixed offset from the centred image. A 600x900 viewbox and a 400x800
                    // image give (100 + 11, 33.3 + 21).
                    GetImageData(textAnnotations[i].ImageAdorner, @"Capture\TextImage" + i.ToString() + "_" + bodyView.ToString() + ".png", vbHuman);
                    BitmapImage biText = new BitmapImage();
                    biText.BeginInit();
                    biText.UriSource = new Uri(@"Capture\TextImage" + i.ToString() + "_" + bodyView.ToString() + ".png", UriKind.RelativeOrAbsolute);
                    biText.EndInit();
                    drawingContext.DrawImage(biText, new Rect((vbHuman.ActualWidth - humanBody.ActualWidth) / 2 + 11, (vbHuman.ActualHeight - humanBody.ActualHeight) / 3 + 21, biText.Width, biText.Height));
                }
            }
            drawingContext.Close();
            // The merged visual is rendered once more and returned as PNG bytes; CreateImage also
            // writes it to the named file.
            return CreateImage(drawingVisual, size, @"Capture\MergedAnnotationImage_" + bodyView.ToString() + ".bmp");
        }

        private byte[] GetBurnImage(HumanBodyView bodyView, BitmapImage biHuman, Size size)
        {
            // Both burn sets get their visibility from IsTotalBody first, so only the active
            // method's regions render.
            bool isTbsa = (_viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel).Assessment.IsTotalBody;
            foreach (IAdorner adorner in _viewModel.BodyPartsForTbsa[bodyView])
            {
                (adorner as System.Windows.Documents.Adorner).Visibility = isTbsa ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
            foreach (IAdorner adorner in _viewModel.BodyPartsForRuleOf9[bodyView])
            {
                (adorner as System.Windows.Documents.Adorner).Visibility = !isTbsa ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
            }
            var drawingVisual = new DrawingVisual();
            var drawingContext = drawingVisual.RenderOpen();
            drawingContext.DrawImage(biHuman, new Rect(0, 0, vbHuman.ActualWidth, vbHuman.ActualHeight));
                List<IAdorner> annotations = null;
                if (isTbsa)
                {
                    annotations = _viewModel.BodyPartsForTbsa[bodyView];
                }
                else
                {
                    annotations = _viewModel.BodyPartsForRuleOf9[bodyView];
                }
                // Each region of the active method is rendered to its own file and drawn at an
                // offset built as for the text annotations, here with +10.5 and +22.
                for (int i = 0; i < annotations.Count; i++)
                {
                    GetImageData(annotations[i] as System.Windows.Documents.Adorner, @"Capture\BurnImage" + i.ToString() + "_" + bodyView.ToString() + ".png", vbHuman);
                    BitmapImage biText = new BitmapImage();
                    biText.BeginInit();
                    biText.UriSource = new Uri(@"Capture\BurnImage" + i.ToString() + "_" + bodyView.ToString() + ".png", UriKind.RelativeOrAbsolute);
                    biText.EndInit();
                    drawingContext.DrawImage(biText, new Rect((vbHuman.ActualWidth - humanBody.ActualWidth) / 2 + 10.5, (vbHuman.ActualHeight - humanBody.ActualHeight) / 3 + 22, biText.Width, biText.Height));
                }
            drawingContext.Close();
            return CreateImage(drawingVisual, size, @"Capture\MergedBurnImage_" + bodyView.ToString() + ".png");
        }

        private void GetHumanBody(Size size, out BitmapImage biHuman, string filename)
        {
            biHuman = new BitmapImage();
            biHuman.BeginInit();
            // The file name is resolved as a component resource of the pelsaZo assembly through
            // the pack URI.
            biHuman.UriSource = new Uri("pack://application:,,,/pelsaZo;Component/" + filename, UriKind.RelativeOrAbsolute);
            biHuman.EndInit();
        }

        /// <summary>
        /// Static lock around CreateImage's file writes, so every instance of the control
        /// serialises on the same object.
        /// </summary>
        private static readonly object fileLock = new object();
        private void CreateBitmapFromVisual(Visual target, string filename, int factor = 0, Point startPoint = default(Point))
        {
            // Bounds cover the visual and its descendants. Drawing a VisualBrush of the target
            // into a rectangle at startPoint shifts the content inside the bitmap: bounds 400x800,
            // factor -10 and start (0, 5) give a 400x810 bitmap with content from y = 5.
            Rect bounds = VisualTreeHelper.GetDescendantBounds(target);

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)bounds.Width, (int)bounds.Height - factor, 96.0, 96.0, PixelFormats.Pbgra32);

            DrawingVisual dv = new DrawingVisual();
            using (DrawingContext ctx = dv.RenderOpen())
            {
                VisualBrush vb = new VisualBrush(target);
               ctx.DrawRectangle(vb, null, new Rect(startPoint, bounds.Size));
            }

            rtb.Render(dv);

            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();
            pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
            // File.Create overwrites any existing file, so each capture replaces the previous file
            // of the same name.
            using (System.IO.Stream fs = File.Create(filename))
            {
               pngEncoder.Save(fs);
            }
        }

        public void GetImageData(FrameworkElement element, string path, Visual target = null)
        {
            Size size;
            // Size comes from the element's ActualWidth and ActualHeight or, when a target is
            // given, from the target's descendant bounds truncated to whole units.
            if (target == null)
            {
                size = new Size(element.ActualWidth, element.ActualHeight);
            }
            else
            {
                Rect bounds = VisualTreeHelper.GetDescendantBounds(target);
                size = new Size((int)bounds.Width, (int)bounds.Height);
            }
            // Each dimension is moved halfway toward humanBody's size: an element 600 wide over a
            // 400-wide image gives 600 + (400 - 600) / 2 = 500.
            Size updatedSize = new Size(size.Width + (humanBody.ActualWidth - size.Width) / 2, size.Height + (humanBody.ActualHeight - size.Height) / 2);
            CreateImage(element, updatedSize, path);
        }

        private byte[] CreateImage(Visual drawingVisual, Size size, string fileName)
        {
            // Width and height are rounded up to whole pixels for the 96 DPI bitmap.
            var saveBmp = new RenderTargetBitmap((int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height), 96d, 96d, PixelFormats.Pbgra32);
            saveBmp.Render(drawingVisual);

            //Save image as bytes
            lock (fileLock)
            {
                // A second encoder is built for the byte array because a BitmapEncoder can be
                // saved only once. The file and the returned bytes hold the same PNG.
                using (FileStream destStream = new FileStream(fileName, FileMode.Create))
                {
                    var encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(saveBmp));
                    encoder.Save(destStream);
                    using (var ms = new MemoryStream())
                    {
                        encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(saveBmp));
                        encoder.Save(ms);
                        return ms.ToArray();
                    }
                }
            }
        }

        private string GetFileName(HumanBodyView bodyView)
        {
            // Male and Front, for example, give Capture\Male_Front.png; GetHumanBody resolves that
            // path among the assembly's resources.
            return @"Capture\" + _viewModel.BodyType.ToString() + "_" + bodyView.ToString() + ".png";
        }

        private void ResetTransformations()
        {
            // Invokes btnReset through its automation peer, which raises Click as a user click
            // would, so btnReset_Click resets zoom and position.
            var peer = new ButtonAutomationPeer(btnReset);
            IInvokeProvider invokeProv = peer.GetPattern(PatternInterface.Invoke) as IInvokeProvider;
            invokeProv.Invoke();
        }
		#region Coordinates/Transformations calculation
		
		private double GetZoomValue(IAdorner child, Image parent)
        {
            double retValue = 0;
            // Each scale says how many times the part fits into the image along one axis, and the
            // smaller one times 100 is used. An image 400x800 and a part 40x50 give 16 by height
            // and 10 by width, so 1000.
            double heightScale = parent.ActualHeight / child.Size.Height;
            double widthScale = parent.ActualWidth / child.Size.Width;
            if (heightScale < widthScale)
            {
                retValue = (heightScale * 100);
            }
            else
            {
                retValue = (widthScale * 100);
            }
            return retValue;
        }

        private Point GetTransformCenter(IAdorner child, Image parent)
        {
            // The part's centre as a fraction of the image size, rounded to two places: centre
            // (320, 200) in a 400x800 image gives (0.8, 0.25).
            var pointX = Math.Round(((child.Location.X + child.Size.Width / 2) / parent.ActualWidth), 2);
            var pointY = Math.Round(((child.Location.Y + child.Size.Height / 2) / parent.ActualHeight), 2);
            var point = new Point(pointX, pointY);
            return point;
        }
		#endregion
        #region Burn Assessment Events
        private void btnBurnPencil_Clicked(object sender, RoutedEventArgs e)
        {
            popBurnDegrees.IsOpen = true;
        }

        private void btnBurnPencil_Checked(object sender, RoutedEventArgs e)
        {
            BurnDegree_Checked(sender, e);
        }

       private void BurnDegree_Checked(object sender, RoutedEventArgs e)
      {
         // Sets the chosen degree on every TBSA drawing adorner of the front/back view, so strokes
         // drawn next carry it. First is used when no degree radio is checked.
         _viewModel.SelectedOperation = OperationMode.Burn;
         popBurnDegrees.IsOpen = false;
         foreach (DrawingAdorner tbsaBodyPart in _viewModel.BodyPartsForTbsa[_viewModel.BodyFrontBackView])
         {
            if (rdbFirstDegree.IsChecked == true)
            {
               tbsaBodyPart.SetBurnDegree(BurnDegree.First);
            }
            else if (rdbSecondDegree.IsChecked == true)
            {
               tbsaBodyPart.SetBurnDegree(BurnDegree.Second);
            }
            else if (rdbThirdDegree.IsChecked == true)
            {
               tbsaBodyPart.SetBurnDegree(BurnDegree.Third);
            }
            else
            {
               //By default first degree
               tbsaBodyPart.SetBurnDegree(BurnDegree.First);
            }
         }
      }

      private void btnBurnEraser_Clicked(object sender, RoutedEventArgs e)
      {
         SecondarySurveyBurnAssessmentViewModel burnViewModel = (DataContext as SecondarySurveyViewModel).GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel;
         // The eraser-size popup opens only for TBSA; rule-of-nines regions are erased one at a
         // time by clicking them.
         if (burnViewModel.Assessment.IsTotalBody)
         {
            popBurnEraser.IsOpen = true;
         }
      }

      private void btnBurnEraser_Checked(object sender, RoutedEventArgs e)
      {
         rdbBurnEraser_Click(sender, e);
      }

      private void rdbBurnEraser_Click(object sender, RoutedEventArgs e)
      {
         // Every TBSA adorner of the current front/back view gets the chosen EraserSize as an int;
         // Small is used when none is checked.
         _viewModel.SelectedOperation = OperationMode.BurnEraser;
         popBurnEraser.IsOpen = false;
         foreach (DrawingAdorner tbsaBodyPart in _viewModel.BodyPartsForTbsa[_viewModel.BodyFrontBackView])
         {
            if (rdbSmall.IsChecked == true)
            {
               tbsaBodyPart.SetBurnEraser((int)EraserSize.Small);
            }
            else if (rdbMedium.IsChecked == true)
            {
               tbsaBodyPart.SetBurnEraser((int)EraserSize.Medium);
            }
            else if (rdbLarge.IsChecked == true)
            {
               tbsaBodyPart.SetBurnEraser((int)EraserSize.Large);
            }
            else if (rdbExtraLarge.IsChecked == true)
            {
               tbsaBodyPart.SetBurnEraser((int)EraserSize.ExtraLarge);
            }
            else
            {
               //By default small eraser
               tbsaBodyPart.SetBurnEraser((int)EraserSize.Small);
            }
         }
      }

      /// <summary>
      /// Called when table value for burn assessment is changed.
      /// </summary>
      /// <param name="isTbsa"></param>
      public void OnBurnAssessmentTypeChanged(bool isTbsa)
      {
         // Switches which burn set of the current front/back view is shown: TBSA adorners for
         // true, rule-of-nines regions for false.
         foreach (IAdorner adorner in _viewModel.BodyPartsForTbsa[_viewModel.BodyFrontBackView])
         {
            (adorner as System.Windows.Documents.Adorner).Visibility = isTbsa ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
         }
         foreach (IAdorner adorner in _viewModel.BodyPartsForRuleOf9[_viewModel.BodyFrontBackView])
         {
            (adorner as System.Windows.Documents.Adorner).Visibility = !isTbsa ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
         }
      }
      #endregion Burn Assessment

        #region Annotation Image Operations
        /// <summary>
        /// On Pencil button click, opens the pencil options.
        /// </summary>
        private void btnPencil_Click(object sender, RoutedEventArgs e)
        {
            popPencilType.IsOpen = true;
        }

        private void btnPencil_Checked(object sender, RoutedEventArgs e)
        {
            rdbPencilType_Click(sender, e);
        }

        private void rdbPencilType_Click(object sender, RoutedEventArgs e)
        {
            SetPencilType();
        }

        private void SetPencilType()
        {
            // Shows the current view's drawing adorner, sets whether the pencil draws enclosed
            // shapes, and re-applies the stored _color.
            _viewModel.SelectedOperation = OperationMode.Pencil;
            popPencilType.IsOpen = false;
            var Adorner = _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView];
            Adorner.Visibility = System.Windows.Visibility.Visible;
            Adorner.IsEnclosedShapePencil = rdbEnclosedShape.IsChecked.Value;
            Adorner.SetAnnotationColor(_color);
        }

        private void btnPencilSize_Checked(object sender, RoutedEventArgs e)
        {
            rdbPencilSize_Click(sender, e);
        }

        private void btnPencilSize_Click(object sender, RoutedEventArgs e)
        {
            popPencilSize.IsOpen = true;
            _viewModel.SelectedOperation = OperationMode.Pencil;
        }

        private void rdbPencilSize_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectedOperation = OperationMode.Pencil;
            popPencilSize.IsOpen = false;
            var drawingAdorner = _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView];
            // Pencil width reuses the EraserSize values, and Small is the fallback.
            var pencil = EraserSize.Small;
            if (rdbSmallPencil.IsChecked == true)
                pencil = EraserSize.Small;
            else if (rdbMediumPencil.IsChecked == true)
                pencil = EraserSize.Medium;
            else if (rdbLargePencil.IsChecked == true)
                pencil = EraserSize.Large;
            else if (rdbExtraLargePencil.IsChecked == true)
                pencil = EraserSize.ExtraLarge;
            else
                pencil = EraserSize.Small;

            drawingAdorner.SetPencilSize((int)pencil);
        }

        private void btnEraser_Click(object sender, RoutedEventArgs e)
        {
            popEraser.IsOpen = true;
            // Every text annotation of the current view is put into eraser mode too, so the eraser
            // acts on text as well as ink.
            _viewModel.SelectedOperation = OperationMode.Eraser;
            if (_viewModel.TextAnnotations.ContainsKey(_viewModel.BodyView))
            {
                foreach (var textAnnotation in _viewModel.TextAnnotations[_viewModel.BodyView])
                {
                    textAnnotation.SelectedOperation = TextOperationMode.Eraser;
                }
            }
            var Adorner = _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView];
            Adorner.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnEraser_Checked(object sender, RoutedEventArgs e)
        {
            rdbEraser_Click(sender, e);
        }

        private void rdbEraser_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectedOperation = OperationMode.Eraser;
            popEraser.IsOpen = false;
            // Small stays when no size radio is checked.
            var burnEraser = EraserSize.Small;
            if (rdbSmallEraser.IsChecked == true)
                burnEraser = EraserSize.Small;
            else if (rdbMediumEraser.IsChecked == true)
                burnEraser = EraserSize.Medium;
            else if (rdbLargeEraser.IsChecked == true)
                burnEraser = EraserSize.Large;
            else if (rdbExtraLargeEraser.IsChecked == true)
                burnEraser = EraserSize.ExtraLarge;

            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].SetBurnEraser((int)burnEraser);
        }

        private void btnPicker_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].Visibility = Visibility.Visible;
            popColorPicker.IsOpen = true;
        }

        private void btnPicker_Checked(object sender, RoutedEventArgs e)
        {
            rdbColor_Click(sender, e);
        }

        private void rdbColor_Click(object sender, RoutedEventArgs e)
        {
            _viewModel.SelectedOperation = OperationMode.ColorPicker;
            popColorPicker.IsOpen = false;
            // Red is the default when no colour radio is checked. The colour goes to the current
            // view's drawing adorner and stays in _color for SetPencilType.
            _color = System.Windows.Media.Colors.Red; // By default red
            if (rdbRed.IsChecked == true)
            {
                _color = System.Windows.Media.Colors.Red;
            }
            else if (rdbGreen.IsChecked == true)
            {
                _color = System.Windows.Media.Colors.Green;
            }
            else if (rdbBlue.IsChecked == true)
            {
                _color = System.Windows.Media.Colors.Blue;
            }
            else if (rdbYellow.IsChecked == true)
            {
                _color = System.Windows.Media.Colors.Yellow;
            }
            else if (rdbBlack.IsChecked == true)
            {
                _color = System.Windows.Media.Colors.Black;
            }
            else if (rdbWhite.IsChecked == true)
            {
                _color = System.Windows.Media.Colors.White;
            }
            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].SetAnnotationColor(_color);
        }

        private void btnFill_Click(object sender, RoutedEventArgs e)
        {
            // Shows the drawing adorner and switches it to fill; btnFill_Checked records the tool.
            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].Visibility = Visibility.Visible;
            _viewModel.WholeBodyAnnotationAdorner[_viewModel.BodyView].SetFill();
        }
        #endregion Annotation Image Operations

        private void OnBodyViewChanged()
        {
            // After any view change the image is reloaded and the current mode re-applied, which
            // redoes adorner visibility for the new view and refreshes undo/redo for its stacks.
            DisplayImage();
            switch (_viewModel.SelectedOperationMode)
            {
                case OperationMode.Pan:
                    OnPanOperation();
                    break;
                case OperationMode.Select:
                case OperationMode.None:
                    OnSelectOperation();
                    break;
                case OperationMode.Annotation:
                    OnAnnotateOperation();
                    break;
                case OperationMode.BurnAssessment:
                    OnBurnOperation();
                    break;
            }
        }

        private void OnBodyTypeChanged(HumanBodyType bodyType, bool clearExistingAssessment = true)
        {
            // Steps: store the type, optionally clear data, clear history, remove all adorners,
            // reset to Front, rebuild adorners and show the image. Last it runs the front/back
            // handler, which with the toggle unchecked sets BodyView to Front and re-applies the
            // mode. Loaded passes false to keep restored data.
            _viewModel.BodyType = bodyType;
            if (clearExistingAssessment)
            {
                ClearAllAssessments();
            }
            ClearAllUndoRedoLists();
            RemoveExistingBodyAdorners();
            _viewModel.BodyFrontBackView = HumanBodyView.Front;
            btnFrontBack.IsChecked = false;
            CreateHumanBodyParts();
            DisplayImage();
            btnFrontBack_Click(null, null);
        }

        private void RemoveExistingBodyAdorners()
        {
            // Every adorner on humanBody's layer is removed, then the view-model maps keyed by
            // view are emptied, so the rebuild can Add fresh entries without duplicate-key
            // exceptions.
            var bodyAdornerLayer = AdornerLayer.GetAdornerLayer(humanBody);
            bodyAdornerLayer.GetAdorners(humanBody).ForEach(bodyAdorner =>
            {
                bodyAdornerLayer.Remove(bodyAdorner);
            });
            _viewModel.WholeBodyAnnotationAdorner.Clear();
            _viewModel.BodyPartsForRuleOf9.Clear();
            _viewModel.BodyPartsForTbsa.Clear();
        }

        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            // Clear wipes only what the current mode edits; Pan clears nothing.
            switch (_viewModel.SelectedOperationMode)
            {
                case OperationMode.Select:
                case OperationMode.None:
                    ClearBodyAssessments();
                    break;
                case OperationMode.Annotation:
                    ClearAllAnnotations();
                    break;
                case OperationMode.BurnAssessment:
                    ClearBurnAssessment();
                    break;
                case OperationMode.Pan:
                    break;
            }
        }

        private void ClearAllAssessments()
        {
            ClearBodyAssessments();
            ClearAllAnnotations();
            ClearBurnAssessment();
        }

        private void ClearBodyAssessments()
        {
            // Runs the per-view clearing for every HumanBodyView value.
            foreach (HumanBodyView bodyView in Enum.GetValues(typeof(HumanBodyView)))
            {
                ClearBodyAssessments(bodyView);
            }
        }

        private void ClearAllAnnotations()
        {
            foreach (HumanBodyView bodyView in Enum.GetValues(typeof(HumanBodyView)))
            {
                ClearAllAnnotations(bodyView);
            }
        }

        private void ClearBurnAssessment()
        {
            // Burn data is cleared for Front and Back, the only views that have burn stacks.
            ClearBurnAssessment(HumanBodyView.Front);
            ClearBurnAssessment(HumanBodyView.Back);
        }

        private void ClearBodyAssessments(HumanBodyView bodyView)
        {
            // Empties the assessment view model's list and current assessment. It then un-marks
            // and clears every adorner sharing an id with an assessed part, and finally empties
            // AssessedBodyPart.
            var assessmentVm = _viewModel.GetViewModel(SecondarySurveyVm.BodyPartAssessment) as SecondarySurveyAssessmentViewModel;
            assessmentVm.Assessments.Clear();
            if (assessmentVm.CurrentAssessment != null)
            {
                assessmentVm.CurrentAssessment.Assessment.Clear();
                assessmentVm.CurrentFindings = null;
                assessmentVm.CurrentAssessment = null;
            }

            foreach (IAdorner adorner in _viewModel.AssessedBodyPart)
            {
                (from b in _viewModel.AllBodyParts where b.BodyPartId == adorner.BodyPartId select b).ToArray().ForEach((o) =>
                {
                    o.IsAssessed = false;
                    o.Clear();
                });
            }
            _viewModel.AssessedBodyPart.Clear();
        }

        private void ClearAllAnnotations(HumanBodyView bodyView)
        {
            // Deletes the view's text annotations, clears its drawing adorner when one exists, and
            // drops its history so undo cannot bring cleared items back.
            ClearTextAnnotations(bodyView);
            if (_viewModel.WholeBodyAnnotationAdorner.ContainsKey(bodyView))
            {
                _viewModel.WholeBodyAnnotationAdorner[bodyView].Clear();
            }
            ClearUndoRedoAnnotationLists(bodyView);
        }

        private void ClearTextAnnotations(HumanBodyView bodyView)
        {
            if (_viewModel.TextAnnotations.ContainsKey(bodyView))
            {
                // Each ImageAnnotation's Delete runs before the list is cleared. AnnotatedBodyPart
                // is emptied as a whole, not per view.
                for (int i = 0; i < _viewModel.TextAnnotations[bodyView].Count; i++)
                {
                    _viewModel.TextAnnotations[bodyView][i].Delete();
                }
                _viewModel.TextAnnotations[bodyView].Clear();
            }
            _viewModel.AnnotatedBodyPart.Clear();
        }

        private void ClearBurnAssessment(HumanBodyView bodyView)
        {
            (_viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel).ClearBurnCalculation();
            ClearUndoRedoBurnsLists(bodyView);
        }

        private void ClearAllUndoRedoLists()
        {
            // Annotation history is cleared for every view and burn history for Front and Back;
            // views without stacks are skipped by the guards below.
            foreach (HumanBodyView bodyView in Enum.GetValues(typeof(HumanBodyView)))
            {
                ClearUndoRedoAnnotationLists(bodyView);
            }
            ClearUndoRedoBurnsLists(HumanBodyView.Front);
            ClearUndoRedoBurnsLists(HumanBodyView.Back);
        }

        private void ClearUndoRedoAnnotationLists(HumanBodyView bodyView)
        {
            // The ContainsKey guards let this run before Loaded has created the stacks, as during
            // the first OnBodyTypeChanged.
            if (_undoAnnotations.ContainsKey(bodyView))
            {
                _undoAnnotations[bodyView].Clear();
            }
            if (_redoAnnotations.ContainsKey(bodyView))
            {
                _redoAnnotations[bodyView].Clear();
            }
        }

        private void ClearUndoRedoBurnsLists(HumanBodyView bodyView)
        {
            if (_undoBurns.ContainsKey(bodyView))
            {
                _undoBurns[bodyView].Clear();
            }
            if (_redoBurns.ContainsKey(bodyView))
            {
                _redoBurns[bodyView].Clear();
            }
            if (_undoRuleOf9Burns.ContainsKey(bodyView))
            {
                _undoRuleOf9Burns[bodyView].Clear();
            }
            if (_redoRuleOf9Burns.ContainsKey(bodyView))
            {
                _redoRuleOf9Burns[bodyView].Clear();
            }
        }

        #region Body Type Op Events
        private void btnBody_Click(object sender, RoutedEventArgs e)
        {
            popBody.IsOpen = true;
        }

        private void rdbBoy_Checked(object sender, RoutedEventArgs e)
        {
            // Child and Infant can't be chosen by hand. Unless the type is already current, a
            // mismatch message appears and ResetBodyTypeSelection re-checks the current type's
            // radio. That re-check raises the other radio's Checked handler, which finds the type
            // unchanged and does nothing.
            popBody.IsOpen = false;
            if (_viewModel.BodyType != HumanBodyType.Child)
            {
                MessageBoxWindow dialogViewer = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, StringsResource.AgeBodyTypeMismatch, false, "", "", "", "");
                dialogViewer.ShowMessageWindow();
                ResetBodyTypeSelection(_viewModel.BodyType);
            }
        }

        private void rdbFemale_Checked(object sender, RoutedEventArgs e)
        {
            popBody.IsOpen = false;
            // Male to Female needs a Yes in the confirmation; the change sets IsGenderChanged and
            // rebuilds with existing assessments cleared. From Infant or Child the change is
            // refused with a message. From any other type it happens without asking.
            if (_viewModel.BodyType != HumanBodyType.Female)
            {
                if (_viewModel.BodyType == HumanBodyType.Male)
                {
                    MessageBoxWindow dialogViewer = new MessageBoxWindow(StringsResource.GenderChangeConfirmation, Framework.Services.Interfaces.CustomDialogButton.YesNo, StringsResource.Ok, StringsResource.Cancel, StringsResource.GenderChangeFemale, false, "", "", "", "");
                    if (dialogViewer.ShowMessageWindow() == Framework.Services.Interfaces.CustomDialogResult.Yes)
                    {
                        _viewModel.IsGenderChanged = true;
                        OnBodyTypeChanged(HumanBodyType.Female);
                    }
                    else
                    {
                        ResetBodyTypeSelection(_viewModel.BodyType);
                    }
                }
                else if (_viewModel.BodyType == HumanBodyType.Infant || _viewModel.BodyType == HumanBodyType.Child)
                {
                    MessageBoxWindow dialogViewer = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, StringsResource.AgeBodyTypeMismatch, false, "", "", "", "");
                    dialogViewer.ShowMessageWindow();
                    ResetBodyTypeSelection(_viewModel.BodyType);
                }
                else
                {
                    OnBodyTypeChanged(HumanBodyType.Female);
                }
            }
        }

        private void rdbInfant_Checked(object sender, RoutedEventArgs e)
        {
            popBody.IsOpen = false;
            if (_viewModel.BodyType != HumanBodyType.Infant)
            {
                MessageBoxWindow dialogViewer = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, StringsResource.AgeBodyTypeMismatch, false, "", "", "", "");
                dialogViewer.ShowMessageWindow();
                ResetBodyTypeSelection(_viewModel.BodyType);
            }
        }

        private void rdbMale_Checked(object sender, RoutedEventArgs e)
        {
            popBody.IsOpen = false;
            if (_viewModel.BodyType != HumanBodyType.Male)
            {
                // Mirror of rdbFemale_Checked: Female to Male needs confirmation, Infant or Child
                // is refused, and any other type changes directly.
                if (_viewModel.BodyType == HumanBodyType.Female)
                {
                    MessageBoxWindow dialogViewer = new MessageBoxWindow(StringsResource.GenderChangeConfirmation, Framework.Services.Interfaces.CustomDialogButton.YesNo, StringsResource.Ok, StringsResource.Cancel, StringsResource.GenderChangeMale, false, "", "", "", "");
                    if (dialogViewer.ShowMessageWindow() == Framework.Services.Interfaces.CustomDialogResult.Yes)
                    {
                        _viewModel.IsGenderChanged = true;
                        OnBodyTypeChanged(HumanBodyType.Male);
                    }
                    else
                    {
                        ResetBodyTypeSelection(_viewModel.BodyType);
                    }
                }
                else if (_viewModel.BodyType == HumanBodyType.Infant || _viewModel.BodyType == HumanBodyType.Child)
                {
                    MessageBoxWindow dialogViewer = new MessageBoxWindow(StringsResource.Information, Framework.Services.Interfaces.CustomDialogButton.Ok, StringsResource.Ok, StringsResource.Cancel, StringsResource.AgeBodyTypeMismatch, false, "", "", "", "");
                    dialogViewer.ShowMessageWindow();
                    ResetBodyTypeSelection(_viewModel.BodyType);
                }
                else
                {
                    OnBodyTypeChanged(HumanBodyType.Male);
                }
            }
        }

        private void ResetBodyTypeSelection(HumanBodyType bodyType)
        {
            // A type with no case leaves the radios as they are.
            switch (bodyType)
            {
                case HumanBodyType.Male:
                    rdbMale.IsChecked = true;
                    break;
                case HumanBodyType.Female:
                    rdbFemale.IsChecked = true;
                    break;
                case HumanBodyType.Child:
                    rdbBoy.IsChecked = true;
                    break;
                case HumanBodyType.Infant:
                    rdbInfant.IsChecked = true;
                    break;
            }
        }
        #endregion 

        private void CreateHumanBodyParts()
        {
            // Body-part and burn adorners are built once, with Front as the view argument, while
            // one whole-body annotation adorner is built for each HumanBodyView.
            CreateBodyPartsUsingAdorner(_viewModel.BodyType, HumanBodyView.Front);
            foreach (HumanBodyView bodyView in Enum.GetValues(typeof(HumanBodyView)))
            {
                CreateAnnoatationBody(bodyView);
            }
            // Bindings set on humanBody then resolve against this control, whose PropertyChanged
            // reports TransformCenter.
            humanBody.DataContext = this;
        }

        private void CreateBodyPartsUsingAdorner(HumanBodyType bodyType, HumanBodyView bodyView)
        {
            // The flag is true when NemsisVersion is at least 5 and is passed on to the helper's
            // builders.
            bool isNemsis35 = _viewModel.NemsisVersion >= 5;
            // Sub parts are created before main parts, and rule-of-nines regions for Front and
            // Back before the TBSA adorners. Each builder adds its adorners to humanBody's layer.
            CreateSubBodyParts(bodyType, bodyView, isNemsis35);
            CreateMainBodyParts(bodyType, bodyView, isNemsis35);
            CreateMainBodyPartsForBurnAssessment(bodyType, HumanBodyView.Front);
            CreateMainBodyPartsForBurnAssessment(bodyType, HumanBodyView.Back);
            CreateBurnAssessmentBodyParts(bodyType, HumanBodyView.Front);
            CreateBurnAssessmentBodyParts(bodyType, HumanBodyView.Back);
        }

        #region Assessment Body Part
        private void CreateMainBodyParts(HumanBodyType bodyType, HumanBodyView bodyView, bool isNemsis35)
        {
            var bodyAdorner = AdornerLayer.GetAdornerLayer(humanBody);
            // Each main part is wired for hover and click highlighting, added to the layer and
            // recorded in AllBodyParts, which SetOpacity and the clearing code search by id.
            var bodyParts = HumanBodyPartHelper.CreateMainBodyParts(humanBody, bodyType, bodyView, isNemsis35);
            foreach (var part in bodyParts)
            {
                part.MouseEnter += bodyPart_MouseEnter;
                part.MouseLeave += bodyPart_MouseLeave;
                part.MouseLeftButtonDown += bodyPart_MouseLeftButtonDown;
                bodyAdorner.Add(part);
                _viewModel.AllBodyParts.Add(part as IAdorner);
            }
        }
        #endregion

        #region Burn Assessment Body Part
        private void CreateBurnAssessmentBodyParts(HumanBodyType bodyType, HumanBodyView bodyView)
        {
            var bodyAdorner = AdornerLayer.GetAdornerLayer(humanBody);
            // Each TBSA adorner reports back through delegates: a changed area recomputes totals
            // over all TBSA adorners, and drawn or erased strokes push undo entries. The list is
            // stored under the view with Dictionary.Add, which throws if the view is already
            // present.
            var burnBodyParts = HumanBodyPartHelper.CreateBodyPartsForTbsa(humanBody, bodyType, bodyView);
            foreach (var part in burnBodyParts)
            {
                var burnPartAdorner = part as System.Windows.Documents.Adorner;
                (burnPartAdorner as DrawingAdorner).UpdateBurnAssessment = () =>
                {
                    UpdateBurnAssessment(_viewModel.BodyPartsForTbsa);
                };
                (burnPartAdorner as DrawingAdorner).StrokeAdded = (bodyPart, strokes, children) =>
                {
                    BurnStrokeAdded(bodyPart, strokes, children);
                };
                (burnPartAdorner as DrawingAdorner).StrokeErased = (bodyPart, strokes, children) =>
                {
                    BurnStrokeErased(bodyPart, strokes, children);
                };
                bodyAdorner.Add(burnPartAdorner);
            }
            _viewModel.BodyPartsForTbsa.Add(bodyView, burnBodyParts);
        }

        private System.Windows.Documents.Adorner CreateAnnoatationBody(HumanBodyView bodyView)
        {
            var bodyAdorner = AdornerLayer.GetAdornerLayer(humanBody);
            // The whole-body adorner covers humanBody: it is placed at the image's visual offset
            // and sized to its current ActualWidth and ActualHeight, which are zero before the
            // image is laid out.
            var annotationAdorner = new DrawingAdorner(humanBody, HumanBodyPart.AnnotationBody, (Point)VisualTreeHelper.GetOffset(humanBody), new Size(humanBody.ActualWidth, humanBody.ActualHeight));
            annotationAdorner.IsAnterior = true;
            // The four drawing callbacks push undo entries for ink and shapes on the current
            // view's annotation stack.
            _viewModel.WholeBodyAnnotationAdorner.Add(bodyView, annotationAdorner);
            (annotationAdorner as DrawingAdorner).StrokeAdded = (bodyPart, strokes, children) =>
            {
                AnnotationAdded(bodyPart, strokes, children);
            };
            (annotationAdorner as DrawingAdorner).StrokeErased = (bodyPart, strokes, children) =>
            {
                AnnotationErased(bodyPart, strokes, children);
            };
            (annotationAdorner as DrawingAdorner).ShapeAdded = (bodyPart, strokes, children) =>
            {
                ShapeAdded(bodyPart, strokes, children);
            };
            (annotationAdorner as DrawingAdorner).ShapeErased = (bodyPart, strokes, children) =>
            {
                ShapeErased(bodyPart, strokes, children);
            };
            bodyAdorner.Add(annotationAdorner);
            return annotationAdorner;
        }

        #endregion

        private void CreateSubBodyParts(HumanBodyType bodyType, HumanBodyView bodyView, bool isNemsis35)
        {
            var bodyAdorner = AdornerLayer.GetAdornerLayer(humanBody);
            // Sub parts get no mouse handlers here; they are only kept in _subBodyParts and
            // AllBodyParts.
            var bodyParts = HumanBodyPartHelper.CreateSubBodyParts(humanBody, bodyType, bodyView, isNemsis35);
            foreach (var part in bodyParts)
            {
                bodyAdorner.Add(part);
                _subBodyParts.Add(part as IAdorner);
                _viewModel.AllBodyParts.Add(part as IAdorner);
            }
        }

        private void CreateMainBodyPartsForBurnAssessment(HumanBodyType bodyType, HumanBodyView bodyView)
        {
            var bodyAdorner = AdornerLayer.GetAdornerLayer(humanBody);
            // Rule-of-nines regions recompute totals through their own delegate, and their clicks
            // record undo entries in burn_MouseLeftButtonDown.
            var burnBodyParts = HumanBodyPartHelper.CreateBodyPartsForRuleOf9(humanBody, bodyType, bodyView);
            foreach (var part in burnBodyParts)
            {
                var burnPartAdorner = part as System.Windows.Documents.Adorner;
                (burnPartAdorner as BurntBodyAreaAdorner).UpdateBurnAssessment = () =>
                {
                    UpdateBurnAssessment(_viewModel.BodyPartsForRuleOf9);
                };
                burnPartAdorner.MouseLeftButtonDown += burn_MouseLeftButtonDown;
                bodyAdorner.Add(burnPartAdorner);
            }
            _viewModel.BodyPartsForRuleOf9.Add(bodyView, burnBodyParts);
        }

        /// <summary>
        /// Occurs when left mouse down on human body for burn assessment operation 
        /// </summary>
        private void burn_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The region's degree before the click is pushed first, whatever the tool, so undo can
            // restore it. With the burn tool the checked degree is applied, First by default; with
            // the burn eraser, SetBurnEraser is called on the region.
            _undoRuleOf9Burns[_viewModel.BodyView].Push(new RuleOf9BurnDetails(sender as BurntBodyAreaAdorner, (sender as BurntBodyAreaAdorner).BurnDegree));
            if (_viewModel.SelectedOperation == OperationMode.Burn)
            {
                BurnDegree burnDegree = BurnDegree.First;
                if (rdbFirstDegree.IsChecked == true)
                {
                    burnDegree = BurnDegree.First;
                }
                else if (rdbSecondDegree.IsChecked == true)
                {
                    burnDegree = BurnDegree.Second;
                }
                else if (rdbThirdDegree.IsChecked == true)
                {
                    burnDegree = BurnDegree.Third;
                }
                (sender as BurntBodyAreaAdorner).SetBurnDegree(burnDegree);
            }
            else if (_viewModel.SelectedOperation == OperationMode.BurnEraser)
            {
                (sender as BurntBodyAreaAdorner).SetBurnEraser();
            }
            UpdateUndoRedoButtonStatus();
        }

        private void UpdateBurnAssessment(Dictionary<HumanBodyView, List<IAdorner>> bodyPartsForBurnAssessment)
        {
            SecondarySurveyBurnAssessmentViewModel burnVm = _viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel;
            // Totals are rebuilt from zero on every change. Each region's first, second and third
            // degree percentages are summed over every view in the given map. TBSA is reset to the
            // sum of the three running totals after each region, so it ends equal to their total.
            ResetBurnAssessment(burnVm);
            foreach (var view in bodyPartsForBurnAssessment.Keys)
            {
                foreach (IBurntBodyAreaAdorner adorner in bodyPartsForBurnAssessment[view])
                {
                    if (adorner != null)
                    {
                        burnVm.Assessment.FirstDegree = burnVm.Assessment.FirstDegree + adorner.FirstDegreePercentage;
                        burnVm.Assessment.SecondDegree = burnVm.Assessment.SecondDegree + adorner.SecondDegreePercentage;
                        burnVm.Assessment.ThirdDegree = burnVm.Assessment.ThirdDegree + adorner.ThirdDegreePercentage;
                        burnVm.Assessment.TBSA = burnVm.Assessment.FirstDegree + burnVm.Assessment.SecondDegree + burnVm.Assessment.ThirdDegree;
                        BurntArea bodyArea = null;
                        // Each listed id maps to one BurntBodyArea, whose Anterior or Posterior
                        // share then grows by the region's BodyPercentage. Ids not listed leave
                        // bodyArea null and count only toward the degree totals.
                        switch (adorner.BodyPartId)
                        {
                            // Regions carry the ids their builders give them: FullHead, Chest... (TBSA)
                            // and HEAD, CHEST... (rule of nines).
                            case HumanBodyPart.Head:
                            case HumanBodyPart.FullHead:
                            case HumanBodyPart.HEAD:
                                bodyArea = GetBodyArea(BurntBodyArea.Face);
                                break;
                            case HumanBodyPart.Chest:
                            case HumanBodyPart.Abdomen:
                            case HumanBodyPart.BackTorso:
                            case HumanBodyPart.CHEST:
                            case HumanBodyPart.BURNLOWERABDOMEN:
                            case HumanBodyPart.BURNUPPERBACK:
                                bodyArea = GetBodyArea(BurntBodyArea.Torso);
                                break;
                            case HumanBodyPart.Pelvis:
                            case HumanBodyPart.MaleGenitalia:
                            case HumanBodyPart.BURNPERINAEUM:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperLeg);
                                break;
                            case HumanBodyPart.LeftUpperLeg:
                            case HumanBodyPart.LeftLeg:
                            case HumanBodyPart.RightLeg:
                            case HumanBodyPart.LEFTLEG:
                            case HumanBodyPart.RIGHTLEG:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperLeg);
                                break;
                            case HumanBodyPart.LeftLowerLeg:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperLeg);
                                break;
                            case HumanBodyPart.LeftFoot:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperLeg);
                                break;
                            case HumanBodyPart.LeftLowerLeg2:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperLeg);
                                break;
                            case HumanBodyPart.LeftUpperArm:
                            case HumanBodyPart.LeftArm:
                            case HumanBodyPart.RightArm:
                            case HumanBodyPart.LEFTARM:
                            case HumanBodyPart.RIGHTARM:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperExtremities);
                                break;
                            case HumanBodyPart.LeftLowerArm:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperExtremities);
                                break;
                            case HumanBodyPart.LeftHand:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperExtremities);
                                break;
                            case HumanBodyPart.RightHand:
                                bodyArea = GetBodyArea(BurntBodyArea.UpperExtremities);
                                break;
                        }
                        // Example: a CHEST region with IsAnterior and BodyPercentage 4.5 adds 4.5
                        // to the Torso entry's Anterior; the same region with IsAnterior false
                        // would add to Posterior.
                        if (bodyArea != null && adorner.IsAnterior)
                        {
                            bodyArea.Anterior = bodyArea.Anterior + adorner.BodyPercentage;
                        }
                        else if (bodyArea != null)
                        {
                            bodyArea.Posterior = bodyArea.Posterior + adorner.BodyPercentage;
                        }
                    }
                }
            }
            // BodyBurned counts second and third degree only, truncated toward zero: 12.7 + 3.6 =
            // 16.3 gives 16.
            burnVm.BodyBurned = (int)(burnVm.Assessment.SecondDegree + burnVm.Assessment.ThirdDegree);
        }

        private void ResetBurnAssessment(SecondarySurveyBurnAssessmentViewModel burnVm)
        {
            // Every area's anterior and posterior share and the four totals are zeroed, so
            // UpdateBurnAssessment can sum again without carrying old values.
            foreach (var bodyArea in burnVm.Assessment.BodyAnteriorPosterior)
            {
                bodyArea.Anterior = 0;
                bodyArea.Posterior = 0;
            }
            burnVm.Assessment.TBSA = 0;
            burnVm.Assessment.FirstDegree = 0;
            burnVm.Assessment.SecondDegree = 0;
            burnVm.Assessment.ThirdDegree = 0;
        }

        private BurntArea GetBodyArea(BurntBodyArea burntBodyArea)
        {
            // The first area whose BodyPart equals the requested one, or null when the assessment
            // lists none, in which case the caller adds nothing to a region.
            BurntArea returnValue = null;
            SecondarySurveyBurnAssessmentViewModel burnVm = _viewModel.GetViewModel(SecondarySurveyVm.BSA) as SecondarySurveyBurnAssessmentViewModel;
            foreach (var bodyArea in burnVm.Assessment.BodyAnteriorPosterior)
            {
                if (bodyArea.BodyPart == burntBodyArea)
                {
                    returnValue = bodyArea;
                    break;
                }
            }
            return returnValue;
        }
    }
}
