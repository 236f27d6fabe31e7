/*
 * Maps each view interface of pelsaZo.Application.Views.Interfaces to the 012 class that
 * implements it, as Funq factory lambdas run on every Resolve of that interface. Code that
 * resolves the interface gets the WPF class without naming it. Two factories also pull a
 * dependency from the same container, so those dependencies must be registered before such a view
 * is first resolved.
 */
using Funq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Framework;
using pelsaZo.Framework.Data.Sqlite;
using pelsaZo.Presentation.Views;

namespace pelsaZo.Presentation.Services
{
    /// <summary>
    /// Registers, for every view interface the 006 registrars resolve, the 012 window or control
    /// that implements it. The container builds a new view on each Resolve (the bootstrapper's
    /// default reuse is None), so every view model gets its own window.
    /// </summary>
    public class ViewRegistrar : IRegistrar
    {
        /// <summary>
        /// Only registers; no view is built here. Each lambda runs later, at Resolve. So the order
        /// of these calls, and of this registrar against the others, does not matter as long as
        /// every registration is done before the first Resolve.
        /// </summary>
        public void RegisterDependencies(Container container)
        {
            // The lambda receives the container as c. Views that need nothing from it ignore it
            // and call a parameterless constructor, which runs InitializeComponent. For
            // AcnPhoneCallBackPopupWindow, BloodProductPtaAdminPopupWindow and
            // ChartUploadStatusWindow it also sizes the window to a share of the primary screen.
            container.Register<IAcnDeltaForceView>(c => new AcnDeltaForcePopupWindow());
            container.Register<IAcnPhoneCallbackView>(c => new AcnPhoneCallBackPopupWindow());
            container.Register<IAcnSeatLocationView>(c => new AcnSeatLocationPopupWindow());
            container.Register<IAlternateLoginView>(c => new AlternateLoginViewWindow());
            container.Register<IBloodProductPtaAdminView>(c => new BloodProductPtaAdminPopupWindow());
            container.Register<IBodyPartSelectionView>(c => new BodyPartSelectionPopupWindow());
            container.Register<IChartUploadStatusView>(c => new ChartUploadStatusWindow());
            container.Register<IChartView>(c => new ChartViewWindow());
            container.Register<IDataValidationSummaryView>(c => new DataValidationSummaryWindow());
            container.Register<IDocumentViewerView>(c => new DocumentViewerWindow());
            // ERChat is handed the ConnectionManagerSQLite the container holds.
            // ConnectionManagerSQLite must itself be registered before an IERMobileChatView is
            // resolved, or this Resolve fails. Whether each chat gets the same connection manager
            // depends on how that type is registered.
            container.Register<IERMobileChatView>(c => new ERChat(c.Resolve<ConnectionManagerSQLite>()));
            container.Register<IEkgCasesView>(c => new EkgCasesWindow());
            container.Register<IEkgEventsView>(c => new EkgEventsWindow());
            container.Register<IEkgImportAttachmentView>(c => new EkgImportAttachmentWindow());
            container.Register<IEkgReportsView>(c => new EkgReportsWindow());
            container.Register<IEmailInformationView>(c => new EmailInformationPopupWindow());
            container.Register<IExternalReportView>(c => new ExternalReportPopupWindow());
            container.Register<IFollowupCommentView>(c => new FollowupCommentPopupWindow());
            // The IUserService call runs on every Resolve of IHomeView, so whether each HomeView
            // shares one user service follows that service's own registration.
            container.Register<IHomeView>(c => new HomeView(c.Resolve<IUserService>()));
            container.Register<IHospitalSearchView>(c => new HospitalSearchWindow());
            container.Register<IIabpMaintenanceView>(c => new IabpMaintenancePopupWindow());
            container.Register<IImmunizationView>(c => new ImmunizationPopupWindow());
            container.Register<ILoginView>(c => new LoginViewWindow());
            container.Register<IMedicationSearchView>(c => new MedicationSearchWindow());
            container.Register<INPPHistoryView>(c => new NPPHistoryPopupWindow());
            container.Register<INotepadView>(c => new NotepadWindow());
            container.Register<IOktaOnlineAuthenticationView>(c => new OktaOnlineAuthenticationWindow());
            container.Register<IOtherComplaintView>(c => new OtherComplaintPopupWindow());
            container.Register<IOtherEmsView>(c => new OtherEmsPopupWindow());
            container.Register<IPMHXMedsAllergySearchView>(c => new PMHXMedsAllergySearchViewWindow());
            container.Register<IPainQualityView>(c => new PainQualityViewWindow());
            container.Register<IPainScaleView>(c => new PainScalePopupWindow());
            container.Register<IPatientBillingDetailsView>(c => new PatientBillingDetailsPopupWindow());
            container.Register<IPatientChartIVView>(c => new PatientChartInitiatedPriorAssessmentPopupWindow());
            container.Register<IPatientChartLabView>(c => new PatientChartLabViewWindow());
            container.Register<IPatientChartMedsView>(c => new PatientChartMedicationInitiatedPriorAssessmentPopupWindow());
            container.Register<IPatientDetailsView>(c => new PatientDetailsViewWindow());
            container.Register<IPatientNeonatalAPGARView>(c => new PatientInformationNeonatalAPGARViewWindow());
            container.Register<IPatientNeonatalView>(c => new PatientNeonatalViewWindow());
            // PatientDetailPopupWindow lives in pelsaZo.Presentation.UserControls, not Views,
            // hence the qualified name. Its class name does not match the interface, so search by
            // the interface when changing this mapping.
            container.Register<IPatientRelationshipView>(c => new UserControls.PatientDetailPopupWindow());
            container.Register<IPediatricTraumaScoreView>(c => new PediatricTraumaScorePopupWindow());
            container.Register<IPhoneInformationView>(c => new PhoneInformationPopupWindow());
            container.Register<IPhysicianView>(c => new PhysicianPopupWindow());
            container.Register<IPrintPreviewView>(c => new PrintPreviewWindow());
            container.Register<IProgressBarView>(c => new ProgressBarWindow());
            container.Register<IQuickActionHistory>(c => new QuickActionHistory());
            container.Register<IQuickActionView>(c => new QuickActionWindow());
            container.Register<ISearchView>(c => new SearchWindow());
            container.Register<ISecondarySurveyView>(c => new SecondarySurveyViewWindow());
            container.Register<ISedationView>(c => new SedationWindow());
            container.Register<IServiceSettingView>(c => new ServiceSettingsViewWindow());
            container.Register<ISplashView>(c => new SplashViewWindow());
            container.Register<IStrokeScaleScoresPopupWindowView>(c => new StrokeScaleScoresPopupWindow());
            container.Register<ITimesView>(c => new TiemsWindowViewControl());
            container.Register<IToolboxView>(c => new ToolboxPopupWindow());
            container.Register<IVitalsView>(c => new Vitals());
        }
    }
}
