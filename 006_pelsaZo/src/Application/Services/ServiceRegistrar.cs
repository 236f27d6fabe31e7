/*
 * Fills a Funq container with factories that map each service and gateway interface to a concrete
 * class, so that later Resolve calls can build the whole object graph. RegisterDependencies runs
 * the registration groups in turn: a SQLite connection manager, home-view and authentication
 * services, framework services, data gateways, chart services, vitals services and lookup
 * services. Most database gateways take a resolved IDatabase, the emsWebApi gateways take a
 * gateway configuration and an HTTP request sender, and the services are built on top of those
 * gateways. Each factory resolves its dependencies only when it runs, so a group may use types
 * that a later group registers.
 */
using Funq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Gateways;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.emsWebApi.gateway;
using pelsaZo.Framework;
using pelsaZo.Framework.Data;
using pelsaZo.Framework.Messaging;
using pelsaZo.Framework.Services;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Database;
using pelsaZo.Framework.Data.Sqlite;
using evteZa.BillingCmsLevel;
using IUserGateway = pelsaZo.Data.Gateways.Interfaces.IUserGateway;
using UserGateway = pelsaZo.Data.Gateways.UserGateway;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// The only public entry point is RegisterDependencies. All grouping methods are static and
    /// keep no state, so one instance can register into any container passed to it.
    /// </summary>
    public class ServiceRegistrar : IRegistrar
    {
        #region Methods

        #region IRegistrar Members

        /// <summary>
        /// The order of these calls does not limit which dependencies a service can use, because
        /// factories look up their dependencies at Resolve time. For example, IChartService is
        /// registered in RegisterHomeViewServices but needs ILookupService, which
        /// RegisterLookupServices adds last. Every registration must still be in place before the
        /// first Resolve of a type that needs it.
        /// </summary>
        public void RegisterDependencies(Container container)
        {
            RegisterConnectionController(container);

            RegisterHomeViewServices(container);

            RegisterFrameworkServices(container);

            RegisterGatewayServices(container);

            RegisterChartViewServices(container);

            RegisterVitalsViewServices(container);

            RegisterLookupServices(container);
        }

        private static void RegisterConnectionController(Container container)
        {
            // The database name and DPArray are read from OptiMobileContext.Current when this
            // factory runs, not when RegisterDependencies is called, so they reflect the context
            // at the time of resolution.
            container.Register(c => new ConnectionManagerConfiguration(OptiMobileContext.Current.CurrentDatabaseName, OptiMobileContext.Current.DPArray));
            // This is registered by its concrete type rather than an interface. NemsisService's
            // billing repository and ActivityLogService resolve ConnectionManagerSQLite by that
            // type.
            container.Register(c => new ConnectionManagerSQLite(c.Resolve<ConnectionManagerConfiguration>()));
        }

        private static void RegisterHomeViewServices(Container container)
        {
            // IUserGateway here is the alias for the local database gateway in
            // pelsaZo.Data.Gateways. The emsWebApi namespace has its own IUserGateway, which is
            // written out in full wherever the HTTP one is meant.
            container.Register<IUserService>(c => new UserService(c.Resolve<IUserGateway>()));
            container.Register<IAuthorizationService>(c => new AuthorizationService(c.Resolve<IUserGateway>()));
            // UnitSettingService depends on another service as well as a gateway. Resolving it
            // therefore also builds UserService and, through it, the local UserGateway.
            container.Register<IUnitSettingService>(c => new UnitSettingService(c.Resolve<IUserService>(), c.Resolve<IUnitSettingsGateway>()));
            container.Register<pelsaZo.Application.Services.Interfaces.ISupportService>(c => new SupportService(c.Resolve<ISupportGateway>()));
            // IChartService is served by PatientRecordService, which pulls in two services
            // registered by later methods: IPatientInformationService from
            // RegisterChartViewServices and ILookupService from RegisterLookupServices.
            container.Register<IChartService>(c => new PatientRecordService(c.Resolve<IUserGateway>(), c.Resolve<IChartGateway>(), c.Resolve<IPatientInformationService>(), c.Resolve<ILookupService>()));
            container.Register<IDispatchService>(c => new DispatchService(c.Resolve<IDispatchGateway>()));

            // GatewayController and the other emsWebApi gateways share IGatewayConfiguration and
            // ISendHttpRequest. This class resolves both but registers neither, so the container
            // needs them before any of these factories run.
            container.Register<pelsaZo.emsWebApi.gateway.IGatewayController>(
                c => new pelsaZo.emsWebApi.gateway.GatewayController(c.Resolve<pelsaZo.emsWebApi.gateway.IGatewayConfiguration>(), c.Resolve<pelsaZo.RESTService.ISendHttpRequest>()));

            // AuthenticationService receives two different user sources. IUserService reads
            // through the local database gateway, while emsWebApi.gateway.IUserGateway and
            // IAuthorizationGateway are the HTTP-based gateways registered in
            // RegisterGatewayServices.
            container.Register<IAuthenticationService>(c => new AuthenticationService(c.Resolve<INetworkStatusService>(), c.Resolve<IMessageBoxService>(), c.Resolve<emsWebApi.gateway.IAuthorizationGateway>(), c.Resolve<IUserService>(), c.Resolve<emsWebApi.gateway.IUserGateway>()));

            container.Register<IValidationService>(c => new ValidationService(c.Resolve<IValidationGateway>()));


            // The device key repository uses the same gateway configuration and HTTP sender, and
            // DeviceKeyService wraps it. The unqualified IGatewayConfiguration here is the same
            // type as the qualified name above, imported through pelsaZo.emsWebApi.gateway.
            container.Register<emsWebApi.gateway.IDeviceKeyRepository>(
                c => new DeviceKeyRepository(c.Resolve<IGatewayConfiguration>(), c.Resolve<pelsaZo.RESTService.ISendHttpRequest>()));
            container.Register<emsWebApi.gateway.IDeviceKeyService>(
                c => new DeviceKeyService(c.Resolve<emsWebApi.gateway.IDeviceKeyRepository>()));
        }

        private static void RegisterFrameworkServices(Container container)
        {
            // Unlike the factory registrations, this passes a ready object. One
            // ConfigurationService is created at registration time and returned on every Resolve.
            container.Register<IConfigurationService>(new ConfigurationService());

            // IDatabase is resolved but not registered by this class. Resolving DataStoreService,
            // or any database gateway, requires it to be in the container beforehand.
            container.Register<IDataStoreService>(c => new DataStoreService(c.Resolve<IDatabase>()));
            // MessageBoxService needs an IMessageBoxServiceView, which this class does not
            // register either.
            container.Register<IMessageBoxService>(c => new MessageBoxService(c.Resolve<IMessageBoxServiceView>()));
            // Messenger.Default is registered as is, so resolved IMessenger users and code that
            // reads Messenger.Default directly share one messenger.
            container.Register<IMessenger>(Messenger.Default);
            // The instance is created eagerly here, as with ConfigurationService above.
            container.Register<INetworkStatusService>(new NetworkStatusService());

            // This uses the fully qualified IDatabase, the same type as the plain IDatabase used
            // elsewhere through pelsaZo.Framework.Data.
            container.Register<IMetadataProvider>(c => new SQLiteMetadataProvider(c.Resolve<pelsaZo.Framework.Data.IDatabase>()));
        }

        private static void RegisterGatewayServices(Container container)
        {
            // Most gateways in this group take only the resolved IDatabase. CustomElementsGateway
            // takes no arguments, and the emsWebApi gateways take the HTTP configuration and
            // sender instead.
            container.Register<IUserGateway>(c => new UserGateway(c.Resolve<IDatabase>()));
            container.Register<ISupportGateway>(c => new SupportGateway(c.Resolve<IDatabase>()));
            container.Register<IChartGateway>(c => new ChartGateway(c.Resolve<IDatabase>()));

            container.Register<INemsisGateway>(c => new NemsisGateway(c.Resolve<IDatabase>()));
            container.Register<IDispatchGateway>(c => new DispatchGateway(c.Resolve<IDatabase>()));
            container.Register<IUnitSettingsGateway>(c => new UnitSettingsGateway(c.Resolve<IDatabase>()));
            container.Register<IActivityLogGateway>(c => new ActivityLogGateway(c.Resolve<IDatabase>()));
            container.Register<IPatientInformationGateway>(c => new PatientInformationGateway(c.Resolve<IDatabase>()));
            container.Register<IPMHXMedsAllergyGateway>(c => new PmhxMedsAllergyGateway(c.Resolve<IDatabase>()));
            container.Register<IVitalGateway>(c => new VitalGateway(c.Resolve<IDatabase>()));
            container.Register<ILookupGateway>(c => new LookupGateway(c.Resolve<IDatabase>()));
            container.Register<IStandardLayoutGateway>(c => new StandardLayoutGateway(c.Resolve<IDatabase>()));
            container.Register<IAssociatedPatientsGateway>(c => new AssociatedPatientsGateway(c.Resolve<IDatabase>()));
            container.Register<IOtherPatientInfoGateway>(c => new OtherPatientInfoGateway(c.Resolve<IDatabase>()));
            container.Register<IReferringReceivingGateway>(c => new ReferringReceivingGateway(c.Resolve<IDatabase>()));
            container.Register<ICrewGateway>(c => new CrewGateway(c.Resolve<IDatabase>()));
            container.Register<IBillingInformationGateway>(c => new BillingInformationGateway(c.Resolve<IDatabase>()));
            container.Register<IAutomatedCollisionGateway>(c => new AutomatedCollisionGateway(c.Resolve<IDatabase>()));
            container.Register<IFollowupGateway>(c => new FollowupGateway(c.Resolve<IDatabase>()));
            container.Register<IAcnUsedGateway>(c => new AcnUsedGateway(c.Resolve<IDatabase>()));
            container.Register<ICCSCHPIGateway>(c => new CCSCHPIGateway(c.Resolve<IDatabase>()));
            container.Register<ISceneGateway>(c => new SceneGateway(c.Resolve<IDatabase>()));
            container.Register<IQuickActionGateway>(c => new QuickActionGateway(c.Resolve<IDatabase>()));
            container.Register<IProtocolGateway>(c => new ProtocolGateway(c.Resolve<IDatabase>()));
            container.Register<IToolboxGateway>(c => new ToolboxGateway(c.Resolve<IDatabase>()));
            container.Register<IPatientChartMedsIVGateway>(c => new PatientChartMedsIVGateway(c.Resolve<IDatabase>()));
            container.Register<IDocumentViewerGateway>(c => new DocumentViewerGateway(c.Resolve<IDatabase>()));
            container.Register<IAuditGateway>(c => new AuditGateway(c.Resolve<IDatabase>()));
            container.Register<ICBDefaultGateway>(c => new CBEDefaultGateway(c.Resolve<IDatabase>()));
            container.Register<ISedationGateway>(c => new SedationGateway(c.Resolve<IDatabase>()));
            container.Register<IFluidGateway>(c => new FluidGateway(c.Resolve<IDatabase>()));
            container.Register<IElectronicSignatureGateway>(c => new ElectronicSignatureGateway(c.Resolve<IDatabase>()));
            // This type is fully qualified because its namespace, pelsaZo.Framework.Data.Gateway,
            // is not imported.
            container.Register<pelsaZo.Framework.Data.Gateway.IMobileExportGateway>(c => new pelsaZo.Framework.Data.Gateway.MobileExportGateway(c.Resolve<IDatabase>()));
            container.Register<ICustomElementsGateway>(c => new CustomElementsGateway());
            // This is the HTTP authorization gateway that AuthenticationService resolves in
            // RegisterHomeViewServices.
            container.Register<emsWebApi.gateway.IAuthorizationGateway>(
                c => new emsWebApi.gateway.AuthorizationGateway(c.Resolve<emsWebApi.gateway.IGatewayConfiguration>(), c.Resolve<pelsaZo.RESTService.ISendHttpRequest>()));
            container.Register<pelsaZo.emsWebApi.gateway.IUserGateway>(
                c => new pelsaZo.emsWebApi.gateway.UserGateway(c.Resolve<pelsaZo.emsWebApi.gateway.IGatewayConfiguration>(), c.Resolve<pelsaZo.RESTService.ISendHttpRequest>()));
            container.Register<emsWebApi.gateway.IUserGateway>(
                c => new pelsaZo.emsWebApi.gateway.UserGateway(c.Resolve<IGatewayConfiguration>(), c.Resolve<pelsaZo.RESTService.ISendHttpRequest>()));
            container.Register<INeuroGateway>(c => new NeuroGateway(c.Resolve<IDatabase>()));
            container.Register<IValidationGateway>(c => new ValidationGateway(c.Resolve<IDatabase>()));
        }

        private static void RegisterChartViewServices(Container container)
        {
            // Only INemsisGateway, IChartService and ConnectionManagerSQLite come from the
            // container. NemsisExportService, BillingCmsLevelController and
            // BillingCmsLevelRepository are created new inside the factory, and the repository
            // gets its connection from the manager registered first.
            container.Register<INemsisService>(c => new NemsisService(c.Resolve<INemsisGateway>(),
                new NemsisExportService(), c.Resolve<IChartService>(), new BillingCmsLevelController(new BillingCmsLevelRepository(c.Resolve<ConnectionManagerSQLite>()))));
            // ActivityLogService uses IVitalService, which RegisterVitalsViewServices adds after
            // this method runs. It also takes the lookup gateway directly and the SQLite
            // connection manager.
            container.Register<IActivityLogService>(c => new ActivityLogService(c.Resolve<IActivityLogGateway>(), c.Resolve<IVitalService>(), c.Resolve<ILookupGateway>(), c.Resolve<ConnectionManagerSQLite>()));
            container.Register<IPatientInformationService>(c => new PatientInformationService(c.Resolve<IPatientInformationGateway>()));
            container.Register<IPMHXMedsAllergyService>(c => new PmhxMedsAllergyService(c.Resolve<IPMHXMedsAllergyGateway>()));
            container.Register<IAssociatedPatientsService>(c => new AssociatedPatientsService(c.Resolve<IAssociatedPatientsGateway>()));
            // Several services in this group, such as NotepadService, HospitalSearchService,
            // TimesService and NarrativeService, take no constructor arguments and need nothing
            // from the container.
            container.Register<INotepadService>(c => new NotepadService());
            container.Register<ISecondarySurveyService>(c => new SecondarySurveyService(c.Resolve<ISecondarySurveyGateway>()));
            container.Register<IReferringReceivingService>(c => new ReferringReceivingService(c.Resolve<IReferringReceivingGateway>()));
            container.Register<ICrewService>(c => new CrewService(c.Resolve<ICrewGateway>()));
            container.Register<IOtherPatientInfoService>(c => new OtherPatientInfoService(c.Resolve<IOtherPatientInfoGateway>()));
            // ISecondarySurveyGateway is registered in this group rather than in
            // RegisterGatewayServices. It still gets the shared IDatabase and serves the
            // SecondarySurveyService registered a few lines above.
            container.Register<ISecondarySurveyGateway>(c => new SecondarySurveyGateway(c.Resolve<IDatabase>()));
            container.Register<IHospitalSearchService>(c => new HospitalSearchService());
            container.Register<IBillingInformationService>(c => new BillingInformationService(c.Resolve<IBillingInformationGateway>()));
            container.Register<IAutomatedCollisionService>(c => new AutomatedCollisionService(c.Resolve<IAutomatedCollisionGateway>()));
            container.Register<IFollowupService>(c => new FollowupService(c.Resolve<IFollowupGateway>()));
            container.Register<ICCSCHPIService>(c => new CCSCHPIService(c.Resolve<ICCSCHPIGateway>()));
            container.Register<ISceneService>(c => new SceneService(c.Resolve<ISceneGateway>()));
            container.Register<IAcnUsedService>(c => new AcnUsedService(c.Resolve<IAcnUsedGateway>()));
            container.Register<IQuickActionService>(c => new QuickActionService(c.Resolve<IQuickActionGateway>()));
            container.Register<IPatientChartsEnzymesService>(c => new PatientChartEnzymesService());
            container.Register<IFluidsService>(c => new FluidsService(c.Resolve<IFluidGateway>()));
            // ProtocolService also takes ILookupService, which RegisterLookupServices adds later.
            container.Register<IProtocolService>(c => new ProtocolService(c.Resolve<IProtocolGateway>(), c.Resolve<ILookupService>()));
            container.Register<IToolboxService>(c => new ToolboxService(c.Resolve<IToolboxGateway>()));
            container.Register<IPatientChartMedsIVService>(c => new PatientChartMedsIVService(c.Resolve<IPatientChartMedsIVGateway>()));
            container.Register<ITimesService>(c => new TimesService());
            container.Register<IDocumentViewerService>(c => new DocumentViewerService(c.Resolve<IDocumentViewerGateway>()));
            container.Register<IAuditService>(c => new AuditService(c.Resolve<IAuditGateway>()));
            container.Register<ICBDefaultService>(c => new CBDefaultService(c.Resolve<ICBDefaultGateway>()));
            container.Register<ISedationService>(c => new SedationService(c.Resolve<ISedationGateway>()));
            container.Register<IElectronicSignatureService>(c => new ElectronicSignatureService(c.Resolve<IElectronicSignatureGateway>()));
            container.Register<INarrativeService>(c => new NarrativeService());
            container.Register<ICustomElementsService>(c => new CustomElementsService(c.Resolve<ICustomElementsGateway>()));
            container.Register<INeuroService>(c => new NeuroService(c.Resolve<INeuroGateway>()));
        }

        private static void RegisterVitalsViewServices(Container container)
        {
            // IVitalService is also needed by ActivityLogService in the chart group.
            container.Register<IVitalService>(c => new VitalService(c.Resolve<IVitalGateway>()));
            container.Register<IStandardLayoutService>(c => new StandardLayoutService(c.Resolve<IStandardLayoutGateway>()));
        }

        private static void RegisterLookupServices(Container container)
        {
            // ILookupService is resolved by PatientRecordService and ProtocolService. It wraps the
            // same ILookupGateway registration that ActivityLogService receives directly.
            container.Register<ILookupService>(c => new LookupService(c.Resolve<ILookupGateway>()));
        }

        #endregion

        #endregion
    }
}
