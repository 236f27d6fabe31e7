namespace pelsaZo.Data.Gateways {
    /// <summary>
    ///   The pick-list queries of the lookup gateways, kept in LookupQueriesResource.resx and read by name.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LookupQueriesResource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LookupQueriesResource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("pelsaZo.Data.Gateways.LookupQueriesResource", typeof(LookupQueriesResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string ACCELERATIONS {
            get {
                return ResourceManager.GetString("ACCELERATIONS", resourceCulture);
            }
        }
        
        internal static string ACCESS {
            get {
                return ResourceManager.GetString("ACCESS", resourceCulture);
            }
        }
        
        internal static string ADDRESSNEGATIVE {
            get {
                return ResourceManager.GetString("ADDRESSNEGATIVE", resourceCulture);
            }
        }
        
        internal static string AgeType {
            get {
                return ResourceManager.GetString("AgeType", resourceCulture);
            }
        }
        
        internal static string AIRWAYACTION {
            get {
                return ResourceManager.GetString("AIRWAYACTION", resourceCulture);
            }
        }
        
        internal static string AIRWAYACTIONONE {
            get {
                return ResourceManager.GetString("AIRWAYACTIONONE", resourceCulture);
            }
        }
        
        internal static string AIRWAYPROCODE {
            get {
                return ResourceManager.GetString("AIRWAYPROCODE", resourceCulture);
            }
        }
        
        internal static string ALERTTYPE {
            get {
                return ResourceManager.GetString("ALERTTYPE", resourceCulture);
            }
        }
        
        internal static string ALLCITYFROMTB_PRCITY {
            get {
                return ResourceManager.GetString("ALLCITYFROMTB_PRCITY", resourceCulture);
            }
        }
        
        internal static string ALLSTATE {
            get {
                return ResourceManager.GetString("ALLSTATE", resourceCulture);
            }
        }
        
        internal static string ALSASSESSMENT {
            get {
                return ResourceManager.GetString("ALSASSESSMENT", resourceCulture);
            }
        }
        
        internal static string ALTHOMERESIDENCE {
            get {
                return ResourceManager.GetString("ALTHOMERESIDENCE", resourceCulture);
            }
        }
        
        internal static string ANATOMICLOCATION {
            get {
                return ResourceManager.GetString("ANATOMICLOCATION", resourceCulture);
            }
        }
        
        internal static string APGARPERTINENT {
            get {
                return ResourceManager.GetString("APGARPERTINENT", resourceCulture);
            }
        }
        
        internal static string AssignRoomForChartTitle {
            get {
                return ResourceManager.GetString("AssignRoomForChartTitle", resourceCulture);
            }
        }
        
        internal static string ASSOCIATEDUSER {
            get {
                return ResourceManager.GetString("ASSOCIATEDUSER", resourceCulture);
            }
        }
        
        internal static string ATTACHMENTCATEGORY {
            get {
                return ResourceManager.GetString("ATTACHMENTCATEGORY", resourceCulture);
            }
        }
        
        internal static string AUTHORIZATION {
            get {
                return ResourceManager.GetString("AUTHORIZATION", resourceCulture);
            }
        }
        
        internal static string AUTHORIZEDREPRESENTATIVE {
            get {
                return ResourceManager.GetString("AUTHORIZEDREPRESENTATIVE", resourceCulture);
            }
        }
        
        internal static string BackgroundImage {
            get {
                return ResourceManager.GetString("BackgroundImage", resourceCulture);
            }
        }
        
        internal static string BarriersToCare {
            get {
                return ResourceManager.GetString("BarriersToCare", resourceCulture);
            }
        }
        
        internal static string BASES {
            get {
                return ResourceManager.GetString("BASES", resourceCulture);
            }
        }
        
        internal static string BILLINGPRIORITY {
            get {
                return ResourceManager.GetString("BILLINGPRIORITY", resourceCulture);
            }
        }
        
        internal static string BILLINGSIGAUTHORIZATION {
            get {
                return ResourceManager.GetString("BILLINGSIGAUTHORIZATION", resourceCulture);
            }
        }
        
        internal static string BILLINGSIGSOURCE {
            get {
                return ResourceManager.GetString("BILLINGSIGSOURCE", resourceCulture);
            }
        }
        
        internal static string BILLPAYORS {
            get {
                return ResourceManager.GetString("BILLPAYORS", resourceCulture);
            }
        }
        
        internal static string BLOODPRODUCT {
            get {
                return ResourceManager.GetString("BLOODPRODUCT", resourceCulture);
            }
        }
        
        internal static string BloodType {
            get {
                return ResourceManager.GetString("BloodType", resourceCulture);
            }
        }
        
        internal static string BODYASSESSMENT {
            get {
                return ResourceManager.GetString("BODYASSESSMENT", resourceCulture);
            }
        }
        
        internal static string BODYPARTS {
            get {
                return ResourceManager.GetString("BODYPARTS", resourceCulture);
            }
        }
        
        internal static string BPDPERTINENT {
            get {
                return ResourceManager.GetString("BPDPERTINENT", resourceCulture);
            }
        }
        
        internal static string BPMETHOD {
            get {
                return ResourceManager.GetString("BPMETHOD", resourceCulture);
            }
        }
        
        internal static string BPSPERTINENT {
            get {
                return ResourceManager.GetString("BPSPERTINENT", resourceCulture);
            }
        }
        
        internal static string BREATHTYPE {
            get {
                return ResourceManager.GetString("BREATHTYPE", resourceCulture);
            }
        }
        
        internal static string CANADAALLSTATE {
            get {
                return ResourceManager.GetString("CANADAALLSTATE", resourceCulture);
            }
        }
        
        internal static string CARDIACACTION {
            get {
                return ResourceManager.GetString("CARDIACACTION", resourceCulture);
            }
        }
        
        internal static string CARDIACACTIONONE {
            get {
                return ResourceManager.GetString("CARDIACACTIONONE", resourceCulture);
            }
        }
        
        internal static string CARDIACCARDIOVERSIONTYPE {
            get {
                return ResourceManager.GetString("CARDIACCARDIOVERSIONTYPE", resourceCulture);
            }
        }
        
        internal static string CARDIACCPRTYPE {
            get {
                return ResourceManager.GetString("CARDIACCPRTYPE", resourceCulture);
            }
        }
        
        internal static string CARDIACENERGYSETTINGBETWEEN12AND17 {
            get {
                return ResourceManager.GetString("CARDIACENERGYSETTINGBETWEEN12AND17", resourceCulture);
            }
        }
        
        internal static string CARDIACENERGYSETTINGBETWEEN2AND11 {
            get {
                return ResourceManager.GetString("CARDIACENERGYSETTINGBETWEEN2AND11", resourceCulture);
            }
        }
        
        internal static string CARDIACENERGYSETTINGFOR18ANDBELOW {
            get {
                return ResourceManager.GetString("CARDIACENERGYSETTINGFOR18ANDBELOW", resourceCulture);
            }
        }
        
        internal static string CARDIACENERGYSETTINGFOR2ANDBELOW {
            get {
                return ResourceManager.GetString("CARDIACENERGYSETTINGFOR2ANDBELOW", resourceCulture);
            }
        }
        
        internal static string CARDIACENERGYSETTINGFOREXTERNALPACING {
            get {
                return ResourceManager.GetString("CARDIACENERGYSETTINGFOREXTERNALPACING", resourceCulture);
            }
        }
        
        internal static string CARDIACENERGYSETTINGFORINTERNALPACING {
            get {
                return ResourceManager.GetString("CARDIACENERGYSETTINGFORINTERNALPACING", resourceCulture);
            }
        }
        
        internal static string CARDIACMECHANICALCPRTYPE {
            get {
                return ResourceManager.GetString("CARDIACMECHANICALCPRTYPE", resourceCulture);
            }
        }
        
        internal static string CARDIACPROCODE {
            get {
                return ResourceManager.GetString("CARDIACPROCODE", resourceCulture);
            }
        }
        
        internal static string CBPROCODE {
            get {
                return ResourceManager.GetString("CBPROCODE", resourceCulture);
            }
        }
        
        internal static string CHILDBIRTHACTION {
            get {
                return ResourceManager.GetString("CHILDBIRTHACTION", resourceCulture);
            }
        }
        
        internal static string CHILDBIRTHDTR {
            get {
                return ResourceManager.GetString("CHILDBIRTHDTR", resourceCulture);
            }
        }
        
        internal static string CHILDBIRTHUCSTRENGTH {
            get {
                return ResourceManager.GetString("CHILDBIRTHUCSTRENGTH", resourceCulture);
            }
        }
        
        internal static string CHILDBIRTHVARIABILITY {
            get {
                return ResourceManager.GetString("CHILDBIRTHVARIABILITY", resourceCulture);
            }
        }
        
        internal static string CLINICALINDICATOR {
            get {
                return ResourceManager.GetString("CLINICALINDICATOR", resourceCulture);
            }
        }
        
        internal static string COLOSTOMY {
            get {
                return ResourceManager.GetString("COLOSTOMY", resourceCulture);
            }
        }
        
        internal static string COMPLAINTDURUNIT {
            get {
                return ResourceManager.GetString("COMPLAINTDURUNIT", resourceCulture);
            }
        }
        
        internal static string COMPLICATIONAIRWAYINTUBATION {
            get {
                return ResourceManager.GetString("COMPLICATIONAIRWAYINTUBATION", resourceCulture);
            }
        }
        
        internal static string COMPLICATIONS {
            get {
                return ResourceManager.GetString("COMPLICATIONS", resourceCulture);
            }
        }
        
        internal static string COMPRESSIONRATE {
            get {
                return ResourceManager.GetString("COMPRESSIONRATE", resourceCulture);
            }
        }
        
        internal static string CONSENT {
            get {
                return ResourceManager.GetString("CONSENT", resourceCulture);
            }
        }
        
        internal static string CONSENTREASON {
            get {
                return ResourceManager.GetString("CONSENTREASON", resourceCulture);
            }
        }
        
        internal static string COPERTINENT {
            get {
                return ResourceManager.GetString("COPERTINENT", resourceCulture);
            }
        }
        
        internal static string Country {
            get {
                return ResourceManager.GetString("Country", resourceCulture);
            }
        }
        
        internal static string COUNTRYREC {
            get {
                return ResourceManager.GetString("COUNTRYREC", resourceCulture);
            }
        }
        
        internal static string COUNTRYREF {
            get {
                return ResourceManager.GetString("COUNTRYREF", resourceCulture);
            }
        }
        
        internal static string County {
            get {
                return ResourceManager.GetString("County", resourceCulture);
            }
        }
        
        internal static string COUNTYWITHSTATE {
            get {
                return ResourceManager.GetString("COUNTYWITHSTATE", resourceCulture);
            }
        }
        
        internal static string CREWID {
            get {
                return ResourceManager.GetString("CREWID", resourceCulture);
            }
        }
        
        internal static string CREWROLE {
            get {
                return ResourceManager.GetString("CREWROLE", resourceCulture);
            }
        }
        
        internal static string CRITICALACTION {
            get {
                return ResourceManager.GetString("CRITICALACTION", resourceCulture);
            }
        }
        
        internal static string CRITICALACTIONSTAFF {
            get {
                return ResourceManager.GetString("CRITICALACTIONSTAFF", resourceCulture);
            }
        }
        
        internal static string CRITICALCRPROCODE {
            get {
                return ResourceManager.GetString("CRITICALCRPROCODE", resourceCulture);
            }
        }
        
        internal static string CSFCOLOR {
            get {
                return ResourceManager.GetString("CSFCOLOR", resourceCulture);
            }
        }
        
        internal static string CUFFFILLQTY {
            get {
                return ResourceManager.GetString("CUFFFILLQTY", resourceCulture);
            }
        }
        
        internal static string DECELERATIONS {
            get {
                return ResourceManager.GetString("DECELERATIONS", resourceCulture);
            }
        }
        
        internal static string DEFIBTYPE {
            get {
                return ResourceManager.GetString("DEFIBTYPE", resourceCulture);
            }
        }
        
        internal static string DELIVERYPRESENTATION {
            get {
                return ResourceManager.GetString("DELIVERYPRESENTATION", resourceCulture);
            }
        }
        
        internal static string DESIGNATION {
            get {
                return ResourceManager.GetString("DESIGNATION", resourceCulture);
            }
        }
        
        internal static string DESTBASIS {
            get {
                return ResourceManager.GetString("DESTBASIS", resourceCulture);
            }
        }
        
        internal static string DISPINSTRUCT {
            get {
                return ResourceManager.GetString("DISPINSTRUCT", resourceCulture);
            }
        }
        
        internal static string DISPOSITION {
            get {
                return ResourceManager.GetString("DISPOSITION", resourceCulture);
            }
        }
        
        internal static string DISTSECURED {
            get {
                return ResourceManager.GetString("DISTSECURED", resourceCulture);
            }
        }
        
        internal static string DNR {
            get {
                return ResourceManager.GetString("DNR", resourceCulture);
            }
        }
        
        internal static string DOBNEGATIVE {
            get {
                return ResourceManager.GetString("DOBNEGATIVE", resourceCulture);
            }
        }
        
        internal static string DOSEUNIT {
            get {
                return ResourceManager.GetString("DOSEUNIT", resourceCulture);
            }
        }
        
        internal static string DRAINACTION {
            get {
                return ResourceManager.GetString("DRAINACTION", resourceCulture);
            }
        }
        
        internal static string DRAINPROCODE {
            get {
                return ResourceManager.GetString("DRAINPROCODE", resourceCulture);
            }
        }
        
        internal static string DRAINSIDE {
            get {
                return ResourceManager.GetString("DRAINSIDE", resourceCulture);
            }
        }
        
        internal static string DRAINSIZEUNITS {
            get {
                return ResourceManager.GetString("DRAINSIZEUNITS", resourceCulture);
            }
        }
        
        internal static string DRAINSUCTION {
            get {
                return ResourceManager.GetString("DRAINSUCTION", resourceCulture);
            }
        }
        
        internal static string DURATIONOFCOMPLAINT {
            get {
                return ResourceManager.GetString("DURATIONOFCOMPLAINT", resourceCulture);
            }
        }
        
        internal static string DURATIONOFCOMPLAINTSECUNITS {
            get {
                return ResourceManager.GetString("DURATIONOFCOMPLAINTSECUNITS", resourceCulture);
            }
        }
        
        internal static string ECGMETHOD {
            get {
                return ResourceManager.GetString("ECGMETHOD", resourceCulture);
            }
        }
        
        internal static string ECGTYPE {
            get {
                return ResourceManager.GetString("ECGTYPE", resourceCulture);
            }
        }
        
        internal static string EDCAUSEOFINJURY {
            get {
                return ResourceManager.GetString("EDCAUSEOFINJURY", resourceCulture);
            }
        }
        
        internal static string EFFORT {
            get {
                return ResourceManager.GetString("EFFORT", resourceCulture);
            }
        }
        
        internal static string EMAILTYPE {
            get {
                return ResourceManager.GetString("EMAILTYPE", resourceCulture);
            }
        }
        
        internal static string EMERDIAGNOSIS {
            get {
                return ResourceManager.GetString("EMERDIAGNOSIS", resourceCulture);
            }
        }
        
        internal static string EMSNAMEREC {
            get {
                return ResourceManager.GetString("EMSNAMEREC", resourceCulture);
            }
        }
        
        internal static string EMSNAMEREF {
            get {
                return ResourceManager.GetString("EMSNAMEREF", resourceCulture);
            }
        }
        
        internal static string ETCO2PERTINENT {
            get {
                return ResourceManager.GetString("ETCO2PERTINENT", resourceCulture);
            }
        }
        
        internal static string ETCO2TYPE {
            get {
                return ResourceManager.GetString("ETCO2TYPE", resourceCulture);
            }
        }
        
        internal static string EXTERNALREPORTTYPE {
            get {
                return ResourceManager.GetString("EXTERNALREPORTTYPE", resourceCulture);
            }
        }
        
        internal static string EXTRICTIONPROCODE {
            get {
                return ResourceManager.GetString("EXTRICTIONPROCODE", resourceCulture);
            }
        }
        
        internal static string FACILITY {
            get {
                return ResourceManager.GetString("FACILITY", resourceCulture);
            }
        }
        
        internal static string FIRSTAGENCY {
            get {
                return ResourceManager.GetString("FIRSTAGENCY", resourceCulture);
            }
        }
        
        internal static string FNAMENEGATIVE {
            get {
                return ResourceManager.GetString("FNAMENEGATIVE", resourceCulture);
            }
        }
        
        internal static string FOLEYCOLOR {
            get {
                return ResourceManager.GetString("FOLEYCOLOR", resourceCulture);
            }
        }
        
        internal static string FORMS {
            get {
                return ResourceManager.GetString("FORMS", resourceCulture);
            }
        }
        
        internal static string GASLEAKALARM {
            get {
                return ResourceManager.GetString("GASLEAKALARM", resourceCulture);
            }
        }
        
        internal static string GCSEABOVEAGE {
            get {
                return ResourceManager.GetString("GCSEABOVEAGE", resourceCulture);
            }
        }
        
        internal static string GCSEBELOW {
            get {
                return ResourceManager.GetString("GCSEBELOW", resourceCulture);
            }
        }
        
        internal static string GCSEPERTINENT {
            get {
                return ResourceManager.GetString("GCSEPERTINENT", resourceCulture);
            }
        }
        
        internal static string GCSMABOVE {
            get {
                return ResourceManager.GetString("GCSMABOVE", resourceCulture);
            }
        }
        
        internal static string GCSMBELOW {
            get {
                return ResourceManager.GetString("GCSMBELOW", resourceCulture);
            }
        }
        
        internal static string GCSMPERTINENT {
            get {
                return ResourceManager.GetString("GCSMPERTINENT", resourceCulture);
            }
        }
        
        internal static string GCSVABOVE {
            get {
                return ResourceManager.GetString("GCSVABOVE", resourceCulture);
            }
        }
        
        internal static string GCSVBELOW {
            get {
                return ResourceManager.GetString("GCSVBELOW", resourceCulture);
            }
        }
        
        internal static string GCSVPERTINENT {
            get {
                return ResourceManager.GetString("GCSVPERTINENT", resourceCulture);
            }
        }
        
        internal static string Gender {
            get {
                return ResourceManager.GetString("Gender", resourceCulture);
            }
        }
        
        internal static string GENERALEXTREMITIES {
            get {
                return ResourceManager.GetString("GENERALEXTREMITIES", resourceCulture);
            }
        }
        
        internal static string GENERALEXTREMITIESNEG {
            get {
                return ResourceManager.GetString("GENERALEXTREMITIESNEG", resourceCulture);
            }
        }
        
        internal static string GETALLPROTOCOLCATEGORIES {
            get {
                return ResourceManager.GetString("GETALLPROTOCOLCATEGORIES", resourceCulture);
            }
        }
        
        internal static string GETCREWMEMBERS {
            get {
                return ResourceManager.GetString("GETCREWMEMBERS", resourceCulture);
            }
        }
        
        internal static string GLUPERTINENT {
            get {
                return ResourceManager.GetString("GLUPERTINENT", resourceCulture);
            }
        }
        
        internal static string HEMATURIA {
            get {
                return ResourceManager.GetString("HEMATURIA", resourceCulture);
            }
        }
        
        internal static string HIGHPROBINJ {
            get {
                return ResourceManager.GetString("HIGHPROBINJ", resourceCulture);
            }
        }
        
        internal static string HOSPDISPOSITION {
            get {
                return ResourceManager.GetString("HOSPDISPOSITION", resourceCulture);
            }
        }
        
        internal static string HOSPITALCITY {
            get {
                return ResourceManager.GetString("HOSPITALCITY", resourceCulture);
            }
        }
        
        internal static string HOSPITALCOUNTY {
            get {
                return ResourceManager.GetString("HOSPITALCOUNTY", resourceCulture);
            }
        }
        
        internal static string HOSPITALCOUNTYWITHSTATE {
            get {
                return ResourceManager.GetString("HOSPITALCOUNTYWITHSTATE", resourceCulture);
            }
        }
        
        internal static string HOSPITALSRECEIVING {
            get {
                return ResourceManager.GetString("HOSPITALSRECEIVING", resourceCulture);
            }
        }
        
        internal static string HOSPITALSREFERRING {
            get {
                return ResourceManager.GetString("HOSPITALSREFERRING", resourceCulture);
            }
        }
        
        internal static string HOSPITALSTATE {
            get {
                return ResourceManager.GetString("HOSPITALSTATE", resourceCulture);
            }
        }
        
        internal static string HOSPITALUNIT {
            get {
                return ResourceManager.GetString("HOSPITALUNIT", resourceCulture);
            }
        }
        
        internal static string HOSPNOTIFYMETHOD {
            get {
                return ResourceManager.GetString("HOSPNOTIFYMETHOD", resourceCulture);
            }
        }
        
        internal static string HOSPNOTIPROCODE {
            get {
                return ResourceManager.GetString("HOSPNOTIPROCODE", resourceCulture);
            }
        }
        
        internal static string HOSPOUTCOME {
            get {
                return ResourceManager.GetString("HOSPOUTCOME", resourceCulture);
            }
        }
        
        internal static string HOSPPROCEURES {
            get {
                return ResourceManager.GetString("HOSPPROCEURES", resourceCulture);
            }
        }
        
        internal static string HOSPUPDATEPROCEURES {
            get {
                return ResourceManager.GetString("HOSPUPDATEPROCEURES", resourceCulture);
            }
        }
        
        internal static string HR {
            get {
                return ResourceManager.GetString("HR", resourceCulture);
            }
        }
        
        internal static string HRMETHOD {
            get {
                return ResourceManager.GetString("HRMETHOD", resourceCulture);
            }
        }
        
        internal static string HRPERTINENT {
            get {
                return ResourceManager.GetString("HRPERTINENT", resourceCulture);
            }
        }
        
        internal static string HYDRAULICS {
            get {
                return ResourceManager.GetString("HYDRAULICS", resourceCulture);
            }
        }
        
        internal static string IABPFREQUENCY {
            get {
                return ResourceManager.GetString("IABPFREQUENCY", resourceCulture);
            }
        }
        
        internal static string IABPTIMING {
            get {
                return ResourceManager.GetString("IABPTIMING", resourceCulture);
            }
        }
        
        internal static string ICD9CODE {
            get {
                return ResourceManager.GetString("ICD9CODE", resourceCulture);
            }
        }
        
        internal static string ILEOSTOMY {
            get {
                return ResourceManager.GetString("ILEOSTOMY", resourceCulture);
            }
        }
        
        internal static string ILRESOURCE {
            get {
                return ResourceManager.GetString("ILRESOURCE", resourceCulture);
            }
        }
        
        internal static string IMMOBACTIONS {
            get {
                return ResourceManager.GetString("IMMOBACTIONS", resourceCulture);
            }
        }
        
        internal static string IMMOBASSESSMENT {
            get {
                return ResourceManager.GetString("IMMOBASSESSMENT", resourceCulture);
            }
        }
        
        internal static string IMMOBILIZATIONACTION {
            get {
                return ResourceManager.GetString("IMMOBILIZATIONACTION", resourceCulture);
            }
        }
        
        internal static string IMMOBILIZATIONPROCODE {
            get {
                return ResourceManager.GetString("IMMOBILIZATIONPROCODE", resourceCulture);
            }
        }
        
        internal static string IMMOBSITE {
            get {
                return ResourceManager.GetString("IMMOBSITE", resourceCulture);
            }
        }
        
        internal static string IMMUNIZATIONSTATUS {
            get {
                return ResourceManager.GetString("IMMUNIZATIONSTATUS", resourceCulture);
            }
        }
        
        internal static string IMMUNIZATIONTYPE {
            get {
                return ResourceManager.GetString("IMMUNIZATIONTYPE", resourceCulture);
            }
        }
        
        internal static string INDICATION {
            get {
                return ResourceManager.GetString("INDICATION", resourceCulture);
            }
        }
        
        internal static string INDUSTRY {
            get {
                return ResourceManager.GetString("INDUSTRY", resourceCulture);
            }
        }
        
        internal static string INSERTIONSITE {
            get {
                return ResourceManager.GetString("INSERTIONSITE", resourceCulture);
            }
        }
        
        internal static string INTUBATIONMETHOD {
            get {
                return ResourceManager.GetString("INTUBATIONMETHOD", resourceCulture);
            }
        }
        
        internal static string INTUBATIONPROCODE {
            get {
                return ResourceManager.GetString("INTUBATIONPROCODE", resourceCulture);
            }
        }
        
        internal static string IVOTHERROUTE {
            get {
                return ResourceManager.GetString("IVOTHERROUTE", resourceCulture);
            }
        }
        
        internal static string IVPROCODE {
            get {
                return ResourceManager.GetString("IVPROCODE", resourceCulture);
            }
        }
        
        internal static string IVSITE {
            get {
                return ResourceManager.GetString("IVSITE", resourceCulture);
            }
        }
        
        internal static string IVTYPE {
            get {
                return ResourceManager.GetString("IVTYPE", resourceCulture);
            }
        }
        
        internal static string LABPRCODE {
            get {
                return ResourceManager.GetString("LABPRCODE", resourceCulture);
            }
        }
        
        internal static string LARYGNGOSCOPBLADE {
            get {
                return ResourceManager.GetString("LARYGNGOSCOPBLADE", resourceCulture);
            }
        }
        
        internal static string LEAD {
            get {
                return ResourceManager.GetString("LEAD", resourceCulture);
            }
        }
        
        internal static string LEVELOFCAREPERPROTOCOL {
            get {
                return ResourceManager.GetString("LEVELOFCAREPERPROTOCOL", resourceCulture);
            }
        }
        
        internal static string LNAMENEGATIVE {
            get {
                return ResourceManager.GetString("LNAMENEGATIVE", resourceCulture);
            }
        }
        
        internal static string LOC {
            get {
                return ResourceManager.GetString("LOC", resourceCulture);
            }
        }
        
        internal static string MATERNALDISEASE {
            get {
                return ResourceManager.GetString("MATERNALDISEASE", resourceCulture);
            }
        }
        
        internal static string MD {
            get {
                return ResourceManager.GetString("MD", resourceCulture);
            }
        }
        
        internal static string MDC_QUICK {
            get {
                return ResourceManager.GetString("MDC_QUICK", resourceCulture);
            }
        }
        
        internal static string MDCONSULTMETHOD {
            get {
                return ResourceManager.GetString("MDCONSULTMETHOD", resourceCulture);
            }
        }
        
        internal static string MEASUREDIN {
            get {
                return ResourceManager.GetString("MEASUREDIN", resourceCulture);
            }
        }
        
        internal static string MEDICATION {
            get {
                return ResourceManager.GetString("MEDICATION", resourceCulture);
            }
        }
        
        internal static string MEDICATIONCOMPLICATION {
            get {
                return ResourceManager.GetString("MEDICATIONCOMPLICATION", resourceCulture);
            }
        }
        
        internal static string MEDICATIONPROCODE {
            get {
                return ResourceManager.GetString("MEDICATIONPROCODE", resourceCulture);
            }
        }
        
        internal static string MEDICATIONROUTE {
            get {
                return ResourceManager.GetString("MEDICATIONROUTE", resourceCulture);
            }
        }
        
        internal static string MEDICATIONUNIT {
            get {
                return ResourceManager.GetString("MEDICATIONUNIT", resourceCulture);
            }
        }
        
        internal static string MEDPRCODE {
            get {
                return ResourceManager.GetString("MEDPRCODE", resourceCulture);
            }
        }
        
        internal static string MULTIPLEIMPACT {
            get {
                return ResourceManager.GetString("MULTIPLEIMPACT", resourceCulture);
            }
        }
        
        internal static string NARRATIVENEGATIVE {
            get {
                return ResourceManager.GetString("NARRATIVENEGATIVE", resourceCulture);
            }
        }
        
        internal static string NEGATIVEMEDICATION {
            get {
                return ResourceManager.GetString("NEGATIVEMEDICATION", resourceCulture);
            }
        }
        
        internal static string NEGATIVEMEDICATIONROUTE {
            get {
                return ResourceManager.GetString("NEGATIVEMEDICATIONROUTE", resourceCulture);
            }
        }
        
        internal static string NEOEYECARE {
            get {
                return ResourceManager.GetString("NEOEYECARE", resourceCulture);
            }
        }
        
        internal static string NEOMEMBRANES {
            get {
                return ResourceManager.GetString("NEOMEMBRANES", resourceCulture);
            }
        }
        
        internal static string NEONATALBLOODTYPE {
            get {
                return ResourceManager.GetString("NEONATALBLOODTYPE", resourceCulture);
            }
        }
        
        internal static string NEONATALCOMPLICATION {
            get {
                return ResourceManager.GetString("NEONATALCOMPLICATION", resourceCulture);
            }
        }
        
        internal static string NEONATALDELIVERYTYPE {
            get {
                return ResourceManager.GetString("NEONATALDELIVERYTYPE", resourceCulture);
            }
        }
        
        internal static string NEONATALFATALHR {
            get {
                return ResourceManager.GetString("NEONATALFATALHR", resourceCulture);
            }
        }
        
        internal static string NEOTOCOLYTICS {
            get {
                return ResourceManager.GetString("NEOTOCOLYTICS", resourceCulture);
            }
        }
        
        internal static string NEUROOUTCOME {
            get {
                return ResourceManager.GetString("NEUROOUTCOME", resourceCulture);
            }
        }
        
        internal static string NPP {
            get {
                return ResourceManager.GetString("NPP", resourceCulture);
            }
        }
        
        internal static string NYLOCCODE {
            get {
                return ResourceManager.GetString("NYLOCCODE", resourceCulture);
            }
        }
        
        internal static string OCCUPATION {
            get {
                return ResourceManager.GetString("OCCUPATION", resourceCulture);
            }
        }
        
        internal static string OHIOTRIAGE {
            get {
                return ResourceManager.GetString("OHIOTRIAGE", resourceCulture);
            }
        }
        
        internal static string ONSETNEGATIVE {
            get {
                return ResourceManager.GetString("ONSETNEGATIVE", resourceCulture);
            }
        }
        
        internal static string ONSETUNITS {
            get {
                return ResourceManager.GetString("ONSETUNITS", resourceCulture);
            }
        }
        
        internal static string OPERATIONACTION {
            get {
                return ResourceManager.GetString("OPERATIONACTION", resourceCulture);
            }
        }
        
        internal static string OPERATIONPROCODE {
            get {
                return ResourceManager.GetString("OPERATIONPROCODE", resourceCulture);
            }
        }
        
        internal static string OPERATIONTIMEOUT {
            get {
                return ResourceManager.GetString("OPERATIONTIMEOUT", resourceCulture);
            }
        }
        
        internal static string OPERATIONWEIGHTTYPE {
            get {
                return ResourceManager.GetString("OPERATIONWEIGHTTYPE", resourceCulture);
            }
        }
        
        internal static string OTHEREMS {
            get {
                return ResourceManager.GetString("OTHEREMS", resourceCulture);
            }
        }
        
        internal static string OTHERLOCATION {
            get {
                return ResourceManager.GetString("OTHERLOCATION", resourceCulture);
            }
        }
        
        internal static string OTHERRECEIVINGNAME {
            get {
                return ResourceManager.GetString("OTHERRECEIVINGNAME", resourceCulture);
            }
        }
        
        internal static string OTHERREFERRINGNAME {
            get {
                return ResourceManager.GetString("OTHERREFERRINGNAME", resourceCulture);
            }
        }
        
        internal static string OTHERROUTE {
            get {
                return ResourceManager.GetString("OTHERROUTE", resourceCulture);
            }
        }
        
        internal static string OUTCOME {
            get {
                return ResourceManager.GetString("OUTCOME", resourceCulture);
            }
        }
        
        internal static string PACINGMODE {
            get {
                return ResourceManager.GetString("PACINGMODE", resourceCulture);
            }
        }
        
        internal static string PAINPERTINENT {
            get {
                return ResourceManager.GetString("PAINPERTINENT", resourceCulture);
            }
        }
        
        internal static string PATIENTPHONENUMBERNEGATIVE {
            get {
                return ResourceManager.GetString("PATIENTPHONENUMBERNEGATIVE", resourceCulture);
            }
        }
        
        internal static string PATIENTPROCEDURES {
            get {
                return ResourceManager.GetString("PATIENTPROCEDURES", resourceCulture);
            }
        }
        
        internal static string PCSPROVIDER {
            get {
                return ResourceManager.GetString("PCSPROVIDER", resourceCulture);
            }
        }
        
        internal static string PCSREASON {
            get {
                return ResourceManager.GetString("PCSREASON", resourceCulture);
            }
        }
        
        internal static string PDFFORM {
            get {
                return ResourceManager.GetString("PDFFORM", resourceCulture);
            }
        }
        
        internal static string PERFORMEDBY {
            get {
                return ResourceManager.GetString("PERFORMEDBY", resourceCulture);
            }
        }
        
        internal static string PERTINENTALLERGIES {
            get {
                return ResourceManager.GetString("PERTINENTALLERGIES", resourceCulture);
            }
        }
        
        internal static string PERTINENTMEDHISTORY {
            get {
                return ResourceManager.GetString("PERTINENTMEDHISTORY", resourceCulture);
            }
        }
        
        internal static string PERTINENTMEDICATION {
            get {
                return ResourceManager.GetString("PERTINENTMEDICATION", resourceCulture);
            }
        }
        
        internal static string PERTINENTPROCEDURE {
            get {
                return ResourceManager.GetString("PERTINENTPROCEDURE", resourceCulture);
            }
        }
        
        internal static string PHONENUMBERTYPE {
            get {
                return ResourceManager.GetString("PHONENUMBERTYPE", resourceCulture);
            }
        }
        
        internal static string PHONETYPE {
            get {
                return ResourceManager.GetString("PHONETYPE", resourceCulture);
            }
        }
        
        internal static string PHYSICIANTYPE {
            get {
                return ResourceManager.GetString("PHYSICIANTYPE", resourceCulture);
            }
        }
        
        internal static string PMHXOBTAINEDFROM {
            get {
                return ResourceManager.GetString("PMHXOBTAINEDFROM", resourceCulture);
            }
        }
        
        internal static string POTENTIALREG {
            get {
                return ResourceManager.GetString("POTENTIALREG", resourceCulture);
            }
        }
        
        internal static string PRENATALCARE {
            get {
                return ResourceManager.GetString("PRENATALCARE", resourceCulture);
            }
        }
        
        internal static string PRIMARYCAUSEINJURY {
            get {
                return ResourceManager.GetString("PRIMARYCAUSEINJURY", resourceCulture);
            }
        }
        
        internal static string PRIMARYPAYMETHOD {
            get {
                return ResourceManager.GetString("PRIMARYPAYMETHOD", resourceCulture);
            }
        }
        
        internal static string PRMODES {
            get {
                return ResourceManager.GetString("PRMODES", resourceCulture);
            }
        }
        
        internal static string Procedures {
            get {
                return ResourceManager.GetString("Procedures", resourceCulture);
            }
        }
        
        internal static string PROCEDURESWITHOUTSTAFF {
            get {
                return ResourceManager.GetString("PROCEDURESWITHOUTSTAFF", resourceCulture);
            }
        }
        
        internal static string PROCEDURESWITHSTAFF {
            get {
                return ResourceManager.GetString("PROCEDURESWITHSTAFF", resourceCulture);
            }
        }
        
        internal static string PROTOCOL {
            get {
                return ResourceManager.GetString("PROTOCOL", resourceCulture);
            }
        }
        
        internal static string PROTOCOLBUTTONTYPES {
            get {
                return ResourceManager.GetString("PROTOCOLBUTTONTYPES", resourceCulture);
            }
        }
        
        internal static string PSACTIVITY {
            get {
                return ResourceManager.GetString("PSACTIVITY", resourceCulture);
            }
        }
        
        internal static string PSACTMOVE {
            get {
                return ResourceManager.GetString("PSACTMOVE", resourceCulture);
            }
        }
        
        internal static string PSBEHAVIORSTATE {
            get {
                return ResourceManager.GetString("PSBEHAVIORSTATE", resourceCulture);
            }
        }
        
        internal static string PSBEHVSTATE {
            get {
                return ResourceManager.GetString("PSBEHVSTATE", resourceCulture);
            }
        }
        
        internal static string PSBROWBULGE {
            get {
                return ResourceManager.GetString("PSBROWBULGE", resourceCulture);
            }
        }
        
        internal static string PSCONSOLABILITY {
            get {
                return ResourceManager.GetString("PSCONSOLABILITY", resourceCulture);
            }
        }
        
        internal static string PSCRYFLACC {
            get {
                return ResourceManager.GetString("PSCRYFLACC", resourceCulture);
            }
        }
        
        internal static string PSCRYING {
            get {
                return ResourceManager.GetString("PSCRYING", resourceCulture);
            }
        }
        
        internal static string PSCRYINGIRRT {
            get {
                return ResourceManager.GetString("PSCRYINGIRRT", resourceCulture);
            }
        }
        
        internal static string PSEXPRESSIONS {
            get {
                return ResourceManager.GetString("PSEXPRESSIONS", resourceCulture);
            }
        }
        
        internal static string PSEXTREMITIESTONE {
            get {
                return ResourceManager.GetString("PSEXTREMITIESTONE", resourceCulture);
            }
        }
        
        internal static string PSEYESQUEEZE {
            get {
                return ResourceManager.GetString("PSEYESQUEEZE", resourceCulture);
            }
        }
        
        internal static string PSFACEADULT {
            get {
                return ResourceManager.GetString("PSFACEADULT", resourceCulture);
            }
        }
        
        internal static string PSFACEFLACC {
            get {
                return ResourceManager.GetString("PSFACEFLACC", resourceCulture);
            }
        }
        
        internal static string PSFACIALEXPR {
            get {
                return ResourceManager.GetString("PSFACIALEXPR", resourceCulture);
            }
        }
        
        internal static string PSGESTAGE {
            get {
                return ResourceManager.GetString("PSGESTAGE", resourceCulture);
            }
        }
        
        internal static string PSGUARDING {
            get {
                return ResourceManager.GetString("PSGUARDING", resourceCulture);
            }
        }
        
        internal static string PSHEARTRATEM {
            get {
                return ResourceManager.GetString("PSHEARTRATEM", resourceCulture);
            }
        }
        
        internal static string PSINCVITALS {
            get {
                return ResourceManager.GetString("PSINCVITALS", resourceCulture);
            }
        }
        
        internal static string PSLEGS {
            get {
                return ResourceManager.GetString("PSLEGS", resourceCulture);
            }
        }
        
        internal static string PSNASOLABIAL {
            get {
                return ResourceManager.GetString("PSNASOLABIAL", resourceCulture);
            }
        }
        
        internal static string PSOXYGENSAT {
            get {
                return ResourceManager.GetString("PSOXYGENSAT", resourceCulture);
            }
        }
        
        internal static string PSPAINWONGBAKER {
            get {
                return ResourceManager.GetString("PSPAINWONGBAKER", resourceCulture);
            }
        }
        
        internal static string PSPAINWONGBAKER2 {
            get {
                return ResourceManager.GetString("PSPAINWONGBAKER2", resourceCulture);
            }
        }
        
        internal static string PSPHYSIOLOGY {
            get {
                return ResourceManager.GetString("PSPHYSIOLOGY", resourceCulture);
            }
        }
        
        internal static string PSREQO2 {
            get {
                return ResourceManager.GetString("PSREQO2", resourceCulture);
            }
        }
        
        internal static string PSRESPIRATORY {
            get {
                return ResourceManager.GetString("PSRESPIRATORY", resourceCulture);
            }
        }
        
        internal static string PSSLEEPLESS {
            get {
                return ResourceManager.GetString("PSSLEEPLESS", resourceCulture);
            }
        }
        
        internal static string PSVITALSIGNS {
            get {
                return ResourceManager.GetString("PSVITALSIGNS", resourceCulture);
            }
        }
        
        internal static string QUALIFIER {
            get {
                return ResourceManager.GetString("QUALIFIER", resourceCulture);
            }
        }
        
        internal static string Race {
            get {
                return ResourceManager.GetString("Race", resourceCulture);
            }
        }
        
        internal static string RATIONALE {
            get {
                return ResourceManager.GetString("RATIONALE", resourceCulture);
            }
        }
        
        internal static string REASONFAIL {
            get {
                return ResourceManager.GetString("REASONFAIL", resourceCulture);
            }
        }
        
        internal static string REASONIFT {
            get {
                return ResourceManager.GetString("REASONIFT", resourceCulture);
            }
        }
        
        internal static string RECALLSTATE {
            get {
                return ResourceManager.GetString("RECALLSTATE", resourceCulture);
            }
        }
        
        internal static string REFMD {
            get {
                return ResourceManager.GetString("REFMD", resourceCulture);
            }
        }
        
        internal static string REFMODEDESC {
            get {
                return ResourceManager.GetString("REFMODEDESC", resourceCulture);
            }
        }
        
        internal static string REGULARITY {
            get {
                return ResourceManager.GetString("REGULARITY", resourceCulture);
            }
        }
        
        internal static string RELATIONSHIP {
            get {
                return ResourceManager.GetString("RELATIONSHIP", resourceCulture);
            }
        }
        
        internal static string RESCUEACTIVATIONS {
            get {
                return ResourceManager.GetString("RESCUEACTIVATIONS", resourceCulture);
            }
        }
        
        internal static string RESCUEPROCODE {
            get {
                return ResourceManager.GetString("RESCUEPROCODE", resourceCulture);
            }
        }
        
        internal static string RESCUEREHABS {
            get {
                return ResourceManager.GetString("RESCUEREHABS", resourceCulture);
            }
        }
        
        internal static string RESCUETOOLS {
            get {
                return ResourceManager.GetString("RESCUETOOLS", resourceCulture);
            }
        }
        
        internal static string RESCUETYPES {
            get {
                return ResourceManager.GetString("RESCUETYPES", resourceCulture);
            }
        }
        
        internal static string RESIDENT {
            get {
                return ResourceManager.GetString("RESIDENT", resourceCulture);
            }
        }
        
        internal static string RESPONSE {
            get {
                return ResourceManager.GetString("RESPONSE", resourceCulture);
            }
        }
        
        internal static string RESPPERTINENT {
            get {
                return ResourceManager.GetString("RESPPERTINENT", resourceCulture);
            }
        }
        
        internal static string RHYTHEMPERTINENT {
            get {
                return ResourceManager.GetString("RHYTHEMPERTINENT", resourceCulture);
            }
        }
        
        internal static string RHYTHM {
            get {
                return ResourceManager.GetString("RHYTHM", resourceCulture);
            }
        }
        
        internal static string ROLEPERFORMED {
            get {
                return ResourceManager.GetString("ROLEPERFORMED", resourceCulture);
            }
        }
        
        internal static string RTSPERTINENT {
            get {
                return ResourceManager.GetString("RTSPERTINENT", resourceCulture);
            }
        }
        
        internal static string SAO2PERTINENT {
            get {
                return ResourceManager.GetString("SAO2PERTINENT", resourceCulture);
            }
        }
        
        internal static string SCENEGRID {
            get {
                return ResourceManager.GetString("SCENEGRID", resourceCulture);
            }
        }
        
        internal static string SEATLOCATION {
            get {
                return ResourceManager.GetString("SEATLOCATION", resourceCulture);
            }
        }
        
        internal static string SECUREDVIA {
            get {
                return ResourceManager.GetString("SECUREDVIA", resourceCulture);
            }
        }
        
        internal static string SERVICEMONITORS {
            get {
                return ResourceManager.GetString("SERVICEMONITORS", resourceCulture);
            }
        }
        
        internal static string SHIFTS {
            get {
                return ResourceManager.GetString("SHIFTS", resourceCulture);
            }
        }
        
        internal static string SITEADMINISTERED {
            get {
                return ResourceManager.GetString("SITEADMINISTERED", resourceCulture);
            }
        }
        
        internal static string SKINASSESMENTNEG {
            get {
                return ResourceManager.GetString("SKINASSESMENTNEG", resourceCulture);
            }
        }
        
        internal static string SKINASSESSMENT {
            get {
                return ResourceManager.GetString("SKINASSESSMENT", resourceCulture);
            }
        }
        
        internal static string SSNNEGATIVE {
            get {
                return ResourceManager.GetString("SSNNEGATIVE", resourceCulture);
            }
        }
        
        internal static string State {
            get {
                return ResourceManager.GetString("State", resourceCulture);
            }
        }
        
        internal static string STATEEMPLOYEE {
            get {
                return ResourceManager.GetString("STATEEMPLOYEE", resourceCulture);
            }
        }
        
        internal static string STYLET {
            get {
                return ResourceManager.GetString("STYLET", resourceCulture);
            }
        }
        
        internal static string SUBSCRIBER {
            get {
                return ResourceManager.GetString("SUBSCRIBER", resourceCulture);
            }
        }
        
        internal static string SUCCESSFUL {
            get {
                return ResourceManager.GetString("SUCCESSFUL", resourceCulture);
            }
        }
        
        internal static string SUCTION {
            get {
                return ResourceManager.GetString("SUCTION", resourceCulture);
            }
        }
        
        internal static string SUCTIONCHESTTUBE {
            get {
                return ResourceManager.GetString("SUCTIONCHESTTUBE", resourceCulture);
            }
        }
        
        internal static string Suffix {
            get {
                return ResourceManager.GetString("Suffix", resourceCulture);
            }
        }
        
        internal static string TASK {
            get {
                return ResourceManager.GetString("TASK", resourceCulture);
            }
        }
        
        internal static string TB_NHTSA_DISASTER {
            get {
                return ResourceManager.GetString("TB_NHTSA_DISASTER", resourceCulture);
            }
        }
        
        internal static string TB_NHTSA_OTHERSVC {
            get {
                return ResourceManager.GetString("TB_NHTSA_OTHERSVC", resourceCulture);
            }
        }
        
        internal static string TEMPMETHOD {
            get {
                return ResourceManager.GetString("TEMPMETHOD", resourceCulture);
            }
        }
        
        internal static string TEMPPERTINENT {
            get {
                return ResourceManager.GetString("TEMPPERTINENT", resourceCulture);
            }
        }
        
        internal static string TITRATEPROCODE {
            get {
                return ResourceManager.GetString("TITRATEPROCODE", resourceCulture);
            }
        }
        
        internal static string TITRATEROUTE {
            get {
                return ResourceManager.GetString("TITRATEROUTE", resourceCulture);
            }
        }
        
        internal static string TOTGCSPERTINENT {
            get {
                return ResourceManager.GetString("TOTGCSPERTINENT", resourceCulture);
            }
        }
        
        internal static string TRANSDUCER {
            get {
                return ResourceManager.GetString("TRANSDUCER", resourceCulture);
            }
        }
        
        internal static string TRANSFUSIONBY {
            get {
                return ResourceManager.GetString("TRANSFUSIONBY", resourceCulture);
            }
        }
        
        internal static string TRANSFUSIONORDER {
            get {
                return ResourceManager.GetString("TRANSFUSIONORDER", resourceCulture);
            }
        }
        
        internal static string TRANSPORTMODEDESCR {
            get {
                return ResourceManager.GetString("TRANSPORTMODEDESCR", resourceCulture);
            }
        }
        
        internal static string TRIAGECOLOR {
            get {
                return ResourceManager.GetString("TRIAGECOLOR", resourceCulture);
            }
        }
        
        internal static string TRIGGER {
            get {
                return ResourceManager.GetString("TRIGGER", resourceCulture);
            }
        }
        
        internal static string TYPEOFSERVICE {
            get {
                return ResourceManager.GetString("TYPEOFSERVICE", resourceCulture);
            }
        }
        
        internal static string UNITS {
            get {
                return ResourceManager.GetString("UNITS", resourceCulture);
            }
        }
        
        internal static string UNITTYPES {
            get {
                return ResourceManager.GetString("UNITTYPES", resourceCulture);
            }
        }
        
        internal static string USERS {
            get {
                return ResourceManager.GetString("USERS", resourceCulture);
            }
        }
        
        internal static string V_PRMODES_SERVICES_CT {
            get {
                return ResourceManager.GetString("V_PRMODES_SERVICES_CT", resourceCulture);
            }
        }
        
        internal static string VEHICALBODYTYPE {
            get {
                return ResourceManager.GetString("VEHICALBODYTYPE", resourceCulture);
            }
        }
        
        internal static string VEHICALMAKE {
            get {
                return ResourceManager.GetString("VEHICALMAKE", resourceCulture);
            }
        }
        
        internal static string VEHICALMFG {
            get {
                return ResourceManager.GetString("VEHICALMFG", resourceCulture);
            }
        }
        
        internal static string VEHICALMODEL {
            get {
                return ResourceManager.GetString("VEHICALMODEL", resourceCulture);
            }
        }
        
        internal static string VENTMODE {
            get {
                return ResourceManager.GetString("VENTMODE", resourceCulture);
            }
        }
        
        internal static string VENTPROCODE {
            get {
                return ResourceManager.GetString("VENTPROCODE", resourceCulture);
            }
        }
        
        internal static string VERIFICATION {
            get {
                return ResourceManager.GetString("VERIFICATION", resourceCulture);
            }
        }
        
        internal static string VIA {
            get {
                return ResourceManager.GetString("VIA", resourceCulture);
            }
        }
        
        internal static string WEIGHTNEGATIVE {
            get {
                return ResourceManager.GetString("WEIGHTNEGATIVE", resourceCulture);
            }
        }
        
        internal static string WeightType {
            get {
                return ResourceManager.GetString("WeightType", resourceCulture);
            }
        }
        
        internal static string WOUNDCAREACTION {
            get {
                return ResourceManager.GetString("WOUNDCAREACTION", resourceCulture);
            }
        }
        
        internal static string WOUNDCAREPROCODE {
            get {
                return ResourceManager.GetString("WOUNDCAREPROCODE", resourceCulture);
            }
        }
        
        internal static string WOUNDCARESITE {
            get {
                return ResourceManager.GetString("WOUNDCARESITE", resourceCulture);
            }
        }
        
        internal static string X12PAYERTYPE {
            get {
                return ResourceManager.GetString("X12PAYERTYPE", resourceCulture);
            }
        }
        
        internal static string YESNO {
            get {
                return ResourceManager.GetString("YESNO", resourceCulture);
            }
        }
        
        internal static string YESNONA {
            get {
                return ResourceManager.GetString("YESNONA", resourceCulture);
            }
        }
    }
}
