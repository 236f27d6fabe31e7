/*
 * Registers factory lambdas in a Funq container for the application's controllers, the popups they
 * open, and some of the services, gateways and connection objects those controllers need.
 * RegisterDependencies is the only entry point. It calls sixteen private helpers, and each helper
 * adds one group of registrations. No object is built while registering: each lambda runs only
 * when the container is asked for its type. An entry is keyed by service type plus the types of
 * any runtime arguments, which is why ChartController has three separate entries. Each constructor
 * dependency is either resolved at once with Resolve or passed as a deferred delegate from
 * LazyResolve, so controllers that need each other, or need data known only later, can be built on
 * demand.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.ServiceProcess;
using System.Windows.Forms;
using pelsaZo.Application.Controllers;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.ViewModels;
using pelsaZo.Application.Views;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Data.Repositories;
using pelsaZo.Database;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.RESTService;
using pelsaZo.Wrappers;
using pelsaZo.emsWebApi.gateway;
using Funq;

namespace pelsaZo.Application.Services
{
  /// <summary>
  /// Holds no fields. All of its work is the set of Register calls it makes on the container handed
  /// to RegisterDependencies.
  /// </summary>
  public class ControllerRegistrar : IRegistrar
  {
    /// <summary>
    /// Must run before anything resolves these types from the container. Every registration is a
    /// lambda, so a factory that needs a type from another helper looks it up only when the factory
    /// runs, not while registering. For that reason the helper calls below can run in any order
    /// relative to each other.
    /// </summary>
    public void RegisterDependencies(Container container)
    {
      // Puts ConnectionManagerConfiguration and ConnectionManagerSQLite in the container. Many
      // factories below resolve ConnectionManagerSQLite eagerly, so it must resolve before any of
      // them can be built.
      RegisterConnectionController(container);
      // Registers GatewayController, which later factories resolve directly:
      // ApplicationController, LoginController, PatientRecordController and every ChartController
      // variant.
      RegisterCommunications(container);
      // ApplicationController takes LoginController eagerly. LoginController, registered in the
      // call after next, takes ApplicationController only through a LazyResolve delegate. That
      // delegate keeps the two factories from invoking each other without end.
      RegisterApplicationController(container);
      // Registers splash, progress bar and upload status controllers. The signature, close-chart,
      // patient-record and chart factories take ProgressBarController and
      // ChartUploadStatusController as deferred delegates rather than instances.
      RegisterMiscelleneousControllerDependencies(container);
      // Registers the login, alternate login, service setting and online authentication
      // controllers that ApplicationController resolves eagerly.
      RegisterLoginController(container);
      // Registers home screen controllers. HomeController resolves the dispatch, support, admin,
      // unit settings and patient-record controllers eagerly, so all of those factories run
      // whenever HomeController's does.
      RegisterHomeControllerDependencies(container);
      // Registers signature, vitals sub-controllers and several chart sections. It also registers
      // the connection objects again, plus AuditController and the NFIRS gateway and services that
      // chart factories depend on.
      RegisterChartControllerDependencies(container);
      // Registers the three ChartController entries: parameterless, keyed by DispatchDetails, and
      // keyed by ChartDetails. All three pass the same long positional argument list.
      RegisterChartControllers(container);
      // Registers toolbox, vitals, times, notepad, EKG and similar popup controllers. Most are
      // parameterised by the ChartDetails of the chart in use.
      RegisterChartControllersPopupControllers(container);
      // Registers the PMHX search and medication-search controllers, and the section controller
      // that receives both as delegates.
      RegisterPmhxController(container);
      // Registers dispatch section controllers and the NFIRSUpdateService entry. NFIRSController,
      // registered with the chart dependencies, resolves that entry when it is built.
      RegisterDispatchSectionControllers(container);
      // Registers ProtocolController and CBDefaultController. Both are parameterised by
      // ChartDetails and taken by ChartController as delegates.
      RegisterProtocolCbDefaultControllers(container);
      // Registers secondary survey sections: drains and tubes, obstetrics, skin, extremities,
      // injury assessment and the standard layout row controller.
      RegisterSecondaryControllers(container);
      // Registers the meds and IV section and its row popups. Part of that group is keyed by
      // Dictionary<string, TableRow>.
      RegisterMedsIvControllers(container);
      // Registers patient information, billing, scene, ACN, follow-up and complaint sections
      // together with their row popups.
      RegisterPatientsDetailsRelatedControllers(container);
      // Registers the labs section, its enzymes popup, and the immunization and physician popups
      // used by the other-patient-info section.
      RegisterLabsEnzymeControllers(container);
    
    }


    /// <summary>
    /// Registers controllers opened from within a chart. Most are registered with a ChartDetails
    /// argument, so a caller gets them as a Func&lt;ChartDetails, T&gt; delegate and supplies the
    /// chart when the popup opens. PrintPreviewController, NarrativeController and
    /// CustomElementsController take no runtime argument.
    /// </summary>
    private static void RegisterChartControllersPopupControllers(Container container)
    {
      // The lambda parameter chartDetails is the runtime argument handed to the resolving
      // delegate; every other constructor argument comes from the container. VitalController is
      // passed as a LazyResolve delegate rather than an instance, so building a toolbox does not
      // build a vitals controller until the toolbox calls that delegate with a ChartDetails.
      container.Register<ToolboxController, ChartDetails>(
        (c, chartDetails) =>
        new ToolboxController(c.Resolve<ConnectionManagerSQLite>(), chartDetails,
                              c.Resolve<ILookupService>(), c.Resolve<ToolboxViewModel>(),
                              c.Resolve<IToolboxService>(),
                              c.Resolve<IMessageBoxService>(), c.LazyResolve<VitalController, ChartDetails>()
                              , c.Resolve<IMessenger>(), c.Resolve<IMetadataProvider>(), c.Resolve<IChartService>(), c.Resolve<IPatientInformationService>(), c.Resolve<GatewayController>()));

      // Takes two runtime arguments, bound in the same order as the generic arguments: x is the
      // ChartDetails and y the IView. A call of the delegate with (chart, view) therefore reaches
      // the constructor as (vitals factory, activity log service, chart, view, messenger, message
      // box). ChartController receives this entry as Func<ChartDetails, IView,
      // ActivityLogController>.
      container.Register<ActivityLogController, ChartDetails, IView>((c, x, y) =>
                         new ActivityLogController(c.LazyResolve<VitalController,
                                                     ChartDetails>(), c.Resolve<IActivityLogService>(), x,
                                                   y, c.Resolve<Framework.Messaging.IMessenger>(), c.Resolve<IMessageBoxService>()));

      // The chart x arrives as the runtime argument. Five child controllers arrive as delegates:
      // the standard layout and IABP factories take one TableRow, while the pain quality, pain
      // scale and pediatric trauma factories take a TableRow[] that the vitals code supplies
      // itself. Toolbox, activity log, quick action, protocol and chart factories all hold
      // Func<ChartDetails, VitalController> delegates that point at this entry.
      container.Register<VitalController, ChartDetails>((c, x) => new VitalController(c.Resolve<VitalsViewModel>(),
                                                        c.LazyResolve
                                                        <StandardLayoutController, TableRow>(),
                                                        c.Resolve<IMessageBoxService>(),
                                                        c.Resolve<IVitalService>(),
                                                        c.Resolve<ILookupService>(),
                                                        c.Resolve<IStandardLayoutService>(),
                                                        c.LazyResolve
                                                        <PainQualityController, TableRow[]>(),
                                                        c.LazyResolve
                                                        <PainScaleController, TableRow[]>(),
                                                        c.LazyResolve
                                                        <PediatricTraumaScoreController,
                                                        TableRow[]>(),
                                                        c.LazyResolve
                                                        <IabpMaintenanceController, TableRow>(),
                                                        x, c.Resolve<AuditController>(), c.LazyResolve<SedationController, ChartDetails>(),c.LazyResolve<StrokeScaleScoresViewModel>(), c.Resolve<INeuroService>()));
      
      // The generic order is ChartDetails then TableRow, so x is the chart and y the row; the
      // constructor receives x in third position and y in fifth. Reordering the generic arguments
      // changes the Func type that the three ChartController factories request, so both places
      // have to change together.
      container.Register<TimesController, ChartDetails, TableRow>(
            (c, x, y) => new TimesController(c.Resolve<TimesViewModel>(),
                                             c.Resolve<IMessageBoxService>(),
                                             x, c.Resolve<IChartService>(), y, c.Resolve<AuditController>(),
                                             c.Resolve<ILookupService>(), c.Resolve<IMessenger>()));
      
      // Has no runtime argument, so both Resolve<PrintPreviewController>() and a parameterless
      // LazyResolve reach this entry. The chart and patient-record factories hold it only as a
      // deferred delegate.
      container.Register(
        c => new PrintPreviewController(c.Resolve<PrintPreviewViewModel>(),
                                        c.Resolve<ConnectionManagerSQLite>(),
                                        c.Resolve<GatewayController>()
                                        ));

      // NotepadViewModel is passed as a LazyResolve delegate, so the view model is created only
      // when the notepad controller invokes it, not when the controller is built.
      container.Register<NotepadController, ChartDetails>(
        (c, chartDetails) =>
        new NotepadController(c.LazyResolve<NotepadViewModel>(), c.Resolve<INotepadService>(), chartDetails, c.Resolve<ILookupService>()));

      // All three EKG view models are resolved eagerly when this factory runs. The chart x comes
      // from the caller, and the audit controller comes from the container.
      container.Register<EKGImportController, ChartDetails>((c, x) => new EKGImportController(c.Resolve<EkgCasesViewModel>(),
                                                           c.Resolve<EkgEventViewModel>(),
                                                           c.Resolve<EkgReportsViewModel>(),
                                                           c.Resolve<IMessageBoxService>(),
                                                           c.Resolve<IActivityLogService>(),
                                                           x, c.Resolve<AuditController>()));

      // Needs only container services and no runtime argument. Chart factories receive it as a
      // parameterless deferred delegate.
      container.Register(c => new NarrativeController(c.Resolve<INarrativeService>(),
                                                      c.Resolve<ILookupService>()));
      // Built the same way as the narrative controller, with its own custom-elements service and
      // the shared lookup service.
      container.Register(c => new CustomElementsController(c.Resolve<ICustomElementsService>(),
                                                           c.Resolve<ILookupService>()));
    }

    /// <summary>
    /// Registers signature controllers, vitals sub-controllers and several chart sections. It also
    /// registers the database connection objects, AuditController, and the NFIRS gateway, service,
    /// address service and controller. Many factories in other helpers resolve AuditController
    /// eagerly, and the chart factories resolve the NFIRS controller lazily.
    /// </summary>
    private static void RegisterChartControllerDependencies(Container container)
    {
      // Receives five signature-kind factories, each a Func<ChartDetails, T>, plus the chart x. A
      // signature kind is built only if the controller invokes its delegate. Each delegate needs a
      // matching registration below whose only argument type is exactly ChartDetails; if that
      // registration is missing, resolution fails at the moment the delegate is called.
      container.Register<SignatureController, ChartDetails>((c, x) => new SignatureController(x, c.Resolve<IChartService>(),
                                                           c.LazyResolve
                                                           <NonPdfSignatureController, ChartDetails>(),
                                                           c.LazyResolve
                                                           <PdfSignatureController, ChartDetails>(),
                                                           c.LazyResolve
                                                           <StandardSignatureController,
                                                           ChartDetails>(),
                                                           c.LazyResolve
                                                           <BillingSignaturesController, ChartDetails>(),
                                                           c.LazyResolve
                                                           <ElectronicSignatureController,
                                                           ChartDetails>()));
      // Takes the chart service first and the chart x last. StandardSignatureController holds this
      // entry as a delegate.
      container.Register<PatientSignatureController, ChartDetails>((c, x) => new PatientSignatureController(c.Resolve<IChartService>(), x));

      // Here the chart x comes before the lookup service, unlike most entries in this group, which
      // put the chart last.
      container.Register<AuthorizedRepresentativeSignatureController, ChartDetails>((c, x) => new AuthorizedRepresentativeSignatureController(x,
                                                                                   c.Resolve
                                                                                   <ILookupService>()));

      // The crew service and messenger are resolved eagerly, and the chart x is the final
      // constructor argument.
      container.Register<CrewAndVisitingFacilitySignaturesController, ChartDetails>((c, x) => new CrewAndVisitingFacilitySignaturesController(c.Resolve<ICrewService>(), c.Resolve<IMessenger>(), x));

      // ProgressBarController is parameterless and passed lazily, so a non-PDF signature creates a
      // progress bar only when it calls that delegate.
      container.Register<NonPdfSignatureController, ChartDetails>((c, x) => new NonPdfSignatureController(c.Resolve<IActivityLogService>(),
                                                                 c.Resolve<ILookupService>(),
                                                                 c.LazyResolve
                                                                 <ProgressBarController>(),
                                                                 c.Resolve<IMessenger>(),
                                                                 c.Resolve<IMessageBoxService>(), x));

      // Uses the same dependencies as the non-PDF controller but in a different positional order:
      // the chart x is fourth and the progress bar factory fifth.
      container.Register<PdfSignatureController, ChartDetails>((c, x) => new PdfSignatureController(c.Resolve<IActivityLogService>(),
                                                             c.Resolve<ILookupService>(),
                                                             c.Resolve<IMessageBoxService>(),
                                                             x,
                                                             c.LazyResolve
                                                             <ProgressBarController>(), c.Resolve<IMessenger>()));

      // Composes three per-chart signature factories registered above, passing each of them a
      // ChartDetails when it opens that signature. It also holds a progress bar factory and
      // resolves its chart, message box, activity log and messenger services eagerly.
      container.Register<StandardSignatureController, ChartDetails>((c, x) => new StandardSignatureController(c.LazyResolve
                                                                   <PatientSignatureController, ChartDetails>(),
                                                                   c.LazyResolve
                                                                   <AuthorizedRepresentativeSignatureController, ChartDetails>(),
                                                                   c.LazyResolve
                                                                   <CrewAndVisitingFacilitySignaturesController, ChartDetails>(),
                                                                   c.Resolve
                                                                   <IChartService>(),
                                                                   c.Resolve
                                                                   <IMessageBoxService>(),
                                                                   c.Resolve
                                                                   <IActivityLogService>(),
                                                                   x, c.LazyResolve <ProgressBarController>(),
                                                                   c.Resolve<IMessenger>()));

      // Billing signatures need only lookup and chart services plus the chart x.
      container.Register<BillingSignaturesController, ChartDetails>(
        (c, x) =>
        new BillingSignaturesController(c.Resolve<ILookupService>(), c.Resolve<IChartService>(), x));

      // Resolves authentication, crew, user and electronic-signature services eagerly, and places
      // the chart x last.
      container.Register<ElectronicSignatureController, ChartDetails>((c, x) => new ElectronicSignatureController(c.Resolve<ILookupService>(),
                                                                     c.Resolve<IMessageBoxService>(),
                                                                     c.Resolve<IElectronicSignatureService>(),
                                                                     c.Resolve<IAuthenticationService>(),
                                                                     c.Resolve<ICrewService>(),
                                                                     c.Resolve<IUserService>(), x));

      // Registered with a TableRow[] argument. VitalController's Func<TableRow[],
      // PainQualityController> resolves to this entry; a request keyed by a single TableRow would
      // not match it.
      container.Register<PainQualityController, TableRow[]>((c, t) => new PainQualityController(c.Resolve<PainQualityViewModel>(),
                                                             c.Resolve<IVitalService>(),
                                                             c.Resolve<ILookupService>(), t));

      // Same shape as the pain quality entry: its own view model, the vital and lookup services,
      // and a TableRow[] supplied by the vitals controller.
      container.Register<PainScaleController, TableRow[]>((c, t) => new PainScaleController(c.Resolve<PainScaleViewModel>(),
                                                           c.Resolve<IVitalService>(),
                                                           c.Resolve<ILookupService>(), t));

      // Keyed by ChartDetails. VitalController holds this factory, so sedation is created with the
      // chart the vitals controller passes in.
      container.Register<SedationController, ChartDetails>((c, x) => new SedationController(c.Resolve<SedationViewModel>(),
                                                          c.Resolve<ISedationService>(),
                                                          c.Resolve<ILookupService>(), x));

      // Takes a single TableRow, unlike the pain controllers, which take arrays. The row is the
      // last constructor argument.
      container.Register<IabpMaintenanceController, TableRow>((c, t) => new IabpMaintenanceController(c.Resolve<IabpMaintenanceViewModel>(),
                                                                 c.Resolve<ILookupService>(),
                                                                 c.Resolve<IMessageBoxService>(), t));
      // Keyed by ChartDetails. All three ChartController factories take it as Func<ChartDetails,
      // EkgImportAttachmentController>, and the chart x is the second constructor argument.
      container.Register<EkgImportAttachmentController, ChartDetails>((c, x) => new EkgImportAttachmentController(c.Resolve<EkgImportAttachmentViewModel>(),x,c.Resolve<IChartService>(), c.Resolve<Application.Services.Interfaces.ILookupService>(), c.Resolve<IMessageBoxService>() ));

      // Another TableRow[] entry, used through VitalController's delegate for the pediatric trauma
      // score.
      container.Register<PediatricTraumaScoreController, TableRow[]>((c, t) => new PediatricTraumaScoreController(c.Resolve<PediatricTraumaScoreViewModel>(),
                                                                      c.Resolve<ILookupService>(), t));

      // Keyed by IView rather than ChartDetails, so chart factories ask for Func<IView,
      // NeuroController>. Like VitalController, it receives StrokeScaleScoresViewModel lazily.
      container.Register<NeuroController, IView>(
        (c, x) => new NeuroController(c.Resolve<IMessageBoxService>(), c.Resolve<ConnectionManagerSQLite>(), c.LazyResolve<StrokeScaleScoresViewModel>(),
                                      c.Resolve<INeuroService>(), x));

      // Needs nothing from the container. The chart factories take it as a parameterless deferred
      // delegate.
      container.Register(c => new ComplaintHistoryController());

      // QuickActionController and ChartController refer to each other. This factory takes
      // ChartController only as a Func<ChartDetails, ChartController> delegate, and the chart
      // factories take Func<ChartDetails, QuickActionController>, so neither factory triggers the
      // other while being built. ChartViewModel is resolved eagerly here, whereas the chart
      // factories receive it lazily.
      container.Register<QuickActionController, ChartDetails>((c, x) => new QuickActionController(c.Resolve<QuickActionViewModel>(),
                                                             c.LazyResolve
                                                             <QuickActionHistoryViewModel>(),
                                                             c.LazyResolve
                                                             <VitalController, ChartDetails>(),
                                                             c.Resolve<AuditController>(),
                                                             c.Resolve<ILookupService>(),
                                                             c.Resolve<IQuickActionService>(),
                                                             c.Resolve<IPatientInformationService>(),
                                                             x, c.Resolve<IMessenger>(), c.LazyResolve<ChartController, ChartDetails>(), c.Resolve<IMessageBoxService>(), c.Resolve<ChartViewModel>()));

      // The chart x comes first, followed by the fluids and lookup services.
      container.Register<FluidsController, ChartDetails>((c, x) => new FluidsController(x, c.Resolve<IFluidsService>(),
                                                        c.Resolve<ILookupService>()));

      // The vitals, times, EKG import, quick action, patient-record and chart factories resolve
      // AuditController eagerly, so each of those builds asks the container for it.
      container.Register(c => new AuditController(c.Resolve<IAuditService>()));

      // Needs only its view model. The chart factories take it as a parameterless deferred
      // delegate.
      container.Register(c => new DataValidationSummaryController(c.Resolve<DataValidationSummaryViewModel>()));

      // Needs only its view model. ApplicationController, PatientRecordController and the chart
      // factories all take it lazily.
      container.Register(c => new ERMobileChatController(c.Resolve<ERMobileChatViewModel>()));

      // The repository is built inline with new CloseChartControllerRepository and a new
      // NemsisExportService, so neither comes from the container and each factory call creates its
      // own. This entry resolves IGatewayController, a different key from the concrete
      // GatewayController registered in RegisterCommunications, because Funq matches the exact
      // requested type.
      container.Register<CloseChartController, ChartDetails>((c, x) => new CloseChartController(x, new CloseChartControllerRepository(c.Resolve<IChartService>(),
                                                                  new NemsisExportService(),
                                                                  c.Resolve<INemsisService>(),
                                                                  c.Resolve<ConnectionManagerSQLite>(),
                                                                  c.Resolve<IGatewayController>(),
                                                                  c.LazyResolve
                                                                  <ChartUploadStatusController>(),
                                                                  c.Resolve<IMessenger>(),
                                                                  c.Resolve<IAuthorizationGateway>(), c.Resolve<IMessageBoxService>())));
      // Same factory as in RegisterConnectionController. OptiMobileContext.Current is read when
      // the configuration is resolved, not while registering, so the database name and DPArray are
      // whatever is current at that moment.
      container.Register(
        c => new ConnectionManagerConfiguration(OptiMobileContext.Current.CurrentDatabaseName, OptiMobileContext.Current.DPArray));
      // ConnectionManagerSQLite is built from the configuration resolved through the container.
      // Both registrations of the configuration read the same context values.
      container.Register(
        c => new ConnectionManagerSQLite(c.Resolve<ConnectionManagerConfiguration>()));

      // The cast makes the lambda's return type the interface, so the entry is keyed by
      // INFIRSGateway. A request for NFIRSGateway itself would not find this entry.
      container.Register(
        c => new NFIRSGateway(c.Resolve<ConnectionManagerSQLite>()) as Data.Gateways.Interfaces.INFIRSGateway);

      // Depends on the INFIRSGateway entry above, and is itself keyed by INFIRS_Service through
      // the cast.
      container.Register(
        c => new NFIRSService(c.Resolve<Data.Gateways.Interfaces.INFIRSGateway>()) as Application.Services.Interfaces.INFIRS_Service
      );

      // Has no dependencies and is keyed by the IAddressService interface through the cast, which
      // is the type NFIRSController requests.
      container.Register(
        c => new AddressService() as Application.Services.Interfaces.IAddressService
      );

      // INFIRSUpdateService is registered in RegisterDispatchSectionControllers. It is looked up
      // when this factory runs, after every helper has registered, so the order of the helper
      // calls does not matter here.
      container.Register(
        c => new NFIRSController(c.Resolve<Application.Services.Interfaces.INFIRSUpdateService>(), 
        c.Resolve<Application.Services.Interfaces.INFIRS_Service>(), c.Resolve<IMessenger>(), c.Resolve<Application.Services.Interfaces.IAddressService>()));
    }

    /// <summary>
    /// Registers the labs and enzymes chart section, plus the immunization and physician popups
    /// that the other-patient-info section opens.
    /// </summary>
    private static void RegisterLabsEnzymeControllers(Container container)
    {
      // Takes three runtime arguments in this order: immunization record x, TableRow y,
      // ChartDetails z. OtherPatientInfoController holds the matching
      // Func<OtherPatientInfoImmunization, TableRow, ChartDetails, ImmunizationPopupController>.
      // In the constructor, x is fourth, and the message-box service sits between x and y.
      container.Register<ImmunizationPopupController, OtherPatientInfoImmunization, TableRow, ChartDetails>((c, x, y, z) =>
                         new ImmunizationPopupController(c.Resolve<ImmunizationViewModel>(),
                                                         c.Resolve<IOtherPatientInfoService>(),
                                                         c.Resolve<ILookupService>(), x, c.Resolve<IMessageBoxService>(),
                                                         y,
                                                         z));

      // Same pattern as the immunization popup, with a physician record as the first runtime
      // argument.
      container.Register<PhysicianPopupController, OtherPatientInfoPhysician, TableRow, ChartDetails>((c, x, y, z) =>
                         new PhysicianPopupController(c.Resolve<PhysicianViewModel>(),
                                                      c.Resolve<IOtherPatientInfoService>(),
                                                      c.Resolve<ILookupService>(), x, c.Resolve<IMessageBoxService>(), y,
                                                      z));

      // The chart x comes first and the view y after the enzymes factory. That factory is keyed by
      // one TableRow, which the labs controller supplies when it opens the enzymes popup.
      container.Register<PatientChartLabsController, ChartDetails, IView>((c, x, y) => new PatientChartLabsController(x, c.Resolve<IMessageBoxService>(),
                                                                     c.LazyResolve
                                                                     <PatientChartEnzymesPopupController,
                                                                     TableRow>(), y, c.Resolve<IStandardLayoutService>()));

      // Resolves PatientChartLabViewModel, the same view-model type that StandardLayoutController
      // resolves. The row t is the fourth constructor argument.
      container.Register<PatientChartEnzymesPopupController, TableRow>(
        (c, t) => new PatientChartEnzymesPopupController(c.Resolve<PatientChartLabViewModel>(),
                                                         c.Resolve<IStandardLayoutService>(),
                                                         c.Resolve<IMessageBoxService>(), t,
                                                         c.Resolve<ILookupService>()));
    }

    /// <summary>
    /// Registers patient demographics, neonatal, billing, collision, follow-up, complaint, ACN and
    /// scene sections with their row popups. Most child popups are keyed by a TableRow, and the
    /// search popups are keyed by two ObservableCollection&lt;object&gt; values.
    /// </summary>
    private static void RegisterPatientsDetailsRelatedControllers(Container container)
    {
      // Takes four runtime arguments: x PatientDetails, y ChartDetails, z IView, t TableRow.
      // Calling the delegate with (details, chart, view, row) yields a constructor call of (vm,
      // patient service, lookup, message box, secondary survey, details, chart, messenger, email
      // factory, phone factory, search factory, view, row). PatientInformationController holds the
      // matching four-argument delegate.
      container.Register<PatientDetailsController, PatientDetails, ChartDetails, IView, TableRow>(
        (c, x, y, z, t) => new PatientDetailsController(c.Resolve<PatientDetailsViewModel>(), c.Resolve<IPatientInformationService>(),
        c.Resolve<ILookupService>(),
                                                        c.Resolve<IMessageBoxService>(),
                                                        c.Resolve<ISecondarySurveyService>(),
                                                        x, y, c.Resolve<IMessenger>(),
                                                        c.LazyResolve
                                                        <EmailInformationController, TableRow >(),
                                                       
                                                        c.LazyResolve
                                                        <PhoneInformationController, TableRow>(), c.LazyResolve<PMHXMedsAllergySearchController, ObservableCollection<object>, ObservableCollection<object>>(), z, t));


      // Holds the immunization and physician popup factories, and receives the chart x and view y
      // from the caller.
      container.Register<OtherPatientInfoController, ChartDetails, IView>(
        (c, x, y) => new OtherPatientInfoController(c.Resolve<IOtherPatientInfoService>(),
                                                    c.Resolve<ILookupService>(),
                                                    c.LazyResolve
                                                    <ImmunizationPopupController, OtherPatientInfoImmunization,
                                                    TableRow, ChartDetails>(),
                                                    c.LazyResolve
                                                    <PhysicianPopupController, OtherPatientInfoPhysician,
                                                    TableRow, ChartDetails>(),
                                                    x, c.Resolve<IMessageBoxService>(), y));
      // The generic order is PatientDetails, PatientNeonatalApgar, PatientNeonatalViewModel, but
      // the constructor takes the view model z first and the two data objects x and y later.
      // Callers still pass arguments in generic order.
      container.Register<PatientNeonatalApgarController, PatientDetails, PatientNeonatalApgar, Application.ViewModels.PatientNeonatalViewModel>((c, x, y, z) => new PatientNeonatalApgarController(z, c.Resolve<PatientNeonatalApgarViewModel>(), c.Resolve<IPatientInformationService>(), x, y, c.Resolve<IMessageBoxService>()));
      // Holds the Apgar factory as a three-argument delegate, so the Apgar controller is created
      // only when the neonatal controller supplies details, an Apgar record and a neonatal view
      // model.
      container.Register<PatientNeonatalController, PatientDetails, IView>((c, x, y) => new PatientNeonatalController(c.Resolve<PatientNeonatalViewModel>(), c.Resolve<IPatientInformationService>(),
                                                                    c.Resolve<ILookupService>(), x, y, c.Resolve<IMessageBoxService>(),
                                                                    c.LazyResolve<PatientNeonatalApgarController, PatientDetails, PatientNeonatalApgar, Application.ViewModels.PatientNeonatalViewModel>()
                                                                    ));
     
      // Takes two child factories. The billing details factory is keyed by
      // (BillingInformationViewModel, PatientBillingDetails), and the NPP history factory is keyed
      // by a DataTable. Both must match the entries registered further down exactly.
      container.Register<BillingInformationController, IView>(
        (c, x) => new BillingInformationController(c.Resolve<IBillingInformationService>(),
                                                   c.Resolve<ILookupService>(),
                                                   x, c.Resolve<IMessageBoxService>(),
                                                   c.LazyResolve
                                                   <PatientBillingDetailsController,
                                                   BillingInformationViewModel,
                                                   PatientBillingDetails>(),
                                                   c.LazyResolve
                                                   <NPPHistoryController, DataTable>()));

      // Holds the generic search popup factory keyed by two ObservableCollection<object>
      // arguments, and receives the view x from the caller.
      container.Register<AutomatedCollisionController, IView>(
        (c, x) => new AutomatedCollisionController(c.Resolve<IAutomatedCollisionService>(), c.Resolve<ILookupService>(),
                                                   x, c.Resolve<IMessageBoxService>(), c.LazyResolve<SearchController, ObservableCollection<object>, ObservableCollection<object>>(),
                                                   c.Resolve<IMessenger>()));
      // Holds three popup factories: PMHX search, external report and follow-up comment. The last
      // two are keyed by TableRow.
      container.Register<FollowupController, IView>(
        (c, x) => new FollowupController(c.Resolve<IFollowupService>(), c.Resolve<ILookupService>(),
                                                   x, c.Resolve<IMessageBoxService>(), 
                                                   c.LazyResolve
                                                    <PMHXMedsAllergySearchController, ObservableCollection<object>,
                                                    ObservableCollection<object>>(), c.LazyResolve<ExternalReportController, TableRow>()
                                                    , c.LazyResolve<FollowupCommentController, TableRow>()
                                                   ,c.Resolve<IMessenger>()
                                                   ));
      // Resolves the chart and complaint services eagerly, and holds the other-complaint popup as
      // a delegate keyed by TableRow.
      container.Register<CCSCHPIController, IView>(
        (c, x) => new CCSCHPIController(c.Resolve<IChartService>(),c.Resolve<ICCSCHPIService>(), c.Resolve<ILookupService>(),
                                                   x, c.Resolve<IMessageBoxService>(), c.Resolve<IMessenger>(), c.LazyResolve<OtherComplaintController, TableRow>()));
      // Holds the search factory and three ACN row popups (phone callback, delta force, seat
      // location), each keyed by one TableRow.
      container.Register<AcnUsedController, IView>(
        (c, x) => new AcnUsedController(c.Resolve<IAcnUsedService>(), c.Resolve<ILookupService>(),
                                                   x, c.Resolve<IMessageBoxService>(), c.LazyResolve<SearchController, ObservableCollection<object>, ObservableCollection<object>>()
                                                   , c.LazyResolve<AcnPhoneCallbackController, TableRow>()
                                                   , c.LazyResolve<AcnDeltaForceController, TableRow>()
                                                   , c.LazyResolve<AcnSeatLocationController, TableRow>()
                                                   , c.Resolve<IMessenger>()));

      // x is the caller's BillingInformationViewModel and is passed first, before the controller's
      // own resolved view model. y, the billing details record, is third.
      container.Register<PatientBillingDetailsController, BillingInformationViewModel, PatientBillingDetails>((c, x, y) => new PatientBillingDetailsController(x,
                                                                          c.Resolve<PatientBillingDetailsViewModel>(),
                                                                          y, c.Resolve<IBillingInformationService>(),
                                                                          c.Resolve<ILookupService>(),
                                                                          c.Resolve<IMessageBoxService>()));

      // Holds factories for patient details and neonatal details, and resolves
      // ConnectionManagerSQLite and GatewayController eagerly. Each chart factory creates it
      // through Func<ChartDetails, IView, PatientInformationController>.
      container.Register<PatientInformationController, ChartDetails, IView>(
          (c, x, y) => new PatientInformationController(x, c.Resolve<IPatientInformationService>(),
                                                      c.LazyResolve
                                                      <PatientDetailsController, PatientDetails,
                                                      ChartDetails, IView, TableRow>(),
                                                        c.LazyResolve
                                                        <PatientNeonatalController, PatientDetails, IView>(),
                                                      c.Resolve<IMessageBoxService>(), y,
                                                      c.Resolve<IMessenger>(), c.Resolve<IChartService>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));

      // l1 and l2 are passed in order. Both are ObservableCollection<object>, so the compiler
      // cannot catch swapped collections, and the order in the caller's delegate call alone
      // decides which one is which.
      container.Register<SearchController, ObservableCollection<object>, ObservableCollection<object>>((c, l1, l2) => new SearchController(c.Resolve<SearchViewModel>(), l1, l2,
                                                             c.Resolve<IMessageBoxService>()));

      

      // Like the other row popups, it takes its own view model, the lookup service, its section's
      // service and the message-box service, with the row last.
      container.Register<AcnPhoneCallbackController, TableRow>((c, row) => new AcnPhoneCallbackController(c.Resolve<AcnPhoneCallbackViewModel>(),
                                                             c.Resolve<ILookupService>(), c.Resolve<IAcnUsedService>(),
                                                             c.Resolve<IMessageBoxService>(), row));

      // Takes a single TableRow. PatientDetailsController holds this entry as a delegate.
      container.Register<EmailInformationController, TableRow>((c, row) => new EmailInformationController(c.Resolve<EmailInformationViewModel>(),
                                                            c.Resolve<ILookupService>(),
                                                            c.Resolve<IMessageBoxService>(), row));

      // Same shape as the email popup and held by PatientDetailsController in the same way.
      container.Register<PhoneInformationController, TableRow>((c, row) => new PhoneInformationController(c.Resolve<PhoneInformationViewModel>(),
                                                            c.Resolve<ILookupService>(),
                                                            c.Resolve<IMessageBoxService>(), row));

      // An ACN row popup backed by the ACN service, created through AcnUsedController's delegate.
      container.Register<AcnDeltaForceController, TableRow>((c, row) => new AcnDeltaForceController(c.Resolve<AcnDeltaForceViewModel>(),
                                                            c.Resolve<ILookupService>(), c.Resolve<IAcnUsedService>(),
                                                            c.Resolve<IMessageBoxService>(), row));
      // Besides the row, it holds the PMHX search factory. SceneController creates it through
      // Func<TableRow, OtherEmsController>.
      container.Register<OtherEmsController, TableRow>((c, row) => new OtherEmsController(c.Resolve<OtherEmsViewModel>(),
                                                     c.Resolve<ILookupService>(),
                                                     c.Resolve<IMessageBoxService>(), c.Resolve<ISceneService>(), c.LazyResolve
                                                     <PMHXMedsAllergySearchController, ObservableCollection<object>, ObservableCollection<object>>(), row));

      // Backed by the follow-up service, with the row as the last constructor argument.
      container.Register<ExternalReportController, TableRow>((c, row) => new ExternalReportController(c.Resolve<ExternalReportViewModel>(),
                                                            c.Resolve<ILookupService>(), c.Resolve<IFollowupService>(),
                                                            c.Resolve<IMessageBoxService>(), row));
      // Same dependencies and shape as the external report popup.
      container.Register<FollowupCommentController, TableRow>((c, row) => new FollowupCommentController(c.Resolve<FollowupCommentViewModel>(),
                                                            c.Resolve<ILookupService>(), c.Resolve<IFollowupService>(),
                                                            c.Resolve<IMessageBoxService>(), row));

      // Holds the other-EMS popup factory keyed by TableRow, and receives the view x from the
      // caller.
      container.Register<SceneController, IView>((c, x) => new SceneController(c.Resolve<IChartService>(),
      c.Resolve<ISceneService>(), c.Resolve<ILookupService>(),
                                                       x, c.Resolve<IMessageBoxService>(), 
                                                       c.LazyResolve
                                                        <OtherEmsController, TableRow>()));
      // The third ACN row popup, built the same way as the phone callback and delta force entries.
      container.Register<AcnSeatLocationController, TableRow>((c, row) => new AcnSeatLocationController(c.Resolve<AcnSeatLocationViewModel>(),
                                                            c.Resolve<ILookupService>(), c.Resolve<IAcnUsedService>(),
                                                            c.Resolve<IMessageBoxService>(), row));

      // The only runtime argument is a DataTable, which BillingInformationController supplies
      // through its delegate.
      container.Register<NPPHistoryController, DataTable>((c, table) => new NPPHistoryController(c.Resolve<NPPHistoryViewModel>(), table));

      // Resolves OtherComplientViewModel under that exact type name, and is backed by the
      // complaint service, with the row last.
      container.Register<OtherComplaintController, TableRow>((c, row) => new OtherComplaintController(c.Resolve<OtherComplientViewModel>(),
                                                            c.Resolve<ILookupService>(), c.Resolve<ICCSCHPIService>(),
                                                            c.Resolve<IMessageBoxService>(), row));

    }

    /// <summary>
    /// Registers the meds and IV section and its popups. The section and two of its popups take a
    /// Dictionary&lt;string, TableRow&gt; supplied by the caller.
    /// </summary>
    private static void RegisterMedsIvControllers(Container container)
    {
      // Takes three runtime arguments: x ChartDetails, y IView, z dictionary. In the constructor,
      // x is second, y seventh and z ninth, with three child factories in between.
      container.Register<PatientChartMedsIVController, ChartDetails, IView, Dictionary<string, TableRow>>((c, x, y, z) => new PatientChartMedsIVController(c.Resolve<PatientChartMedsIVViewModel>(), x, c.Resolve<IMessageBoxService>(),
        c.LazyResolve<PatientChartPtaIVController, TableRow, Dictionary<string, TableRow>>(), c.LazyResolve<BloodProductAdminController, TableRow>(),
        c.LazyResolve<PatientChartPtaMedsController, IView, ChartDetails, TableRow, Dictionary<string, TableRow>>(), y, c.Resolve<IPatientChartMedsIVService>(), z));

      // The generic order is TableRow then dictionary, so x is the row and y the dictionary. Both
      // are passed last, in that order.
      container.Register<PatientChartPtaIVController, TableRow, Dictionary<string, TableRow>>((c, x, y) => new PatientChartPtaIVController(c.Resolve<PatientChartPtaIVViewModel>(),
                                                                        c.Resolve<ILookupService>(),
                                                                        c.Resolve<IPatientChartMedsIVService>(),
                                                                        c.Resolve<IMessageBoxService>(), x, y)); 

      // Keyed by a single TableRow. The meds and IV controller holds it as Func<TableRow,
      // BloodProductAdminController>.
      container.Register<BloodProductAdminController, TableRow>((c, row) => new BloodProductAdminController(c.Resolve<BloodProductAdminViewModel>(),
                                                                        c.Resolve<ILookupService>(),
                                                                        c.Resolve<IPatientChartMedsIVService>(),
                                                                        c.Resolve<IMessageBoxService>(), row));


      // The generic order is IView, ChartDetails, TableRow, Dictionary, which maps to x, y, t, z.
      // A delegate call with (view, chart, row, dict) becomes a constructor call of (vm, lookup,
      // meds service, message box, row, view, search factory, chart, dict).
      container.Register<PatientChartPtaMedsController, IView, ChartDetails, TableRow, Dictionary<string, TableRow>>((c, x, y, t, z) => new PatientChartPtaMedsController(c.Resolve<PatientChartPtaMedsViewModel>(),
                                                                        c.Resolve<ILookupService>(),
                                                                        c.Resolve<IPatientChartMedsIVService>(),
                                                                        c.Resolve<IMessageBoxService>(), t, x, c.LazyResolve<PMHXMedsAllergySearchController, ObservableCollection<object>, ObservableCollection<object>>(), y, z));
    }

    /// <summary>
    /// Registers the protocol section and the CB default controller. Both are keyed by ChartDetails
    /// plus a second argument.
    /// </summary>
    private static void RegisterProtocolCbDefaultControllers(Container container)
    {
      // Takes IMessageBoxServiceView, a separate container key from the IMessageBoxService most
      // entries use. It holds the vitals and document-view controllers only as delegates.
      container.Register<ProtocolController, ChartDetails, IView>((c, x, y) => new ProtocolController(c.Resolve<ProtocolControlViewModel>(),
                                                             x,
                                                             c.Resolve<IProtocolService>(),
                                                             c.Resolve<IMessageBoxServiceView>(),
                                                             c.LazyResolve<VitalController, ChartDetails>(),
                                                             c.LazyResolve<DocumentViewController>(),
                                                             y, c.Resolve<IMessenger>(),
                                                             c.Resolve<IConfigurationService>()));
      // The string y goes into the constructor before the chart x. Callers still pass the chart
      // first, because the generic order is ChartDetails, string.
      container.Register<CBDefaultController, ChartDetails, string>(
        (c, x, y) => new CBDefaultController(c.Resolve<CBDefaultViewModel>(),
                                             y,
                                             c.Resolve<ICBDefaultService>(), x, c.Resolve<IMessenger>()));
    }

    /// <summary>
    /// Registers dispatch section controllers, hospital and EMS search, crew, the
    /// referring/receiving section, and the NFIRS update service.
    /// </summary>
    private static void RegisterDispatchSectionControllers(Container container)
    {
      // Needs only the messenger and message-box services. Chart factories take it lazily.
      container.Register(c => new DispatchChartController(c.Resolve<IMessenger>(), c.Resolve<IMessageBoxService>()));

      // Holds two chart factories: one keyed by DispatchDetails, which reaches the NewChart entry,
      // and one keyed by ChartDetails, which reaches the OpenChart entry. It also takes
      // PatientRelationshipViewModel lazily.
      container.Register(
        c => new AssociatedPatientsController(c.Resolve<IAssociatedPatientsService>(),
                                              c.LazyResolve<ChartController, DispatchDetails>(),
                                              c.LazyResolve
                                              <ChartController, ChartDetails>(),
                                              c.Resolve<IMessageBoxService>(),
                                              c.LazyResolve<PatientRelationshipViewModel>(),
                                              c.Resolve<IChartService>(),
                                              c.Resolve<ILookupService>(),
                                              c.Resolve<IMessenger>(),
                                              c.Resolve<IMetadataProvider>()));

      // Keyed by INFIRSUpdateService through the cast, and built on the INFIRS_Service entry
      // registered with the chart dependencies.
      container.Register(c => new NFIRSUpdateService(c.Resolve<Application.Services.Interfaces.INFIRS_Service>()) as Application.Services.Interfaces.INFIRSUpdateService
      );

      // Holds the hospital and EMS search controllers as parameterless delegates. The chart x and
      // view y come from the caller.
      container.Register<ReferringReceivingController, ChartDetails, IView>((c, x, y) => new ReferringReceivingController(c.Resolve<IReferringReceivingService>(),
                                                                       c.LazyResolve
                                                                       <HospitalSearchController>(),
                                                                       c.LazyResolve
                                                                       <EMSSearchController>(),
                                                                       c.Resolve<ILookupService>(),
                                                                       x,
                                                                       c.Resolve<IChartService>(), y, c.Resolve<IMessenger>(), c.Resolve<IMessageBoxService>()));

      // The chart x is first. Configuration, user, crew and message-box services are resolved
      // eagerly.
      container.Register<CrewController, ChartDetails>((c, x) => new CrewController(x, c.Resolve<IUserService>(),
                                                      c.Resolve<Application.Services.Interfaces.ICrewService>(),
                                                      c.Resolve<IMessageBoxService>(), c.Resolve<IConfigurationService>()));

      // Like the protocol controller, it uses IMessageBoxServiceView rather than
      // IMessageBoxService.
      container.Register(c => new HospitalSearchController(c.Resolve<HospitalSearchViewModel>(),
                                                           c.Resolve<ILookupService>(),
                                                           c.Resolve<IMessageBoxServiceView>()));

      // Built from the same view-model type and services as the hospital search controller.
      container.Register(c => new EMSSearchController(c.Resolve<HospitalSearchViewModel>(),
                                                           c.Resolve<ILookupService>(),
                                                           c.Resolve<IMessageBoxServiceView>()));
    }

    /// <summary>
    /// Registers the PMHX meds/allergy section and the two search popups it opens.
    /// </summary>
    private static void RegisterPmhxController(Container container)
    {
        
      // l1 and l2 share one type, so only their position in the delegate call tells them apart.
      // The patient details, other-EMS, follow-up and meds controllers all hold this factory.
      container.Register<PMHXMedsAllergySearchController, ObservableCollection<object>, ObservableCollection<object>>((c, l1, l2) => new PMHXMedsAllergySearchController(c.Resolve<PMHXMedsAllergySearchViewModel>(),
                                                             l1,
                                                             l2,
                                                             c.Resolve<IMessageBoxService>()));

      // Takes seven runtime arguments, all supplied by the caller in generic order: a service, the
      // decimal prid, a Meds value and four collections. The IPMHXMedsAllergyService here comes
      // from the caller rather than the container, and the four collections differ only by
      // position.
      container.Register<MedicationSearchController, IPMHXMedsAllergyService, decimal, Meds, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>>(
        (c, service, prid, meds, l1, l2, l3, l4) =>
        new MedicationSearchController(c.Resolve<MedicationSearchViewModel>(),
                                       service, prid, meds,
                                       l1,
                                       l2,
                                       l3,
                                       l4,
                                       c.Resolve<IMessageBoxService>()));

      // The chart x and view y come first. The controller resolves IPMHXMedsAllergyService itself
      // and holds both search factories, whose argument lists must match the two entries above.
      container.Register<PmhxMedsAllergyController, ChartDetails, IView>((c, x, y) => new PmhxMedsAllergyController(x, y, c.Resolve<IMessageBoxService>(),
                                                                 c.Resolve<ILookupService>(),
                                                                 c.Resolve<IPMHXMedsAllergyService>(),
                                                                 c.Resolve<IPatientInformationService>(),
                                                                 c.LazyResolve
                                                                 <PMHXMedsAllergySearchController, ObservableCollection<object>, ObservableCollection<object>>(),
                                                                 c.LazyResolve
                                                                 <MedicationSearchController, IPMHXMedsAllergyService, decimal, Meds, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>, ObservableCollection<object>>()));
    }

    /// <summary>
    /// Registers the secondary survey sections, each keyed by ChartDetails. Injury assessment also
    /// takes a view, and its survey child takes an InjuryAssessmentGroups value.
    /// </summary>
    private static void RegisterSecondaryControllers(Container container)
    {
      // The chart x is second here, after the secondary survey service.
      container.Register<DrainsTubesController, ChartDetails>(
        (c, x) => new DrainsTubesController(c.Resolve<ISecondarySurveyService>(), x,
                                            c.Resolve<ILookupService>()));
      // Unlike its neighbours, it takes the chart x first.
      container.Register<ObstetricsController, ChartDetails>((c, x) => new ObstetricsController(x, c.Resolve<ISecondarySurveyService>(),
                                                            c.Resolve<ILookupService>()));
      // The chart x is second, and this entry adds the message-box service.
      container.Register<SkinController, ChartDetails>((c, x) => new SkinController(c.Resolve<ISecondarySurveyService>(), x,
                                                      c.Resolve<ILookupService>(), c.Resolve<IMessageBoxService>()));
      // Same argument shape as the skin controller.
      container.Register<ExtremitiesController, ChartDetails>((c, x) => new ExtremitiesController(c.Resolve<ISecondarySurveyService>(), x,
                                                             c.Resolve<ILookupService>(), c.Resolve<IMessageBoxService>()));
      // Holds the survey factory keyed by (ChartDetails, InjuryAssessmentGroups). Injury
      // assessment supplies the group when it opens a survey.
      container.Register<InjuryAssessmentController, ChartDetails, IView>((c, x, y) => new InjuryAssessmentController(x, y,
                                                                     c.LazyResolve
                                                                     <SecondarySurveyController, ChartDetails,
                                                                     InjuryAssessmentGroups>(),
                                                                     c.Resolve<ISecondarySurveyService>(),
                                                                     c.Resolve<IMessageBoxService>(),
                                                                     c.Resolve<IMessenger>(),
                                                                     c.Resolve<IChartService>()));

      // BodyPartSelectionViewModel is passed as a delegate keyed by IAdorner, so the survey
      // creates one for each adorner it passes in.
      container.Register<SecondarySurveyController, ChartDetails, InjuryAssessmentGroups>((c, x, y) => new SecondarySurveyController(x, y, c.Resolve<SecondarySurveyViewModel>(),
                                                                     c.LazyResolve
                                                                     <BodyPartSelectionViewModel, IAdorner>(),
                                                                     c.Resolve<ILookupService>(),
                                                                     c.Resolve<ISecondarySurveyService>(),
                                                                     c.Resolve<IMessenger>(),
                                                                     c.Resolve<IMessageBoxService>()));

      // Keyed by one TableRow, and created through VitalController's Func<TableRow,
      // StandardLayoutController>.
      container.Register<StandardLayoutController, TableRow>(
        (c, t) => new StandardLayoutController(c.Resolve<PatientChartLabViewModel>()
                                               , c.Resolve<IStandardLayoutService>()
                                               , c.Resolve<IMessageBoxService>(), t, c.Resolve<ILookupService>(), c.Resolve<IVitalService>()));
    }

    /// <summary>
    /// Registers the three ChartController entries. Almost every section controller is handed over
    /// as a LazyResolve delegate, so building a chart builds only the eagerly resolved services and
    /// defers each section until the chart calls its delegate.
    /// </summary>
    private static void RegisterChartControllers(Container container)
    {
      // This parameterless entry calls ChartController.NewChart with no chart data. The arguments
      // are positional and identical in all three registrations, except for the DispatchDetails or
      // ChartDetails inserted after the connection manager, so any parameter change must be
      // mirrored in all three lists. ChartController receives delegates to its own parameterless
      // and ChartDetails entries; because they are lazy, building a chart does not recurse into
      // itself. Each call also creates a new NemsisExportService.
      container.Register(
        c =>
        ChartController.NewChart(c.Resolve<ConnectionManagerSQLite>(),
                                 c.LazyResolve<ChartViewModel>(),
                                 c.LazyResolve<ActivityLogController, ChartDetails, IView>(),
                                 c.LazyResolve<VitalController, ChartDetails>(),
                                 c.LazyResolve<PatientInformationController, ChartDetails, IView>(),
                                 c.LazyResolve<OtherPatientInfoController, ChartDetails, IView>(),
                                 c.LazyResolve<PatientChartLabsController, ChartDetails, IView>(),
                                 c.LazyResolve<PmhxMedsAllergyController, ChartDetails, IView>(),
                                 c.LazyResolve<InjuryAssessmentController, ChartDetails, IView>(),
                                 c.LazyResolve<DrainsTubesController, ChartDetails>(),
                                 c.LazyResolve<ObstetricsController, ChartDetails>(),
                                 c.LazyResolve<SkinController, ChartDetails>(),
                                 c.LazyResolve<ExtremitiesController, ChartDetails>(),
                                 c.LazyResolve<NotepadController, ChartDetails>(),
                                 c.LazyResolve<NeuroController, IView>(),
                                 c.LazyResolve<ComplaintHistoryController>(),
                                 c.LazyResolve<DispatchChartController>(),
                                 c.LazyResolve<AssociatedPatientsController>(),
                                 c.LazyResolve<ReferringReceivingController, ChartDetails, IView>(),
                                 c.LazyResolve<CrewController, ChartDetails>(),
                                 c.LazyResolve<FluidsController, ChartDetails>(),
                                 c.LazyResolve<BillingInformationController, IView>(),
                                 c.LazyResolve<ToolboxController, ChartDetails>(),
                                 c.LazyResolve<QuickActionController, ChartDetails>(),
                                 c.LazyResolve<ProtocolController, ChartDetails, IView>(),
                                 c.LazyResolve<CBDefaultController, ChartDetails, string>(),
                                 c.LazyResolve<EkgImportAttachmentController, ChartDetails>(),
                                 c.LazyResolve<SignatureController, ChartDetails>(),
                                 c.LazyResolve<ChartController>(),
                                 c.LazyResolve<ChartController, ChartDetails>(),
                                 c.LazyResolve<PatientChartMedsIVController, ChartDetails, IView, Dictionary<string, TableRow> >(),
                                 c.LazyResolve<TimesController, ChartDetails, TableRow>(), c.LazyResolve<DocumentViewController>(), c.LazyResolve<PrintPreviewController>(), c.LazyResolve<ChartUploadStatusController>(),
                                 c.LazyResolve<DataValidationSummaryController>(),c.LazyResolve<EKGImportController, ChartDetails>(),
                                 c.LazyResolve<AutomatedCollisionController, IView>(),c.LazyResolve<AcnUsedController, IView>(), c.LazyResolve<CCSCHPIController, IView>(), c.LazyResolve<SceneController, IView>(), c.LazyResolve<FollowupController, IView>(),
                                 c.Resolve<AuditController>(),
                                 c.Resolve<IConfigurationService>(),
                                 c.Resolve<IMessageBoxService>(),
                                 c.Resolve<IChartService>(),
                                 c.Resolve<IActivityLogService>(),
                                 c.Resolve<IQuickActionService>(),
                                 c.Resolve<INetworkStatusService>(),
                                 c.Resolve<IMessenger>(),
                                 c.Resolve<IMetadataProvider>(),
                                 c.Resolve<ILookupService>(),
                                 c.Resolve<ICrewService>(),
                                 c.Resolve<UnitSettingsController>(),
                                 c.Resolve<IPatientInformationService>(),c.LazyResolve<ERMobileChatController>(), c.LazyResolve<NarrativeController>(), c.Resolve<IDispatchService>(), c.LazyResolve<CustomElementsController>(), c.LazyResolve
                                    <Controllers.CloseChartController, ChartDetails>(),c.LazyResolve<NFIRSController>(),c.Resolve<GatewayController>(),new NemsisExportService(), c.Resolve<Application.Services.Interfaces.INemsisService>()));


      // The runtime DispatchDetails d is inserted as the second argument to NewChart.
      // HomeController and AssociatedPatientsController hold this entry as Func<DispatchDetails,
      // ChartController>.
      container.Register<ChartController, DispatchDetails>(
        (c, d) =>
        ChartController.NewChart(c.Resolve<ConnectionManagerSQLite>(), d,
                                 c.LazyResolve<ChartViewModel>(),
                                 c.LazyResolve<ActivityLogController, ChartDetails, IView>(),
                                 c.LazyResolve<VitalController, ChartDetails>(),
                                 c.LazyResolve<PatientInformationController, ChartDetails, IView>(),
                                 c.LazyResolve<OtherPatientInfoController, ChartDetails, IView>(),
                                 c.LazyResolve<PatientChartLabsController, ChartDetails, IView>(),
                                 c.LazyResolve<PmhxMedsAllergyController, ChartDetails, IView>(),
                                 c.LazyResolve<InjuryAssessmentController, ChartDetails, IView>(),
                                 c.LazyResolve<DrainsTubesController, ChartDetails>(),
                                 c.LazyResolve<ObstetricsController, ChartDetails>(),
                                 c.LazyResolve<SkinController, ChartDetails>(),
                                 c.LazyResolve<ExtremitiesController, ChartDetails>(),
                                 c.LazyResolve<NotepadController, ChartDetails>(),
                                 c.LazyResolve<NeuroController, IView>(),
                                 c.LazyResolve<ComplaintHistoryController>(),
                                 c.LazyResolve<DispatchChartController>(),
                                 c.LazyResolve<AssociatedPatientsController>(),
                                 c.LazyResolve<ReferringReceivingController, ChartDetails, IView>(),
                                 c.LazyResolve<CrewController, ChartDetails>(),
                                 c.LazyResolve<FluidsController, ChartDetails>(),
                                 c.LazyResolve<BillingInformationController, IView>(),
                                 c.LazyResolve<ToolboxController, ChartDetails>(),
                                 c.LazyResolve<QuickActionController, ChartDetails>(),
                                 c.LazyResolve<ProtocolController, ChartDetails, IView>(),
                                 c.LazyResolve<CBDefaultController, ChartDetails, string>(),
                                 c.LazyResolve<EkgImportAttachmentController, ChartDetails>(),
                                 c.LazyResolve<SignatureController, ChartDetails>(),
                                 c.LazyResolve<ChartController>(),
                                 c.LazyResolve<ChartController, ChartDetails>(),                                
                                 c.LazyResolve
                                 <PatientChartMedsIVController, ChartDetails, IView, Dictionary<string, TableRow>>(),
                                 c.LazyResolve<TimesController, ChartDetails, TableRow>(), c.LazyResolve<DocumentViewController>(), c.LazyResolve<PrintPreviewController>(), c.LazyResolve<ChartUploadStatusController>(),
                                 c.LazyResolve<DataValidationSummaryController>(), c.LazyResolve<EKGImportController, ChartDetails>(),
                                 c.LazyResolve<AutomatedCollisionController, IView>(), c.LazyResolve<AcnUsedController, IView>(), c.LazyResolve<CCSCHPIController, IView>(), c.LazyResolve<SceneController, IView>(), c.LazyResolve<FollowupController, IView>(),
                                 c.Resolve<AuditController>(),
                                 c.Resolve<IConfigurationService>(),
                                 c.Resolve<IMessageBoxService>(),
                                 c.Resolve<IChartService>(),
                                 c.Resolve<IActivityLogService>(),
                                 c.Resolve<IQuickActionService>(),
                                 c.Resolve<INetworkStatusService>(),
                                 c.Resolve<IMessenger>(),
                                 c.Resolve<IMetadataProvider>(),
                                 c.Resolve<ILookupService>(),
                                 c.Resolve<ICrewService>(),
                                 c.Resolve<UnitSettingsController>(),
                                 c.Resolve<IPatientInformationService>(), c.LazyResolve<ERMobileChatController>(), c.LazyResolve<NarrativeController>(),
                                 c.Resolve<IDispatchService>(), c.LazyResolve<CustomElementsController>(), c.LazyResolve
                                                        <Controllers.CloseChartController, ChartDetails>(),c.LazyResolve<NFIRSController>(), c.Resolve<GatewayController>(), new NemsisExportService(), c.Resolve<Application.Services.Interfaces.INemsisService>()));

      // Calls OpenChart with the runtime ChartDetails d. The patient-record, dispatch, quick
      // action, associated patients and home controllers, and the chart entries themselves, all
      // reach this entry through Func<ChartDetails, ChartController>.
      container.Register<ChartController, ChartDetails>(
        (c, d) =>
        ChartController.OpenChart(c.Resolve<ConnectionManagerSQLite>(), d, 
                                  c.LazyResolve<ChartViewModel>(),
                                  c.LazyResolve<ActivityLogController, ChartDetails, IView>(),
                                  c.LazyResolve<VitalController, ChartDetails>(),
                                  c.LazyResolve<PatientInformationController, ChartDetails, IView>(),
                                  c.LazyResolve<OtherPatientInfoController, ChartDetails, IView>(),
                                  c.LazyResolve<PatientChartLabsController, ChartDetails, IView>(),
                                  c.LazyResolve<PmhxMedsAllergyController, ChartDetails, IView>(),
                                  c.LazyResolve<InjuryAssessmentController, ChartDetails, IView>(),
                                  c.LazyResolve<DrainsTubesController, ChartDetails>(),
                                  c.LazyResolve<ObstetricsController, ChartDetails>(),
                                  c.LazyResolve<SkinController, ChartDetails>(),
                                  c.LazyResolve<ExtremitiesController, ChartDetails>(),
                                  c.LazyResolve<NotepadController, ChartDetails>(),
                                  c.LazyResolve<NeuroController, IView>(),
                                  c.LazyResolve<ComplaintHistoryController>(),
                                  c.LazyResolve<DispatchChartController>(),
                                  c.LazyResolve<AssociatedPatientsController>(),
                                  c.LazyResolve<ReferringReceivingController, ChartDetails, IView>(),
                                  c.LazyResolve<CrewController, ChartDetails>(),
                                  c.LazyResolve<FluidsController, ChartDetails>(),
                                  c.LazyResolve<BillingInformationController, IView>(),
                                  c.LazyResolve<ToolboxController, ChartDetails>(),
                                  c.LazyResolve<QuickActionController, ChartDetails>(),
                                  c.LazyResolve<ProtocolController, ChartDetails, IView>(),
                                  c.LazyResolve<CBDefaultController, ChartDetails, string>(),
                                  c.LazyResolve<EkgImportAttachmentController, ChartDetails>(),
                                  c.LazyResolve<SignatureController, ChartDetails>(),
                                  c.LazyResolve<ChartController>(),
                                  c.LazyResolve<ChartController, ChartDetails>(),
                                  c.LazyResolve<PatientChartMedsIVController, ChartDetails, IView, Dictionary<string, TableRow>>(),
                                  c.LazyResolve<TimesController, ChartDetails, TableRow>(), c.LazyResolve<DocumentViewController>(), c.LazyResolve<PrintPreviewController>(), c.LazyResolve<ChartUploadStatusController>(),
                                  c.LazyResolve<DataValidationSummaryController>(), c.LazyResolve<EKGImportController, ChartDetails>(),
                                c.LazyResolve<AutomatedCollisionController, IView>(), c.LazyResolve<AcnUsedController, IView>(), c.LazyResolve<CCSCHPIController, IView>(), c.LazyResolve<SceneController, IView>(),c.LazyResolve<FollowupController, IView>(),
                                c.Resolve<AuditController>(),
                                  c.Resolve<IConfigurationService>(),
                                  c.Resolve<IMessageBoxService>(),
                                  c.Resolve<IChartService>(),
                                  c.Resolve<IActivityLogService>(),
                                  c.Resolve<IQuickActionService>(),
                                  c.Resolve<INetworkStatusService>(),
                                  c.Resolve<IMessenger>(),
                                  c.Resolve<IMetadataProvider>(),
                                  c.Resolve<ILookupService>(),
                                  c.Resolve<ICrewService>(),
                                  c.Resolve<UnitSettingsController>(),
                                  c.Resolve<IPatientInformationService>(), c.LazyResolve<ERMobileChatController>(), c.LazyResolve<NarrativeController>(),
                                  c.Resolve<IDispatchService>(), c.LazyResolve<CustomElementsController>(), c.LazyResolve
                                                        <Controllers.CloseChartController, ChartDetails>(), 
                                                        c.LazyResolve<NFIRSController>(), c.Resolve<GatewayController>(), new NemsisExportService(), c.Resolve<Application.Services.Interfaces.INemsisService>()));
    }

    /// <summary>
    /// Registers splash, progress bar and chart upload status controllers, none of which takes a
    /// runtime argument.
    /// </summary>
    private static void RegisterMiscelleneousControllerDependencies(Container container)
    {
      // Resolves IPMHXMedsAllergyService eagerly. ApplicationController holds SplashController
      // only as a deferred delegate.
      container.Register(
        c => new SplashController(c.Resolve<SplashViewModel>(), c.Resolve<IMessenger>(), c.Resolve<IPMHXMedsAllergyService>()));

      // Signature, PDF signature and standard signature factories reach this entry through
      // parameterless delegates.
      container.Register(
        c => new ProgressBarController(c.Resolve<ProgressBarViewModel>(), c.Resolve<IMessenger>()));

      // Resolves the connection manager and GatewayController eagerly. The close-chart,
      // patient-record and chart factories take this entry lazily.
      container.Register(
         c => new ChartUploadStatusController(c.Resolve<ChartUploadStatusViewModel>(),
                                              c.Resolve<IMessenger>(),
                                              c.Resolve<IMessageBoxService>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));
    }

    /// <summary>
    /// Registers Communications and GatewayController, which many other factories resolve by the
    /// concrete type.
    /// </summary>
    private static void RegisterCommunications(Container container)
    {
      // Resolves the GatewayController registered in the next statement. That works because the
      // lookup happens when this factory runs, not while registering.
      container.Register(
        c => new Communications(c.Resolve<ConnectionManagerSQLite>(),c.Resolve<GatewayController>()));

      // Built from IGatewayConfiguration and ISendHttpRequest resolved from the container. Those
      // interfaces need their own entries in the container for this factory to succeed.
      container.Register(
        c => new GatewayController(c.Resolve<emsWebApi.gateway.IGatewayConfiguration>(), c.Resolve<ISendHttpRequest>()));
      
    }

    /// <summary>
    /// The connection configuration and SQLite connection manager that most data-facing controllers
    /// resolve eagerly.
    /// </summary>
    private static void RegisterConnectionController(Container container)
    {

      // OptiMobileContext.Current is read each time this factory runs, so the configuration
      // reflects the database name and DPArray current at resolve time.
      container.Register(
        c => new ConnectionManagerConfiguration(OptiMobileContext.Current.CurrentDatabaseName, OptiMobileContext.Current.DPArray));
      // The connection manager gets its configuration from the entry above.
      container.Register(
        c => new ConnectionManagerSQLite(c.Resolve<ConnectionManagerConfiguration>()));
    }

    /// <summary>
    /// Registers the validation controller and the top-level ApplicationController.
    /// </summary>
    private static void RegisterApplicationController(Container container)
    {
      // ApplicationController resolves this controller eagerly.
      container.Register(
        c => new ValidationController(c.Resolve<IValidationService>()));

      // Most dependencies are resolved eagerly, so building ApplicationController also builds the
      // login, alternate login, service setting, online authentication, validation and gateway
      // controllers. HomeController, SplashController and ERMobileChatController stay deferred
      // until the application controller calls their delegates.
      container.Register(
        c => new ApplicationController(c.Resolve<ConnectionManagerSQLite>(),
                                       c.Resolve<LoginController>(),
                                       c.Resolve<AlternateLoginController>(),
                                       c.Resolve<ServiceSettingController>(),
                                       c.LazyResolve<HomeController>(),
                                       c.Resolve<IMessageBoxService>(),
                                       c.Resolve<IMessenger>(),
                                       c.Resolve<IApplicationService>(),
                                       c.Resolve<IDataStoreService>(),
                                       c.Resolve<INetworkStatusService>(),
                                       c.Resolve<IConfigurationService>(),
                                       c.LazyResolve<SplashController>(),
                                       c.Resolve<IMetadataProvider>(),
                                       c.Resolve<IDatabase>(),
                                       c.Resolve<ILookupGateway>(),
                                       c.LazyResolve<ERMobileChatController>(),
                                       c.Resolve<GatewayController>(),
                                       c.Resolve<OktaOnlineAuthenticationController>(),
                                       c.Resolve<ValidationController>(),
                                       c.Resolve<IDeviceKeyService>()
                                       ));
    }

    /// <summary>
    /// Registers the login-related controllers that ApplicationController resolves eagerly.
    /// </summary>
    private static void RegisterLoginController(Container container)
    {
      // LoginViewModel and ApplicationController are passed as delegates. The lazy
      // ApplicationController is what lets ApplicationController resolve LoginController eagerly
      // without a cycle.
      container.Register(c => new LoginController(c.LazyResolve
                                                  <LoginViewModel>(),
                                                  c.Resolve
                                                  <IUserService>(),
                                                  c.Resolve
                                                  <IAuthenticationService>(),
                                                  c.Resolve
                                                  <IAuthorizationService>(),
                                                  c.Resolve
                                                  <IMessageBoxService>(),
                                                  c.LazyResolve
                                                  <ApplicationController>(),
                                                  c.Resolve
                                                  <IChartService>(), c.Resolve<INetworkStatusService>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<IAuthorizationGateway>(), c.Resolve<GatewayController>()));
            
      // Takes its view model lazily and resolves the message-box and authentication services
      // eagerly.
      container.Register(c => new AlternateLoginController(c.LazyResolve
                                                  <AlternateLoginViewModel>(), c.Resolve<IMessageBoxService>(), c.Resolve<IAuthenticationService>()));

      // ApplicationController resolves this controller eagerly. AdminController also holds it as a
      // deferred delegate.
      container.Register(c => new ServiceSettingController(c.LazyResolve
                                                           <ServiceSettingViewModel>(),
                                                           c.Resolve
                                                           <IMessageBoxService>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));

      // Takes its view model lazily and resolves the authentication service, connection manager
      // and gateway eagerly.
      container.Register(c => new OktaOnlineAuthenticationController(c.LazyResolve
                                                                     <OktaOnlineAuthenticationViewModel>(), c.Resolve<IAuthenticationService>(),
                                                                     c.Resolve
                                                                     <IMessageBoxService>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));

      
    }

    /// <summary>
    /// Registers HomeController and the controllers it builds eagerly, plus the document viewer
    /// that it takes lazily.
    /// </summary>
    private static void RegisterHomeControllerDependencies(Container container)
    {
            
      // Holds the OpenChart factory keyed by ChartDetails, and takes the upload status, print
      // preview and chat controllers lazily. HomeController resolves it eagerly.
      container.Register(c => new PatientRecordController(c.LazyResolve
                                                          <ChartController, ChartDetails>(),
                                                          c.Resolve
                                                          <IChartService>(),
                                                          c.Resolve
                                                          <IMessageBoxService>(),
                                                          c.Resolve
                                                          <IMessenger>(),
                                                          c.Resolve
                                                          <IMetadataProvider>(),
                                                          c.Resolve
                                                          <AuditController>(),
                                                          c.LazyResolve
                                                          <ChartUploadStatusController>(),
                                                          c.LazyResolve
                                                          <PrintPreviewController>(), c.LazyResolve
                                                          <ERMobileChatController>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));
            
      // Resolved eagerly by the dispatch, home and chart factories, so each of those builds asks
      // the container for it.
      container.Register(
        c =>
        new UnitSettingsController(c.Resolve<IUserService>(), c.Resolve<IUnitSettingService>(),
                                   c.Resolve
                                    <IConfigurationService>()));
            
      // Holds the OpenChart factory as Func<ChartDetails, ChartController>, and resolves
      // UnitSettingsController and GatewayController eagerly.
      container.Register(c => new DispatchController(c.Resolve<IDispatchService>(), c.Resolve<IMessageBoxService>(),
                                                       c.Resolve<IChartService>(), c.LazyResolve
                                                       <ChartController, ChartDetails>()
                                                       , c.Resolve<IUnitSettingService>(),
                                                       c.Resolve<IConfigurationService>(),
                                                       c.Resolve<UnitSettingsController>(),
                                                       c.Resolve<IMessenger>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));


      // IConfigurationService is passed here as a LazyResolve delegate, unlike the eager resolves
      // of the same interface elsewhere in this file.
      container.Register(
        c => new SupportController(c.Resolve<pelsaZo.Application.Services.Interfaces.ISupportService>(), c.Resolve<IMessageBoxService>(),
                                   c.LazyResolve
                                    <IConfigurationService>(), c.Resolve<ConnectionManagerSQLite>(), c.Resolve<GatewayController>()));


      // Holds ServiceSettingController lazily, and resolves the configuration and data store
      // services eagerly.
      container.Register(
        c => new AdminController(c.LazyResolve
                                 <ServiceSettingController>(), c.Resolve
                                                               <IConfigurationService>(),
                                 c.Resolve
                                  <IDataStoreService>(), c.Resolve<IMessageBoxService>()));
            
      // The home, protocol and chart factories take this entry as a parameterless deferred
      // delegate.
      container.Register(
        c => new DocumentViewController(c.Resolve<DocumentViewModel>(),c.Resolve<IMessageBoxService>(),
                                        c.Resolve<IDocumentViewerService>()));
 
      // Builds UnitSettings, Dispatch, Support, Admin and PatientRecord controllers eagerly, and
      // takes all three chart factories (new, new-from-dispatch, open) as delegates. It resolves
      // IGatewayController, a separate key from the concrete GatewayController that the other
      // entries use.
      container.Register(
        c => new HomeController(c.Resolve<ConnectionManagerSQLite>(),c.Resolve<HomeViewModel>(),
                                c.Resolve<UnitSettingsController>(), c.Resolve<DispatchController>(),
                                c.Resolve<SupportController>(),
                                c.Resolve<AdminController>(), c.Resolve<PatientRecordController>(),
                                c.LazyResolve<DocumentViewController>(),
                                c.Resolve<IApplicationService>(), c.LazyResolve
                                                             <ChartController>(),
                                c.LazyResolve
                                                             <ChartController, DispatchDetails>(),
                                c.LazyResolve
                                                             <ChartController, ChartDetails>(),
                                c.Resolve<INetworkStatusService>(),
                                c.Resolve<IDispatchService>(), c.Resolve<IMessageBoxService>(), c.Resolve<IMessenger>(), c.Resolve<IUserService>(), c.Resolve<IGatewayController>()));
    }
  }
}
