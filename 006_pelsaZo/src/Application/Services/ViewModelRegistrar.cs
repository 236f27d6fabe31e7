/*
 * Registers factory lambdas with a Funq container so each of the application's view models can be
 * built on request, usually from its view interface and, for a few, from extra services or an
 * argument. RegisterDependencies calls RegisterViewModels first and then adds its own entries.
 * Both methods only record lambdas, so no view model is built and no view is resolved while this
 * registrar runs. Any view or service a factory resolves therefore has to be registered by the
 * time that view model is first requested. Three view models are registered in both methods with
 * identical factories.
 */
using pelsaZo.Application.ViewModels;
using Funq;
using pelsaZo.Framework;
using pelsaZo.Application.Views.Interfaces;
using pelsaZo.Application.Views.Adorners;
using pelsaZo.Application.Services.Interfaces;

namespace pelsaZo.Application.Services
{
   public class ViewModelRegistrar : IRegistrar
   {
      /// <summary>
      /// Call order matters only for the three view models registered in both methods: their
      /// entries here are added after the ones in RegisterViewModels. Change both copies together
      /// so the result stays the same whichever entry the container ends up using.
      /// </summary>
      public void RegisterDependencies(Container container)
      {
         RegisterViewModels(container);
         // The view interface is resolved inside the lambda, so it is looked up each time the
         // factory runs; if INotepadView has no registration, the failure appears when
         // NotepadViewModel is requested rather than here.
         container.Register<NotepadViewModel>(c =>
            {
               var notepadViewModel = new NotepadViewModel(c.Resolve<INotepadView>());
               return notepadViewModel;
            });

         // Identical to the PainQualityViewModel registration in RegisterViewModels, which was
         // added just before this one.
         container.Register<PainQualityViewModel>(c =>
            {
               var painQualityViewModel = new PainQualityViewModel(c.Resolve<IPainQualityView>());
               return painQualityViewModel;
            });

         container.Register<PatientRelationshipViewModel>(c =>
            {
               var patientRelationshipViewModel = new PatientRelationshipViewModel(c.Resolve<IPatientRelationshipView>());
               return patientRelationshipViewModel;
            });

         // This overload registers a factory that takes an IAdorner argument, so callers have to
         // resolve BodyPartSelectionViewModel with an adorner supplied. That adorner becomes the
         // second constructor argument, between the view and the ILookupService, both of which the
         // container resolves.
         container.Register<BodyPartSelectionViewModel, IAdorner>((c, bodyPart) =>
            {
               var bodyPartSelectionViewModel = new BodyPartSelectionViewModel(c.Resolve<IBodyPartSelectionView>(), bodyPart, c.Resolve<ILookupService>());
               return bodyPartSelectionViewModel;
            });

         container.Register<ImmunizationViewModel>(c =>
         {
            var immunizationViewModel = new ImmunizationViewModel(c.Resolve<IImmunizationView>());
            return immunizationViewModel;
         });

         container.Register<PhysicianViewModel>(c =>
         {
            var physicianViewModel = new PhysicianViewModel(c.Resolve<IPhysicianView>());
            return physicianViewModel;
         });

         container.Register<HospitalSearchViewModel>(c =>
         {
            var hospitalSearchViewModel = new HospitalSearchViewModel(c.Resolve<IHospitalSearchView>());
            return hospitalSearchViewModel;
         });

         container.Register<PatientBillingDetailsViewModel>(c =>
         {
            var patientBillingDetailsViewModel = new PatientBillingDetailsViewModel(c.Resolve<IPatientBillingDetailsView>());
            return patientBillingDetailsViewModel;
         }); container.Register<PatientChartLabsEnzymesViewModel>(c =>
          {
             // Built with no constructor arguments, so this entry depends on nothing else in the
             // container; the coagulation entry below works the same way.
             var patientChartLabsEnzymesViewModel = new PatientChartLabsEnzymesViewModel();
             return patientChartLabsEnzymesViewModel;
          });
         container.Register<PatientChartLabsCoagulationViewModel>(c =>
         {
            var patientChartLabsCoagulationViewModel = new PatientChartLabsCoagulationViewModel();
            return patientChartLabsCoagulationViewModel;
         });

         container.Register<ToolboxViewModel>(c =>
         {
            var toolboxViewModel = new ToolboxViewModel(c.Resolve<IToolboxView>());
            return toolboxViewModel;
         });

         container.Register<QuickActionViewModel>(c =>
         {
            var quickActionViewModel = new QuickActionViewModel(c.Resolve<IQuickActionView>());
            return quickActionViewModel;
         });

         // Identical to the PatientChartLabViewModel registration in RegisterViewModels.
         container.Register<PatientChartLabViewModel>(c =>
         {
            var patientChartLabViewModel = new PatientChartLabViewModel(c.Resolve<IPatientChartLabView>());
            return patientChartLabViewModel;
         });

         // From here on the lambda parameter is named m, but it is still the container passed to
         // each factory, the same as c above.
         container.Register<ProtocolControlViewModel>(m =>
            {
               var vm = new ProtocolControlViewModel();
               return vm;
            });

         // PatientChartMedsIVViewModel takes no arguments, unlike PatientChartPtaIVViewModel
         // below, which needs a view.
         container.Register<PatientChartMedsIVViewModel>(m =>
         {
            var vm = new PatientChartMedsIVViewModel();
            return vm;
         });

         container.Register<PatientChartPtaIVViewModel>(m =>
         {
            // Resolves IPatientChartIVView, whose name lacks the Pta of the view model, so
            // searching by the view model's name will not find the view it depends on.
            var vm = new PatientChartPtaIVViewModel(m.Resolve<IPatientChartIVView>());
            return vm;
         });

         container.Register<AcnPhoneCallbackViewModel>(m =>
         {
            var vm = new AcnPhoneCallbackViewModel(m.Resolve<IAcnPhoneCallbackView>());
            return vm;
         });

         container.Register<AcnDeltaForceViewModel>(m =>
           {
              var vm = new AcnDeltaForceViewModel(m.Resolve<IAcnDeltaForceView>());
              return vm;
           });

         container.Register<ExternalReportViewModel>(m =>
         {
            var vm = new ExternalReportViewModel(m.Resolve<IExternalReportView>());
            return vm;
         });

         container.Register<FollowupCommentViewModel>(m =>
           {
              var vm = new FollowupCommentViewModel(m.Resolve<IFollowupCommentView>());
              return vm;
           });

         container.Register<AcnSeatLocationViewModel>(m =>
           {
              var vm = new AcnSeatLocationViewModel(m.Resolve<IAcnSeatLocationView>());
              return vm;
           });

         container.Register<NPPHistoryViewModel>(m =>
         {
            var vm = new NPPHistoryViewModel(m.Resolve<INPPHistoryView>());
            return vm;
         });

         // The view model is spelled OtherComplient while its view interface is
         // IOtherComplaintView; use each spelling as written.
         container.Register<OtherComplientViewModel>(m =>
         {
            var vm = new OtherComplientViewModel(m.Resolve<IOtherComplaintView>());
            return vm;
         });

         container.Register<PatientChartPtaMedsViewModel>(m =>
           {
              // Pairs with IPatientChartMedsView, again without Pta, like the IV view model above.
              var vm = new PatientChartPtaMedsViewModel(m.Resolve<IPatientChartMedsView>());
              return vm;
           });

         container.Register<TimesViewModel>(m =>
            {
               var vm = new TimesViewModel(m.Resolve<ITimesView>());
               return vm;
            });

         // Needs no view or service, so it does not depend on any other registration.
         container.Register<CBDefaultViewModel>(m =>
           {
              var vm = new CBDefaultViewModel();
              return vm;
           });

         container.Register<DocumentViewModel>(m =>
            {
               // The view interface here is IDocumentViewerView, not a name matching
               // DocumentViewModel.
               var viewModel = new DocumentViewModel(m.Resolve<IDocumentViewerView>());
               return viewModel;
            });

         container.Register<PrintPreviewViewModel>(m =>
            {
               var viewModel = new PrintPreviewViewModel(m.Resolve<IPrintPreviewView>());
               return viewModel;
            });

         container.Register<SedationViewModel>(m =>
         {
            var viewModel = new SedationViewModel(m.Resolve<ISedationView>());
            return viewModel;
         });

         container.Register<EmailInformationViewModel>(m =>
            {
               var viewModel = new EmailInformationViewModel(m.Resolve<IEmailInformationView>());
               return viewModel;
            });

         container.Register<PhoneInformationViewModel>(m =>
           {
              var viewModel = new PhoneInformationViewModel(m.Resolve<IPhoneInformationView>());
              return viewModel;
           });
         container.Register<OtherEmsViewModel>(m =>
         {
            var viewModel = new OtherEmsViewModel(m.Resolve<IOtherEmsView>());
            return viewModel;
         });
         // Identical to the PainScaleViewModel registration in RegisterViewModels.
         container.Register<PainScaleViewModel>(c =>
         {
            var painScaleViewModel = new PainScaleViewModel(c.Resolve<IPainScaleView>());
            return painScaleViewModel;
         });

         container.Register<BloodProductAdminViewModel>(c =>
         {
            // Resolves IBloodProductPtaAdminView, whose name carries Pta while the view model's
            // does not.
            var bloodProductAdminViewModel = new BloodProductAdminViewModel(c.Resolve<IBloodProductPtaAdminView>());
            return bloodProductAdminViewModel;
         });

         container.Register<StrokeScaleScoresViewModel>(m =>
         {
            // Depends on IStrokeScaleScoresPopupWindowView, which must be registered before
            // StrokeScaleScoresViewModel is requested.
            var viewModel = new StrokeScaleScoresViewModel(m.Resolve<IStrokeScaleScoresPopupWindowView>());
            return viewModel;
         });
      }

      /// <summary>
      /// Static and private, it uses only the container it is given; RegisterDependencies runs it
      /// before its own registrations.
      /// </summary>
      private static void RegisterViewModels(Container container)
      {
         // In this method every factory passes only its resolved view to the constructor, except
         // ChartViewModel, which needs two more services, and NarrativeViewModel, which takes
         // nothing.
         container.Register<LoginViewModel>(c =>
         {
            var loginViewModel = new LoginViewModel(c.Resolve<ILoginView>());
            return loginViewModel;
         });

         container.Register<OktaOnlineAuthenticationViewModel>(c =>
         {
            var oktaOnlineAuthenticationViewModel = new OktaOnlineAuthenticationViewModel(c.Resolve<IOktaOnlineAuthenticationView>());
            return oktaOnlineAuthenticationViewModel;
         });

         container.Register<SplashViewModel>(c =>
         {
            var splashViewModel = new SplashViewModel(c.Resolve<ISplashView>());
            return splashViewModel;
         });

         container.Register<ProgressBarViewModel>(c =>
         {
            var progressBarViewModel = new ProgressBarViewModel(c.Resolve<IProgressBarView>());
            return progressBarViewModel;
         });

         container.Register<ChartUploadStatusViewModel>(c =>
         {
            var chartUploadStatusViewModel = new ChartUploadStatusViewModel(c.Resolve<IChartUploadStatusView>());
            return chartUploadStatusViewModel;
         });

         container.Register<AlternateLoginViewModel>(c =>
         {
            var alternateLoginViewModel = new AlternateLoginViewModel(c.Resolve<IAlternateLoginView>());
            return alternateLoginViewModel;
         });

         container.Register<ServiceSettingViewModel>(c =>
         {
            var serviceSettingViewModel = new ServiceSettingViewModel(c.Resolve<IServiceSettingView>());
            return serviceSettingViewModel;
         });

         container.Register<HomeViewModel>(c =>
         {
            var homeViewModel = new HomeViewModel(c.Resolve<IHomeView>());
            return homeViewModel;
         });

         // ChartViewModel is the only factory in this method that resolves more than its view. It
         // also needs IChartService and the framework's IMessageBoxService, so all three must be
         // registered before a chart view model is requested, or that request fails.
         container.Register<ChartViewModel>(c =>
         {
            var chartViewModel = new ChartViewModel(c.Resolve<IChartView>(),
               c.Resolve<IChartService>(),
               c.Resolve<Framework.Services.Interfaces.IMessageBoxService>());
            return chartViewModel;
         });

         container.Register<PatientDetailsViewModel>(c =>
         {
            var patientDetailsViewModel = new PatientDetailsViewModel(c.Resolve<IPatientDetailsView>());
            return patientDetailsViewModel;
         });

         container.Register<PatientNeonatalViewModel>(c =>
         {
            var patientNeonatalViewModel = new PatientNeonatalViewModel(c.Resolve<IPatientNeonatalView>());
            return patientNeonatalViewModel;
         });

         container.Register<PatientNeonatalApgarViewModel>(c =>
         {
            var patientNeonataAPGARViewModel = new PatientNeonatalApgarViewModel(c.Resolve<IPatientNeonatalAPGARView>());
            return patientNeonataAPGARViewModel;
         });

         container.Register<PMHXMedsAllergySearchViewModel>(c =>
         {
            var pMHXMedsAllergySearchViewModel = new PMHXMedsAllergySearchViewModel(c.Resolve<IPMHXMedsAllergySearchView>());
            return pMHXMedsAllergySearchViewModel;
         });

         container.Register<SearchViewModel>(c =>
         {
            var searchViewModel = new SearchViewModel(c.Resolve<ISearchView>());
            return searchViewModel;
         });

         container.Register<MedicationSearchViewModel>(c =>
         {
            var medicationSearchViewModel = new MedicationSearchViewModel(c.Resolve<IMedicationSearchView>());
            return medicationSearchViewModel;
         });

         container.Register<VitalsViewModel>(c =>
         {
            var vitalsViewModel = new VitalsViewModel(c.Resolve<IVitalsView>());
            return vitalsViewModel;
         });

         // Also registered, identically, in RegisterDependencies after this method returns.
         container.Register<PainQualityViewModel>(c =>
         {
            var painQualityViewModel = new PainQualityViewModel(c.Resolve<IPainQualityView>());
            return painQualityViewModel;
         });

         container.Register<EkgImportAttachmentViewModel>(c =>
         {
            var ekgImportAttachmentViewModel = new EkgImportAttachmentViewModel(c.Resolve<IEkgImportAttachmentView>());
            return ekgImportAttachmentViewModel;
         });

         container.Register<IabpMaintenanceViewModel>(c =>
         {
            var iabpMaintenanceViewModel = new IabpMaintenanceViewModel(c.Resolve<IIabpMaintenanceView>());
            return iabpMaintenanceViewModel;
         });

         container.Register<SecondarySurveyViewModel>(c =>
         {
            var secondarySurveyViewModel = new SecondarySurveyViewModel(c.Resolve<ISecondarySurveyView>());
            return secondarySurveyViewModel;
         });

         // Also registered, identically, in RegisterDependencies after this method returns.
         container.Register<PatientChartLabViewModel>(c =>
         {
            var patientChartLabViewModel = new PatientChartLabViewModel(c.Resolve<IPatientChartLabView>());
            return patientChartLabViewModel;
         });
         container.Register<PediatricTraumaScoreViewModel>(c => {
            var pediatricTraumaScoreViewModel = new PediatricTraumaScoreViewModel(c.Resolve<IPediatricTraumaScoreView>());
            return pediatricTraumaScoreViewModel;
         });

         container.Register<DataValidationSummaryViewModel>(c =>
         {
            var dataValidationSummaryViewModel = new DataValidationSummaryViewModel(c.Resolve<IDataValidationSummaryView>());
            return dataValidationSummaryViewModel;
         });
         container.Register<EkgCasesViewModel>(c =>
         {
            var ekgCasesViewModel = new EkgCasesViewModel(c.Resolve<IEkgCasesView>());
            return ekgCasesViewModel;
         });
         container.Register<EkgEventViewModel>(c =>
         {
            // EkgEventViewModel resolves IEkgEventsView, with a plural Events.
            var ekgEventsViewModel = new EkgEventViewModel(c.Resolve<IEkgEventsView>());
            return ekgEventsViewModel;
         });
         container.Register<EkgReportsViewModel>(c =>
         {
            var ekgReportsViewModel = new EkgReportsViewModel(c.Resolve<IEkgReportsView>());
            return ekgReportsViewModel;
         });
         container.Register<QuickActionHistoryViewModel>(c =>
         {
            // The view interface here is IQuickActionHistory, without a View suffix.
            var quickActionHistoryViewModel = new QuickActionHistoryViewModel(c.Resolve<IQuickActionHistory>());
            return quickActionHistoryViewModel;
         });

         container.Register<ERMobileChatViewModel>(c =>
         {
            var eRMobileChatViewModel = new ERMobileChatViewModel(c.Resolve<IERMobileChatView>());
            return eRMobileChatViewModel;
         });

         // Also registered, identically, in RegisterDependencies after this method returns.
         container.Register<PainScaleViewModel>(c =>
         {
            var painScaleViewModel = new PainScaleViewModel(c.Resolve<IPainScaleView>());
            return painScaleViewModel;
         });
         container.Register<NarrativeViewModel>(c =>
         {
            // Created with no constructor arguments, so resolving it needs no other registration.
            var narrativeViewModel = new NarrativeViewModel();
            return narrativeViewModel;
         });
      }
   }
}
