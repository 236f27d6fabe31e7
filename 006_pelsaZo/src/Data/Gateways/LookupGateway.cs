/*
 * Turns named lookup lists and ad-hoc query text into display/value objects by running queries
 * through an injected IDatabase, and keeps many of the results in the shared DataStore.Current
 * cache. LookupQueries feeds GetLookupFor and GetFilteredLookupForOtherRefRec, which cache under
 * the lowercased lookup name and share that entry. FilteredLookupQueries feeds
 * GetFilteredLookupFor, which never caches. The one-argument GetLookupFromQuery, GetTableFromQuery
 * and GetPertinentTableFromQuery cache under the lowercased query text, again one entry per text.
 * Names listed in AlwaysFillLookupQueries are queried again on every call. The DataTable, row and
 * ID helpers read through DataContext.Current or run text without caching.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using pelsaZo.Application;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Gateways.Interfaces;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Cache;
using pelsaZo.Framework.Data;
using pelsaZo.Data.Repositories;


namespace pelsaZo.Data.Gateways
{
    /// <summary>
    /// Apart from the injected database and the LookupQueries table, nothing this class reads
    /// between calls is held by the instance. Cached results live in DataStore.Current and the two
    /// other tables are static, so separate instances that use the same lookup name or query text
    /// read and overwrite the same cache entry.
    /// </summary>
    internal class LookupGateway : ILookupGateway
    {
        /// <summary>
        /// Used by every method except GetDataTable(tableName, criteria), GetTableRow and
        /// GetLookupId. Those three go through DataContext.Current instead, so they do not depend
        /// on which IDatabase was passed to the constructor.
        /// </summary>
        private IDatabase database;
        
        /// <summary>
        /// Maps a lookup name to its query text. Some keys are lowercased with ToLower and others
        /// are LookupStringDeclarations constants used as they stand. This works because every
        /// reader compares l.Key.ToLower() with the lowercased request, so the case a key is stored
        /// in does not matter; the cost is a linear scan of the whole table on every check. The
        /// collection initializer calls Add for each pair, so two keys that are equal as written
        /// make every new LookupGateway throw ArgumentException. Two keys that differ only in case
        /// are accepted, and the readers then take whichever one enumeration reaches first.
        /// </summary>
        private Dictionary<string,string> LookupQueries = new Dictionary<string, string>
                                                              {
                                                                  {
                                                                      LookupStringDeclarations.ALTHOMERESIDENCE.ToLower(),
                                                                      LookupQueriesResource.ALTHOMERESIDENCE
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.WEIGHTTYPE.ToLower(),
                                                                      LookupQueriesResource.WeightType
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.Suffix.ToLower(),
                                                                      LookupQueriesResource.Suffix
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.Race.ToLower(),
                                                                      LookupQueriesResource.Race
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.Gender.ToLower(),LookupQueriesResource.Gender
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DNR.ToLower(),LookupQueriesResource.DNR
                                                                  },
                                                                  {LookupStringDeclarations.SUBSCRIBER,LookupQueriesResource.SUBSCRIBER},
                                                                  {LookupStringDeclarations.PHONENUMBERTYPE,LookupQueriesResource.PHONENUMBERTYPE},
                                                                  {LookupStringDeclarations.ECGTYPE,LookupQueriesResource.ECGTYPE},
                                                                  {
                                                                      LookupStringDeclarations.Country.ToLower(),LookupQueriesResource.Country
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.BLOODTYPE.ToLower(),LookupQueriesResource.BloodType
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.BarriersToCare.ToLower(),LookupQueriesResource.BarriersToCare
                                                                  },{
                                                                      LookupStringDeclarations.AgeType.ToLower(),LookupQueriesResource.AgeType
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.State.ToLower(),
                                                                      LookupQueriesResource.State
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.RELATIONSHIP.ToLower(),
                                                                      LookupQueriesResource.RELATIONSHIP
                                                                  },{
                                                                      "County".ToLower(), LookupQueriesResource.County
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.PROTOCOL, LookupQueriesResource.PROTOCOL
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.RHYTHM, LookupQueriesResource.RHYTHM
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.REGULARITY, LookupQueriesResource.REGULARITY
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.BPMETHOD, LookupQueriesResource.BPMETHOD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.EFFORT, LookupQueriesResource.EFFORT
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.ETCO2TYPE, LookupQueriesResource.ETCO2TYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GCSEABOVE, LookupQueriesResource.GCSEABOVEAGE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GCSEBELOW, LookupQueriesResource.GCSEBELOW
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GCSMABOVE, LookupQueriesResource.GCSMABOVE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GCSMBELOW, LookupQueriesResource.GCSMBELOW
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GCSVABOVE, LookupQueriesResource.GCSVABOVE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GCSVBELOW, LookupQueriesResource.GCSVBELOW
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.QUALIFIER, LookupQueriesResource.QUALIFIER
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.TEMPMETHOD, LookupQueriesResource.TEMPMETHOD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.LOC, LookupQueriesResource.LOC
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.SUCCESSFUL, LookupQueriesResource.SUCCESSFUL
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.BILLINGPRIORITY, LookupQueriesResource.BILLINGPRIORITY
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RESPONSE, LookupQueriesResource.RESPONSE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.COMPLICATIONS, LookupQueriesResource.COMPLICATIONS
                                                                  },
                                                                  {LookupStringDeclarations.VIA,LookupQueriesResource.VIA},
                                                                  {
                                                                      LookupStringDeclarations.AIRWAYPROCODE, LookupQueriesResource.AIRWAYPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACPROCODE, LookupQueriesResource.CARDIACPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CBPROCODE, LookupQueriesResource.CBPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CRITICALCRPROCODE, LookupQueriesResource.CRITICALCRPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DRAINPROCODE, LookupQueriesResource.DRAINPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.EXTRICTIONPROCODE, LookupQueriesResource.EXTRICTIONPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPNOTIPROCODE, LookupQueriesResource.HOSPNOTIPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IMMOBILIZATIONPROCODE, LookupQueriesResource.IMMOBILIZATIONPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IVPROCODE, LookupQueriesResource.IVPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.INTUBATIONPROCODE, LookupQueriesResource.INTUBATIONPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.LABPRCODE, LookupQueriesResource.LABPRCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MEDPRCODE, LookupQueriesResource.MEDPRCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.OPERATIONPROCODE, LookupQueriesResource.OPERATIONPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.VENTPROCODE, LookupQueriesResource.VENTPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.WOUNDCAREPROCODE, LookupQueriesResource.WOUNDCAREPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MEDICATIONPROCODE, LookupQueriesResource.MEDICATIONPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.TITRATEPROCODE, LookupQueriesResource.TITRATEPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RESCUEPROCODE, LookupQueriesResource.RESCUEPROCODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.LEAD, LookupQueriesResource.LEAD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACCPRTYPE, LookupQueriesResource.CARDIACCPRTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACCARDIOVERSIONTYPE, LookupQueriesResource.CARDIACCARDIOVERSIONTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DEFIBTYPE, LookupQueriesResource.DEFIBTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HR, LookupQueriesResource.HR
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.PACINGMODE, LookupQueriesResource.PACINGMODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.COMPRESSIONRATE, LookupQueriesResource.COMPRESSIONRATE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CHILDBIRTHACTION, LookupQueriesResource.CHILDBIRTHACTION
                                                                  },
                                                                  {LookupStringDeclarations.DRAINACTION,LookupQueriesResource.DRAINACTION},
                                                                  {
                                                                      LookupStringDeclarations.DRAINSIZEUNITS, LookupQueriesResource.DRAINSIZEUNITS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DRAINSUCTION, LookupQueriesResource.DRAINSUCTION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DRAINSIDE, LookupQueriesResource.DRAINSIDE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IVSITE, LookupQueriesResource.IVSITE
                                                                  },
                                                                  {LookupStringDeclarations.IVTYPE,LookupQueriesResource.IVTYPE},
                                                                  {
                                                                      LookupStringDeclarations.MEDICATION, LookupQueriesResource.MEDICATION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MEDICATIONUNIT, LookupQueriesResource.MEDICATIONUNIT
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MEDICATIONROUTE, LookupQueriesResource.MEDICATIONROUTE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.AIRWAYACTION, LookupQueriesResource.AIRWAYACTION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACACTION, LookupQueriesResource.CARDIACACTION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACENERGYSETTINGFOR18ANDBELOW,
                                                                      LookupQueriesResource.CARDIACENERGYSETTINGFOR18ANDBELOW
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACENERGYSETTINGBETWEEN12AND17,
                                                                      LookupQueriesResource.CARDIACENERGYSETTINGBETWEEN12AND17
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACENERGYSETTINGBETWEEN2AND11,
                                                                      LookupQueriesResource.CARDIACENERGYSETTINGBETWEEN2AND11
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACENERGYSETTINGFOR2ANDBELOW,
                                                                      LookupQueriesResource.CARDIACENERGYSETTINGFOR2ANDBELOW
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACENERGYSETTINGFORINTERNALPACING,
                                                                      LookupQueriesResource.CARDIACENERGYSETTINGFORINTERNALPACING
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACENERGYSETTINGFOREXTERNALPACING,
                                                                      LookupQueriesResource.CARDIACENERGYSETTINGFOREXTERNALPACING
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.CARDIACMECHANICALCPRTYPE, LookupQueriesResource.CARDIACMECHANICALCPRTYPE
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.CHILDBIRTHVARIABILITY, LookupQueriesResource.CHILDBIRTHVARIABILITY
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CHILDBIRTHUCSTRENGTH, LookupQueriesResource.CHILDBIRTHUCSTRENGTH
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CHILDBIRTHDTR, LookupQueriesResource.CHILDBIRTHDTR
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.ALERTTYPE, LookupQueriesResource.ALERTTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPNOTIFYMETHOD, LookupQueriesResource.HOSPNOTIFYMETHOD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MDCONSULTMETHOD, LookupQueriesResource.MDCONSULTMETHOD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MD, LookupQueriesResource.MD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.SECUREDVIA, LookupQueriesResource.SECUREDVIA
                                                                  },
                                                                  {LookupStringDeclarations.CUFFFILLQTY,LookupQueriesResource.CUFFFILLQTY},
                                                                  {LookupStringDeclarations.STYLET,LookupQueriesResource.STYLET},
                                                                  {LookupStringDeclarations.VERIFICATION,LookupQueriesResource.VERIFICATION},
                                                                  {LookupStringDeclarations.LARYGNGOSCOPBLADE,LookupQueriesResource.LARYGNGOSCOPBLADE},
                                                                  {LookupStringDeclarations.POTENTIALREG,LookupQueriesResource.POTENTIALREG},
                                                                  {
                                                                      LookupStringDeclarations.FACILITY, LookupQueriesResource.FACILITY
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MEDICATIONCOMPLICATION, LookupQueriesResource.MEDICATIONCOMPLICATION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.ACCELERATIONS, LookupQueriesResource.ACCELERATIONS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DECELERATIONS, LookupQueriesResource.DECELERATIONS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.BACKGROUNDIMAGE, LookupQueriesResource.BackgroundImage
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.ONSETUNITS, LookupQueriesResource.ONSETUNITS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IMMOBSITE, LookupQueriesResource.IMMOBSITE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IMMOBASSESSMENT, LookupQueriesResource.IMMOBASSESSMENT
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IMMOBACTIONS, LookupQueriesResource.IMMOBACTIONS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RESCUETYPES, LookupQueriesResource.RESCUETYPES
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HYDRAULICS, LookupQueriesResource.HYDRAULICS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RESCUETOOLS, LookupQueriesResource.RESCUETOOLS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RESCUEREHABS, LookupQueriesResource.RESCUEREHABS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RESCUEACTIVATIONS, LookupQueriesResource.RESCUEACTIVATIONS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.TITRATEROUTE, LookupQueriesResource.TITRATEROUTE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.VENTMODE, LookupQueriesResource.VENTMODE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.SKINASSESSMENT, LookupQueriesResource.SKINASSESSMENT
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.GENERALEXTREMITIES, LookupQueriesResource.GENERALEXTREMITIES
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.YESNO, LookupQueriesResource.YESNO
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.WOUNDCARESITE, LookupQueriesResource.WOUNDCARESITE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.WOUNDCAREACTION, LookupQueriesResource.WOUNDCAREACTION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.INTUBATIONMETHOD, LookupQueriesResource.INTUBATIONMETHOD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IMMUNIZATIONTYPE, LookupQueriesResource.IMMUNIZATIONTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.IMMUNIZATIONSTATUS, LookupQueriesResource.IMMUNIZATIONSTATUS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.PHYSICIANTYPE, LookupQueriesResource.PHYSICIANTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.INDUSTRY, LookupQueriesResource.INDUSTRY
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.OCCUPATION, LookupQueriesResource.OCCUPATION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.STATEEMPLOYEE, LookupQueriesResource.STATEEMPLOYEE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.PRMODES, LookupQueriesResource.PRMODES
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALSREFERRING, LookupQueriesResource.HOSPITALSREFERRING
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.REFMD, LookupQueriesResource.REFMD
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.SCENEGRID, LookupQueriesResource.SCENEGRID
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALUNIT, LookupQueriesResource.HOSPITALUNIT
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALCOUNTY,LookupQueriesResource.HOSPITALCOUNTY
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALSTATE,LookupQueriesResource.HOSPITALSTATE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALCITY, LookupQueriesResource.HOSPITALCITY
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALSRECEIVING, LookupQueriesResource.HOSPITALSRECEIVING
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DESTBASIS, LookupQueriesResource.DESTBASIS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.HOSPITALCOUNTYWITHSTATE, LookupQueriesResource.HOSPITALCOUNTYWITHSTATE
                                                                  },{
                                                                        LookupStringDeclarations.NEONATALBLOODTYPE, LookupQueriesResource.NEONATALBLOODTYPE
                                                                      },
                                                                  {
                                                                      LookupStringDeclarations.NEONATALDELIVERYTYPE, LookupQueriesResource.NEONATALDELIVERYTYPE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.NEONATALFATALHR, LookupQueriesResource.NEONATALFATALHR
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.DELIVERYPRESENTATION, LookupQueriesResource.DELIVERYPRESENTATION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.MATERNALDISEASE, LookupQueriesResource.MATERNALDISEASE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.NEONATALCOMPLICATION, LookupQueriesResource.NEONATALCOMPLICATION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.NEOTOCOLYTICS, LookupQueriesResource.NEOTOCOLYTICS
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.NEOMEMBRANES, LookupQueriesResource.NEOMEMBRANES
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.NEOEYECARE,LookupQueriesResource.NEOEYECARE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.EMSNAMEREF,LookupQueriesResource.EMSNAMEREF
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.EMSNAMEREC,LookupQueriesResource.EMSNAMEREC
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.ALLSTATE,LookupQueriesResource.ALLSTATE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.RECALLSTATE,LookupQueriesResource.RECALLSTATE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CANADAALLSTATE,LookupQueriesResource.CANADAALLSTATE
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.OTHERREFERRINGNAME, LookupQueriesResource.OTHERREFERRINGNAME
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.OTHERRECEIVINGNAME, LookupQueriesResource.OTHERRECEIVINGNAME
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.OTHERLOCATION, LookupQueriesResource.OTHERLOCATION
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.NPP, LookupQueriesResource.NPP
                                                                  },
                                                                  {
                                                                      LookupStringDeclarations.CONSENT, LookupQueriesResource.CONSENT
                                                                  },{
                                                                        LookupStringDeclarations.REASONIFT, LookupQueriesResource.REASONIFT
                                                                      },
                                                                      {
                                                                          LookupStringDeclarations.BILLPAYORS, LookupQueriesResource.BILLPAYORS
                                                                      },
                                                                      {LookupStringDeclarations.CRITICALACTION, LookupQueriesResource.CRITICALACTION},
                                                                      {LookupStringDeclarations.MDC_QUICK, LookupQueriesResource.MDC_QUICK},
                                                                      {LookupStringDeclarations.TASK, LookupQueriesResource.TASK},
                                                                      {LookupStringDeclarations.TRANSDUCER, LookupQueriesResource.TRANSDUCER},
                                                                      {LookupStringDeclarations.TRIGGER, LookupQueriesResource.TRIGGER},
                                                                      {LookupStringDeclarations.IABPFREQUENCY, LookupQueriesResource.IABPFREQUENCY},
                                                                      {LookupStringDeclarations.GASLEAKALARM, LookupQueriesResource.GASLEAKALARM},
                                                                      {LookupStringDeclarations.IABPTIMING, LookupQueriesResource.IABPTIMING},
                                                                      {LookupStringDeclarations.INSERTIONSITE, LookupQueriesResource.INSERTIONSITE},
                                                                      {LookupStringDeclarations.YESNONA, LookupQueriesResource.YESNONA},
                                                                      {LookupStringDeclarations.ATTACHMENTCATEGORY, LookupQueriesResource.ATTACHMENTCATEGORY},
                                                                      {LookupStringDeclarations.OPERATIONTIMEOUT,LookupQueriesResource.OPERATIONTIMEOUT},
                                                                      {LookupStringDeclarations.OPERATIONWEIGHTTYPE,LookupQueriesResource.OPERATIONWEIGHTTYPE},
                                                                      {LookupStringDeclarations.FORMS,LookupQueriesResource.FORMS},
                                                                      {LookupStringDeclarations.PDFFORM,LookupQueriesResource.PDFFORM},
                                                                      {LookupStringDeclarations.PROTOCOLBUTTONTYPES,LookupQueriesResource.PROTOCOLBUTTONTYPES},
                                                                      {LookupStringDeclarations.SUCTIONCHESTTUBE,LookupQueriesResource.SUCTIONCHESTTUBE},
                                                                      {LookupStringDeclarations.PERFORMEDBY,LookupQueriesResource.PERFORMEDBY},
                                                                      {LookupStringDeclarations.OUTCOME,LookupQueriesResource.OUTCOME},
                                                                      {LookupStringDeclarations.DOSEUNIT,LookupQueriesResource.DOSEUNIT},
                                                                      {LookupStringDeclarations.IVOTHERROUTE,LookupQueriesResource.IVOTHERROUTE},
                                                                      {LookupStringDeclarations.OTHERROUTE,LookupQueriesResource.OTHERROUTE},
                                                                      {LookupStringDeclarations.ALLCITYFROMTB_PRCITY,LookupQueriesResource.ALLCITYFROMTB_PRCITY},                                                                      
                                                                      {LookupStringDeclarations.PRIMARYPAYMETHOD,LookupQueriesResource.PRIMARYPAYMETHOD},
                                                                      {LookupStringDeclarations.TRIAGECOLOR, LookupQueriesResource.TRIAGECOLOR},
                                                                      {LookupStringDeclarations.RESIDENT, LookupQueriesResource.RESIDENT},
                                                                      {LookupStringDeclarations.BILLINGSIGAUTHORIZATION,LookupQueriesResource.BILLINGSIGAUTHORIZATION},
                                                                      {LookupStringDeclarations.BILLINGSIGSOURCE,LookupQueriesResource.BILLINGSIGSOURCE},
                                                                      {LookupStringDeclarations.AUTHORIZEDREPRESENTATIVE,LookupQueriesResource.AUTHORIZEDREPRESENTATIVE},
                                                                      {LookupStringDeclarations.HRMETHOD,LookupQueriesResource.HRMETHOD},
                                                                      {LookupStringDeclarations.ECGMETHOD,LookupQueriesResource.ECGMETHOD},
                                                                      {LookupStringDeclarations.REFMODEDESC, LookupQueriesResource.REFMODEDESC},
                                                                      {LookupStringDeclarations.TRANSPORTMODEDESCR,LookupQueriesResource.TRANSPORTMODEDESCR},
                                                                      {LookupStringDeclarations.DESIGNATION,LookupQueriesResource.DESIGNATION},
                                                                      {LookupStringDeclarations.PCSPROVIDER,LookupQueriesResource.PCSPROVIDER},
                                                                      {LookupStringDeclarations.PCSREASON,LookupQueriesResource.PCSREASON},
                                                                      {LookupStringDeclarations.INDICATION,LookupQueriesResource.INDICATION},
                                                                      {LookupStringDeclarations.REASONFAIL,LookupQueriesResource.REASONFAIL},
                                                                      {LookupStringDeclarations.VEHICALBODYTYPE,LookupQueriesResource.VEHICALBODYTYPE},
                                                                      {LookupStringDeclarations.VEHICALMFG,LookupQueriesResource.VEHICALMFG},
                                                                      {LookupStringDeclarations.VEHICALMAKE,LookupQueriesResource.VEHICALMAKE},
                                                                      {LookupStringDeclarations.VEHICALMODEL,LookupQueriesResource.VEHICALMODEL},
                                                                      {LookupStringDeclarations.MULTIPLEIMPACT,LookupQueriesResource.MULTIPLEIMPACT},
                                                                      {LookupStringDeclarations.HIGHPROBINJ,LookupQueriesResource.HIGHPROBINJ},
                                                                      {LookupStringDeclarations.PHONETYPE,LookupQueriesResource.PHONETYPE},
                                                                      {LookupStringDeclarations.MEASUREDIN,LookupQueriesResource.MEASUREDIN},
                                                                      {LookupStringDeclarations.SEATLOCATION,LookupQueriesResource.SEATLOCATION},
                                                                      {LookupStringDeclarations.ACCESS,LookupQueriesResource.ACCESS},
                                                                      {LookupStringDeclarations.ALSASSESSMENT,LookupQueriesResource.ALSASSESSMENT},
                                                                      {LookupStringDeclarations.ANATOMICLOCATION,LookupQueriesResource.ANATOMICLOCATION},
                                                                      {LookupStringDeclarations.DURATIONOFCOMPLAINT,LookupQueriesResource.DURATIONOFCOMPLAINT},
                                                                      {LookupStringDeclarations.DURATIONOFCOMPLAINTSECUNITS,LookupQueriesResource.DURATIONOFCOMPLAINTSECUNITS},
                                                                      {LookupStringDeclarations.DISPINSTRUCT,LookupQueriesResource.DISPINSTRUCT},
                                                                      {LookupStringDeclarations.COMPLAINTDURUNIT,LookupQueriesResource.COMPLAINTDURUNIT},
                                                                      {LookupStringDeclarations.COMPLICATIONAIRWAYINTUBATION,LookupQueriesResource.COMPLICATIONAIRWAYINTUBATION},
                                                                      {LookupStringDeclarations.COUNTRYREC,LookupQueriesResource.COUNTRYREC},
                                                                      {LookupStringDeclarations.COUNTRYREF,LookupQueriesResource.COUNTRYREF},
                                                                      {LookupStringDeclarations.IMMOBILIZATIONACTION, LookupQueriesResource.IMMOBILIZATIONACTION},
                                                                      {LookupStringDeclarations.PRENATALCARE,LookupQueriesResource.PRENATALCARE},
                                                                      {LookupStringDeclarations.COLOSTOMY,LookupQueriesResource.COLOSTOMY},
                                                                      {LookupStringDeclarations.ILEOSTOMY,LookupQueriesResource.ILEOSTOMY},
                                                                      {LookupStringDeclarations.CSFCOLOR,LookupQueriesResource.CSFCOLOR},
                                                                      {LookupStringDeclarations.HEMATURIA,LookupQueriesResource.HEMATURIA},
                                                                      {LookupStringDeclarations.SUCTION,LookupQueriesResource.SUCTION},
                                                                      {LookupStringDeclarations.FOLEYCOLOR,LookupQueriesResource.FOLEYCOLOR},
                                                                      {LookupStringDeclarations.BREATHTYPE,LookupQueriesResource.BREATHTYPE},
                                                                      {LookupStringDeclarations.EXTERNALREPORTTYPE,LookupQueriesResource.EXTERNALREPORTTYPE},
                                                                      {LookupStringDeclarations.DISPOSITION,LookupQueriesResource.DISPOSITION},
                                                                      {LookupStringDeclarations.PRIMARYCAUSEINJURY,LookupQueriesResource.PRIMARYCAUSEINJURY},
                                                                      {LookupStringDeclarations.HOSPUPDATEPROCEURES,LookupQueriesResource.HOSPUPDATEPROCEURES},
                                                                      {LookupStringDeclarations.HOSPDISPOSITION,LookupQueriesResource.HOSPDISPOSITION},
                                                                      {LookupStringDeclarations.HOSPOUTCOME,LookupQueriesResource.HOSPOUTCOME},
                                                                      {LookupStringDeclarations.HOSPPROCEURES,LookupQueriesResource.HOSPPROCEURES},
                                                                      {LookupStringDeclarations.NEUROOUTCOME,LookupQueriesResource.NEUROOUTCOME},
                                                                      {LookupStringDeclarations.ICD9CODE,LookupQueriesResource.ICD9CODE},
                                                                      {LookupStringDeclarations.OHIOTRIAGE,LookupQueriesResource.OHIOTRIAGE},
                                                                      {LookupStringDeclarations.ILRESOURCE,LookupQueriesResource.ILRESOURCE},
                                                                      {LookupStringDeclarations.HRPERTINENT,LookupQueriesResource.HRPERTINENT},
                                                                      {LookupStringDeclarations.RHYTHEMPERTINENT,LookupQueriesResource.RHYTHEMPERTINENT},
                                                                      {LookupStringDeclarations.SAO2PERTINENT,LookupQueriesResource.SAO2PERTINENT},
                                                                      {LookupStringDeclarations.ETCO2PERTINENT,LookupQueriesResource.ETCO2PERTINENT},
                                                                      {LookupStringDeclarations.RESPPERTINENT,LookupQueriesResource.RESPPERTINENT},
                                                                      {LookupStringDeclarations.GLUPERTINENT,LookupQueriesResource.GLUPERTINENT},
                                                                      {LookupStringDeclarations.TEMPPERTINENT,LookupQueriesResource.TEMPPERTINENT},
                                                                      {LookupStringDeclarations.LNAMENEGATIVE,LookupQueriesResource.LNAMENEGATIVE},
                                                                      {LookupStringDeclarations.ADDRESSNEGATIVE,LookupQueriesResource.ADDRESSNEGATIVE},
                                                                      {LookupStringDeclarations.FNAMENEGATIVE,LookupQueriesResource.FNAMENEGATIVE},
                                                                      {LookupStringDeclarations.DOBNEGATIVE,LookupQueriesResource.DOBNEGATIVE},
                                                                      {LookupStringDeclarations.WEIGHTNEGATIVE,LookupQueriesResource.WEIGHTNEGATIVE},
                                                                      {LookupStringDeclarations.SSNNEGATIVE,LookupQueriesResource.SSNNEGATIVE},
                                                                      {LookupStringDeclarations.PATIENTPHONENUMBERNEGATIVE,LookupQueriesResource.PATIENTPHONENUMBERNEGATIVE},
                                                                      {LookupStringDeclarations.BPSPERTINENT,LookupQueriesResource.BPSPERTINENT},
                                                                      {LookupStringDeclarations.BPDPERTINENT,LookupQueriesResource.BPDPERTINENT},
                                                                      {LookupStringDeclarations.COPERTINENT,LookupQueriesResource.COPERTINENT},
                                                                      {LookupStringDeclarations.GCSEPERTINENT,LookupQueriesResource.GCSEPERTINENT},
                                                                      {LookupStringDeclarations.GCSVPERTINENT,LookupQueriesResource.GCSVPERTINENT},
                                                                      {LookupStringDeclarations.GCSMPERTINENT,LookupQueriesResource.GCSMPERTINENT},
                                                                      {LookupStringDeclarations.TOTGCSPERTINENT,LookupQueriesResource.TOTGCSPERTINENT},
                                                                      {LookupStringDeclarations.PAINPERTINENT,LookupQueriesResource.PAINPERTINENT},
                                                                      {LookupStringDeclarations.RTSPERTINENT,LookupQueriesResource.RTSPERTINENT},
                                                                      {LookupStringDeclarations.APGARPERTINENT,LookupQueriesResource.APGARPERTINENT},
                                                                      {LookupStringDeclarations.PERTINENTPROCEDURE,LookupQueriesResource.PERTINENTPROCEDURE},
                                                                      {LookupStringDeclarations.NEGATIVEMEDICATION,LookupQueriesResource.NEGATIVEMEDICATION},
                                                                      {LookupStringDeclarations.PERTINENTMEDICATION,LookupQueriesResource.PERTINENTMEDICATION},
                                                                      {LookupStringDeclarations.NEGATIVEMEDICATIONROUTE,LookupQueriesResource.NEGATIVEMEDICATIONROUTE},
                                                                      {LookupStringDeclarations.EMAILTYPE,LookupQueriesResource.EMAILTYPE},
                                                                      {LookupStringDeclarations.EMERDIAGNOSIS,LookupQueriesResource.EMERDIAGNOSIS},
                                                                      {LookupStringDeclarations.PMHXOBTAINEDFROM,LookupQueriesResource.PMHXOBTAINEDFROM},
                                                                      {LookupStringDeclarations.FIRSTAGENCY,LookupQueriesResource.FIRSTAGENCY},
                                                                      {LookupStringDeclarations.TB_NHTSA_OTHERSVC,LookupQueriesResource.TB_NHTSA_OTHERSVC},
																	  {LookupStringDeclarations.TB_NHTSA_DISASTER,LookupQueriesResource.TB_NHTSA_DISASTER},
																	  {LookupStringDeclarations.TYPEOFSERVICE,LookupQueriesResource.TYPEOFSERVICE},
                                                                      {LookupStringDeclarations.PSCRYING,LookupQueriesResource.PSCRYING},
                                                                      {LookupStringDeclarations.PSREQO2,LookupQueriesResource.PSREQO2},
                                                                      {LookupStringDeclarations.PSINCVITALS,LookupQueriesResource.PSINCVITALS},
                                                                      {LookupStringDeclarations.PSEXPRESSIONS,LookupQueriesResource.PSEXPRESSIONS},
                                                                      {LookupStringDeclarations.PSSLEEPLESS,LookupQueriesResource.PSSLEEPLESS},
                                                                      {LookupStringDeclarations.PSPAINWONGBAKER,LookupQueriesResource.PSPAINWONGBAKER},
                                                                      {LookupStringDeclarations.PSFACEFLACC,LookupQueriesResource.PSFACEFLACC},
                                                                      {LookupStringDeclarations.PSCONSOLABILITY,LookupQueriesResource.PSCONSOLABILITY},
                                                                      {LookupStringDeclarations.PSLEGS,LookupQueriesResource.PSLEGS},
                                                                      {LookupStringDeclarations.PSACTIVITY,LookupQueriesResource.PSACTIVITY},
                                                                      {LookupStringDeclarations.PSCRYFLACC,LookupQueriesResource.PSCRYFLACC},
                                                                      {LookupStringDeclarations.PSPAINWONGBAKER2,LookupQueriesResource.PSPAINWONGBAKER2},
                                                                      {LookupStringDeclarations.PSGESTAGE,LookupQueriesResource.PSGESTAGE},
                                                                      {LookupStringDeclarations.PSBEHVSTATE,LookupQueriesResource.PSBEHVSTATE},
                                                                      {LookupStringDeclarations.PSHEARTRATEM,LookupQueriesResource.PSHEARTRATEM},
                                                                      {LookupStringDeclarations.PSOXYGENSAT,LookupQueriesResource.PSOXYGENSAT},
                                                                      {LookupStringDeclarations.PSBROWBULGE,LookupQueriesResource.PSBROWBULGE},
                                                                      {LookupStringDeclarations.PSEYESQUEEZE,LookupQueriesResource.PSEYESQUEEZE},
                                                                      {LookupStringDeclarations.PSNASOLABIAL,LookupQueriesResource.PSNASOLABIAL},
                                                                      {LookupStringDeclarations.PSFACEADULT,LookupQueriesResource.PSFACEADULT},
                                                                      {LookupStringDeclarations.PSACTMOVE,LookupQueriesResource.PSACTMOVE},
                                                                      {LookupStringDeclarations.PSGUARDING,LookupQueriesResource.PSGUARDING},
                                                                      {LookupStringDeclarations.PSPHYSIOLOGY,LookupQueriesResource.PSPHYSIOLOGY},
                                                                      {LookupStringDeclarations.PSRESPIRATORY,LookupQueriesResource.PSRESPIRATORY},
																	  {LookupStringDeclarations.X12PAYERTYPE,LookupQueriesResource.X12PAYERTYPE},
																	  {LookupStringDeclarations.EDCAUSEOFINJURY,LookupQueriesResource.EDCAUSEOFINJURY},
																	  {LookupStringDeclarations.BLOODPRODUCT,LookupQueriesResource.BLOODPRODUCT},
																	  {LookupStringDeclarations.CLINICALINDICATOR,LookupQueriesResource.CLINICALINDICATOR},
																	  {LookupStringDeclarations.TRANSFUSIONORDER,LookupQueriesResource.TRANSFUSIONORDER},
                                                                      {LookupStringDeclarations.CONSENTREASON,LookupQueriesResource.CONSENTREASON},
                                                                      {LookupStringDeclarations.TRANSFUSIONBY,LookupQueriesResource.TRANSFUSIONBY},
                                                                      {LookupStringDeclarations.PSBEHAVIORSTATE,LookupQueriesResource.PSBEHAVIORSTATE},
                                                                      {LookupStringDeclarations.PSCRYINGIRRT,LookupQueriesResource.PSCRYINGIRRT},
                                                                      {LookupStringDeclarations.PSEXTREMITIESTONE,LookupQueriesResource.PSEXTREMITIESTONE},
                                                                      {LookupStringDeclarations.PSVITALSIGNS,LookupQueriesResource.PSVITALSIGNS},
                                                                      {LookupStringDeclarations.PSFACIALEXPR,LookupQueriesResource.PSFACIALEXPR},
																	  {LookupStringDeclarations.DISTSECURED, LookupQueriesResource.DISTSECURED},
																	  {LookupStringDeclarations.OPERATIONACTION, LookupQueriesResource.OPERATIONACTION},
																	  {LookupStringDeclarations.NARRATIVENEGATIVE, LookupQueriesResource.NARRATIVENEGATIVE},
                                                                      {LookupStringDeclarations.ONSETNEGATIVE,LookupQueriesResource.ONSETNEGATIVE},
																	  {LookupStringDeclarations.ROLEPERFORMED,LookupQueriesResource.ROLEPERFORMED},
                                                                      {LookupStringDeclarations.LEVELOFCAREPERPROTOCOL,LookupQueriesResource.LEVELOFCAREPERPROTOCOL}
                                                                  };

        /// <summary>
        /// Static table of the lookups that GetFilteredLookupFor serves. It is built once, when the
        /// type is first used, and is shared by every instance. A repeated key here makes the
        /// static initializer throw, which shows up as TypeInitializationException on that first
        /// use. A name present in both tables, such as "county", gets the four-column
        /// FilteredLookupValue mapping through GetFilteredLookupFor and the LookupValue mapping
        /// through GetLookupFor, even where both entries point to the same query resource.
        /// </summary>
        private static Dictionary<string, string> FilteredLookupQueries = new Dictionary<string, string>
                                                                              {
                                                                                  {
                                                                                      LookupStringDeclarations.State.ToLower
                                                                                      (),
                                                                                      LookupQueriesResource.State
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      COUNTYWITHSTATE,
                                                                                      LookupQueriesResource.
                                                                                      COUNTYWITHSTATE
                                                                                      },
                                                                                  {
                                                                                      "County".ToLower(),
                                                                                      LookupQueriesResource.County
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      AUTHORIZATION.ToLower(),
                                                                                      LookupQueriesResource.
                                                                                      AUTHORIZATION
                                                                                      },
                                                                                  {
                                                                                      "PATIENTPROCEDURES".ToLower(),
                                                                                      LookupQueriesResource.
                                                                                      PATIENTPROCEDURES
                                                                                      },
                                                                                  {
                                                                                      "AIRWAYACTIONONE".ToLower(),
                                                                                      LookupQueriesResource.
                                                                                      AIRWAYACTIONONE
                                                                                      },
                                                                                  {
                                                                                      "CARDIACACTIONONE".ToLower(),
                                                                                      LookupQueriesResource.
                                                                                      CARDIACACTIONONE
                                                                                      },
                                                                                  {
                                                                                      "BODYASSESSMENT".ToLower(),
                                                                                      LookupQueriesResource.
                                                                                      BODYASSESSMENT
                                                                                      },
                                                                                  {
                                                                                      "BODYPARTS".ToLower(),
                                                                                      LookupQueriesResource.
                                                                                      BODYPARTS
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      HOSPITALCOUNTYWITHSTATE,
                                                                                      LookupQueriesResource.
                                                                                      HOSPITALCOUNTYWITHSTATE
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      GETALLPROTOCOLCATEGORIES,
                                                                                      LookupQueriesResource.
                                                                                      GETALLPROTOCOLCATEGORIES
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      CRITICALACTIONSTAFF,
                                                                                      LookupQueriesResource.
                                                                                      CRITICALACTIONSTAFF
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      OPERATIONACTION,
                                                                                      LookupQueriesResource.
                                                                                      OPERATIONACTION
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      PROCEDURES,
                                                                                      LookupQueriesResource.
                                                                                      Procedures
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      OTHEREMS,
                                                                                      LookupQueriesResource.
                                                                                      OTHEREMS
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      ASSOCIATEDUSER,
                                                                                      LookupQueriesResource.
                                                                                      ASSOCIATEDUSER
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      CREWID,
                                                                                      LookupQueriesResource.
                                                                                      CREWID
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      SKINASSESMENTNEG,
                                                                                      LookupQueriesResource.
                                                                                      SKINASSESMENTNEG
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      GENERALEXTREMITIESNEG,
                                                                                      LookupQueriesResource.
                                                                                      GENERALEXTREMITIESNEG
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      NYLOCCODE,
                                                                                      LookupQueriesResource.
                                                                                      NYLOCCODE
                                                                                      },
                                                                                  {
                                                                                      LookupStringDeclarations.
                                                                                      V_PRMODES_SERVICES_CT,
                                                                                      LookupQueriesResource.
                                                                                      V_PRMODES_SERVICES_CT
                                                                                      },
                                                                                  {LookupStringDeclarations.SITEADMINISTERED,LookupQueriesResource.SITEADMINISTERED}
                                                                              };
        /// <summary>
        /// Lookup names that GetLookupFor and GetFilteredLookupForOtherRefRec query again on every
        /// call. The list is built by deleting each \r\n pair from the comma-separated setting and
        /// splitting on commas with empty entries dropped, so "GENDER,\r\nRACE,,STATE" yields
        /// GENDER, RACE and STATE. Entries are neither trimmed nor case-folded, while the check
        /// uses lookupType.ToUpper() with an exact List.Contains. Only upper-case entries with no
        /// surrounding spaces can therefore match, and "GENDER, RACE" stores " RACE" with its
        /// space. A lone \n is not removed and stays inside its entry.
        /// </summary>
        private static List<string> AlwaysFillLookupQueries = StringDeclarations.AlwaysFillLookupQueries.Replace("\r\n", "").Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries).ToList();
        /// <summary>
        /// Takes the database used by every query-text method. It is stored without a null check,
        /// so a null value surfaces only later, as NullReferenceException at the first
        /// CreateCommand. Each new instance also builds its own LookupQueries table, so the cost of
        /// that table and any duplicate-key ArgumentException come with every gateway that is
        /// constructed.
        /// </summary>
        public LookupGateway(IDatabase database)
        {
            this.database = database;
        }

        /// <summary>
        /// Get all values for the specified lookup type
        /// </summary>
        /// <param name="lookupType">key of a lookup query defined in the system</param>
        /// <returns></returns>
        public IEnumerable<LookupValue> GetLookupFor(string lookupType)
        {
            // The Tracer spans the whole method body. Because it is created in a using statement,
            // it is disposed on a normal return and also when the InvalidOperationException below
            // or a query failure propagates out of the method.
            using (new Tracer("LookupGateway-GetLookupFor"))
            {
                // Membership test. Both sides are lowercased with the current culture, so
                // "Gender", "GENDER" and "gender" all match a stored key of "gender". Count()
                // walks the entire table even after a hit. A null lookupType makes
                // lookupType.ToLower() throw NullReferenceException inside the lambda, instead of
                // reaching the InvalidOperationException below.
                if (LookupQueries.Where(l => l.Key.ToLower() == lookupType.ToLower()).Count() > 0)
                {
                    // Queries only when the store has nothing under the lowercased name or the
                    // name is listed in AlwaysFillLookupQueries. For example, GetLookupFor("Race")
                    // on an empty store runs the query and caches the result under "race". A later
                    // GetLookupFor("RACE") finds "race" and returns the cached array without
                    // touching the database, unless "RACE" is in the always-fill list; in that
                    // case it queries again and passes the new array to AddIntoCacheByName. The
                    // entry may also have been stored by GetFilteredLookupForOtherRefRec, which
                    // uses the same key.
                    if ((DataStore.Current.GetObjectFromCache(lookupType.ToLower()) == null) ||
                        (AlwaysFillLookupQueries != null && AlwaysFillLookupQueries.Contains(lookupType.ToUpper())))
                    {
                        // Repeats the case-insensitive scan to fetch the query text.
                        // FirstOrDefault on an empty sequence would give a default KeyValuePair
                        // whose Value is null, but the check above guarantees a match here. If two
                        // keys differ only in case, the first one enumerated is used.
                        var LookupQuery = LookupQueries.Where(l => l.Key.ToLower() == lookupType.ToLower()).FirstOrDefault().Value;
                        // Maps each row by position. Column 0 becomes Display as a string and
                        // column 1 becomes Value. Column 2 becomes FilterValue only when the
                        // result has more than two columns; otherwise FilterValue is null. Column
                        // names are never read, so a lookup query must return its columns in this
                        // order. ToArray reads the whole result now, so the store receives a
                        // finished array whatever way AsResult yields its rows. An empty result
                        // still produces a non-null, empty array.
                        LookupValue[] lookups =
                            database.CreateCommand(LookupQuery).AsResult(
                                r =>
                                new LookupValue
                                    {
                                        Display = r.GetValue<string>(0), 
                                        Value = r.GetValue(1), 
                                        FilterValue = r.FieldCount > 2 ? r.GetValue<object>(2) : null
                                    }).
                                ToArray();
                        // Caches under the lowercased name, the same key the check above and the
                        // read below use. If the query throws, this line is never reached and
                        // nothing is stored, so the next call tries again.
                        DataStore.Current.AddIntoCacheByName(lookups, lookupType.ToLower());
                    }
                    // The result is read back from the store rather than returned from the local
                    // array, so cached calls and freshly queried calls take the same path. The as
                    // cast means that a missing entry, or one that is not an
                    // IEnumerable<LookupValue>, gives the caller null rather than an exception.
                    return  DataStore.Current.GetObjectFromCache(lookupType.ToLower()) as IEnumerable<LookupValue>;
                }
                else
                {
                    // Reached for any name absent from LookupQueries, including names that exist
                    // only in FilteredLookupQueries, such as the authorization entry; those must
                    // be requested through GetFilteredLookupFor.
                    throw new InvalidOperationException("Lookup specified is not defined in system");
                }
            }
        }

        /// <summary>
        /// Builds FilteredLookupValue items from a FilteredLookupQueries entry. Unlike
        /// GetLookupFor, it neither reads nor writes DataStore.Current and ignores
        /// AlwaysFillLookupQueries, so every call runs the query and returns a new array. Names are
        /// matched case-insensitively. An unknown name throws InvalidOperationException and a null
        /// name throws NullReferenceException.
        /// </summary>
        public IEnumerable<FilteredLookupValue> GetFilteredLookupFor(string lookupType)
        {
            // Disposed when the method exits, including when the query or the row mapping throws.
            // Nothing in this method catches exceptions, so database errors reach the caller
            // unchanged.
            using (new Tracer("LookupGateway-GetFilteredLookupFor"))
            {
                // The same case-insensitive linear scan as GetLookupFor, but against the static
                // FilteredLookupQueries table only. A name that appears only in LookupQueries
                // falls through to the exception below.
                if (FilteredLookupQueries.Where(l => l.Key.ToLower() == lookupType.ToLower()).Count() > 0)
                {
                    // Fetches the query text with a second scan. The check above guarantees a
                    // match, so Value is never the null of a default pair.
                    var LookupQuery = FilteredLookupQueries.Where(l => l.Key.ToLower() == lookupType.ToLower()).
                        FirstOrDefault().Value;
                    // Each row is mapped by position, and the ToArray at the end reads every row
                    // before the method returns. The caller therefore gets a finished array rather
                    // than a sequence that is mapped only when it is enumerated.
                    return database.CreateCommand(LookupQuery).AsResult(r =>
                    {
                        // Stays null unless the row has a fourth column holding a non-zero number.
                        decimal? customidcmdfac = null;
                        // FieldCount is the number of columns in the result, so this is true only
                        // for queries that return at least four. A three-column query leaves
                        // CustomIdCmdFac null on every row. Columns 0 to 2 have no such guard and
                        // are always read.
                        if (r.FieldCount > 3)
                        {
                            // Reads column 3 as an object and converts it with GetLong. The result
                            // is assigned to a decimal?, so a stored 42 becomes 42m. How a
                            // database null or a non-numeric value is treated is decided inside
                            // GetLong, not here.
                            customidcmdfac = r.GetValue<object>(3).GetLong();
                            // This lifted comparison is true only for a non-null value equal to
                            // zero. A null result from the conversion is left as it is.
                            if (customidcmdfac == 0)
                            {
                                // Zero is treated as no value. A row whose column 3 holds 0 ends
                                // up with CustomIdCmdFac null, exactly like a row from a
                                // three-column query, so callers cannot tell the two cases apart.
                                customidcmdfac = null;
                            }
                        }
                        // Column 0 is read as a string into Display, column 1 into Value and
                        // column 2 into Criteria, with no FieldCount guard on any of them. A
                        // filtered-lookup query must therefore return at least three columns, in
                        // this order.
                        return new FilteredLookupValue
                        {
                            Display = r.GetValue<string>(0),
                            Value = r.GetValue(1),
                            Criteria = r.GetValue(2),
                            CustomIdCmdFac = customidcmdfac
                        };
                    }
                                                                 ).ToArray();
                }
                else
                {
                    // Names held only in LookupQueries are rejected here, just as names held only
                    // in FilteredLookupQueries are rejected by GetLookupFor. The two tables are
                    // never searched together.
                    throw new InvalidOperationException("Lookup specified is not defined in system");
                }
            }
        }

        /// <summary>
        /// Explicit interface implementation: the property is visible only through an
        /// ILookupGateway reference, not through a variable typed as LookupGateway.
        /// </summary>
        Dictionary<string, string> ILookupGateway.LookupQueries
        {
            // Returns this instance's own Dictionary object, not a copy. An entry a caller adds or
            // removes through the interface changes which names GetLookupFor and
            // GetFilteredLookupForOtherRefRec accept on this instance. Other instances are not
            // affected, because each one builds its own table.
            get { return LookupQueries; }
        }

        /// <summary>
        /// Get all lookup values returned by the query
        /// </summary>
        /// <param name="lookupQuery"></param>
        /// <returns></returns>
        public IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery)
        {
            // The Tracer covers the query, the cache read and the logging. Unlike the named-lookup
            // methods, this method catches query failures, so the using block usually exits
            // through the return at the end.
            using (new Tracer("LookupGateway-GetLookupFromQuery"))
            {
                // Only the store reset, the query and the cache write are guarded. A failure in
                // any of them is logged and execution falls through to the cache read, so the
                // caller does not see the exception. A null lookupQuery still throws, because the
                // lookupQuery.ToLower() in the read below is outside the try.
                try
                {
                    // Clear is called on the shared store before every query. Whatever it discards
                    // from the store that the other methods also use is therefore gone even when
                    // the query that follows fails.
                    DataStore.Current.Clear();
                    // Rows are mapped as in GetLookupFor: column 0 to Display, column 1 to Value,
                    // and column 2 to FilterValue only when a third column exists. The query text
                    // runs exactly as given, with no parameters.
                    LookupValue[] lookups = database.CreateCommand(lookupQuery).AsResult(
                        r =>
                        new LookupValue
                            {
                                Display = r.GetValue<string>(0), 
                                Value = r.GetValue<object>(1), 
                                FilterValue = r.FieldCount > 2 ? r.GetValue<object>(2) : null
                            }).ToArray();
                    // Caches under the lowercased query text, so two queries that differ only in
                    // letter case share one entry. GetTableFromQuery and
                    // GetPertinentTableFromQuery use the same key space.
                    DataStore.Current.AddIntoCacheByName(lookups, lookupQuery.ToLower());
                }
                catch (Exception ex)
                {
                    // Logs the method name with the exception and then continues. What the caller
                    // receives next depends only on what the store holds under the query text
                    // after the Clear above.
                    LogManager.GetLogger().Error("GetLookupFromQuery", ex);
                }

                // Reads back even when the query failed. After a failure, whatever the store still
                // holds under this key once Clear has run decides the result.
                var data = DataStore.Current.GetObjectFromCache(lookupQuery.ToLower());
                // On a hit, the debug line below reads, for three rows, Data Found: Record count:
                // 3, lookup query"select a, b from t", with no space before the opening quote.
                if (data == null)
                {
                    // Wraps the lowercased query in double quotes, for example No data found:
                    // "select a, b from t".
                    LogManager.GetLogger().Debug("No data found: " + "\"" +lookupQuery.ToLower() + "\"");
                    // Substitutes an empty List<LookupValue>, so a missing entry gives the caller
                    // an empty sequence instead of null.
                    data = new List<LookupValue>();
                }
                else
                    LogManager.GetLogger().Debug( string.Format( "Data Found: Record count: {0}, lookup query" + "\"" + "{1}",
                        (data as IEnumerable<LookupValue>).Count(), lookupQuery.ToLower()) + "\"");
                // The as cast gives the cached array or the empty list from above when the entry
                // is a sequence of LookupValue. Any other kind of object stored under this key
                // becomes null.
                return data as IEnumerable<LookupValue>;
            }
        }



        /// <summary>
        /// Follows the same cache-or-query flow as GetLookupFor over the same LookupQueries table
        /// and differs only in row mapping: column 2 is always read into FilterValue. Both methods
        /// cache under the lowercased lookup name, so whichever runs first for a name decides the
        /// array the other returns until the entry is replaced. For example, if GetLookupFor fills
        /// the entry from a two-column query, FilterValue is null on every item, and this method
        /// then returns those same items.
        /// </summary>
        public IEnumerable<LookupValue> GetFilteredLookupForOtherRefRec(string lookupType)
        {
            // Disposed on every exit path. The unknown-name exception and any database failure
            // both pass through uncaught.
            using (new Tracer("LookupGateway-GetFilteredLookupForOtherRefRec"))
            {
                // Case-insensitive scan of LookupQueries. FilteredLookupQueries is not consulted,
                // so only names in LookupQueries are accepted.
                if (LookupQueries.Where(l => l.Key.ToLower() == lookupType.ToLower()).Count() > 0)
                {
                    // Same refill rule as GetLookupFor. The query runs when the shared entry is
                    // missing or the upper-cased name is in AlwaysFillLookupQueries; otherwise the
                    // method returns what is already cached, whichever method stored it.
                    if ((DataStore.Current.GetObjectFromCache(lookupType.ToLower()) == null) ||
                        (AlwaysFillLookupQueries != null && AlwaysFillLookupQueries.Contains(lookupType.ToUpper())))
                    {
                        // Second scan for the query text. The check above guarantees a match, so
                        // Value is never the null of a default pair.
                        var LookupQuery = LookupQueries.Where(l => l.Key.ToLower() == lookupType.ToLower()).
                            FirstOrDefault().Value;
                        // The null-conditional ?. covers the rest of the chain. If CreateCommand
                        // returns null, neither AsResult nor ToArray runs and lookups is null.
                        // Otherwise every row must have at least three columns, because column 2
                        // is read without the FieldCount guard that GetLookupFor uses.
                        var lookups = database.CreateCommand(LookupQuery)?.AsResult(r => new LookupValue
                        {
                            Display = r.GetValue<string>(0),
                            Value = r.GetValue(1),
                            FilterValue = r.GetValue(2)
                        }).ToArray();
                        // Stores the result even when lookups is null from the ?. path above; what
                        // the store does with a null value is up to AddIntoCacheByName. A query
                        // exception skips this line and leaves the existing entry as it was.
                        DataStore.Current.AddIntoCacheByName(lookups, lookupType.ToLower());
                    }

                    // Read back with an as cast, so a missing entry, or one of another type, gives
                    // null rather than an exception.
                    return DataStore.Current.GetObjectFromCache(lookupType.ToLower()) as IEnumerable<LookupValue>;
                }
                else
                {
                    // Thrown for names absent from LookupQueries. The message is the same in every
                    // named-lookup method, so it does not say which table was searched.
                    throw new InvalidOperationException("Lookup specified is not defined in system");
                }
            }
        }





        /// <summary>
        /// Get all table rows returned by the query
        /// </summary>
        /// <param name="lookupQuery"></param>
        /// <returns></returns>
        public IEnumerable<MultiSelectionTable> GetTableFromQuery(string lookupQuery)
        {
            // Disposed when the method exits. Database errors propagate, and nothing is cached for
            // a query that throws, so the next call with that text tries again.
            using(new Tracer("LookupGateway-GetTableFromQuery"))
            {
                // Runs the query at most once for each distinct lowercased query text while the
                // store keeps the entry. There is no always-fill list here, so a cached table is
                // reused until something removes it from DataStore.Current.
                if (DataStore.Current.GetObjectFromCache(lookupQuery.ToLower()) == null)
                {
                    // MultiSelectionTable.Create is passed as the row mapper, so it decides how
                    // columns become table rows. ToArray reads every row before the result is
                    // stored.
                    MultiSelectionTable[] lookups =
                        database.CreateCommand(lookupQuery).AsResult(MultiSelectionTable.Create).ToArray();
                    // Shares its key space with GetLookupFromQuery and GetPertinentTableFromQuery.
                    // The same query text, in any letter case, maps to one entry no matter which
                    // of those methods stored it.
                    DataStore.Current.AddIntoCacheByName(lookups, lookupQuery.ToLower());
                }

                // If GetLookupFromQuery stored LookupValue items under this text, the as cast
                // gives null. If GetPertinentTableFromQuery stored the entry, the rows built by
                // CreatePertinantNegative are returned as they are.
                return DataStore.Current.GetObjectFromCache(lookupQuery.ToLower()) as IEnumerable<MultiSelectionTable>;
            }
        }

        /// <summary>
        /// Identical to GetTableFromQuery except that rows are built by
        /// MultiSelectionTable.CreatePertinantNegative. Both methods cache under the lowercased
        /// query text, so calling them with the same query returns whichever mapping filled the
        /// entry first.
        /// </summary>
        public IEnumerable<MultiSelectionTable> GetPertinentTableFromQuery(string lookupQuery)
        {
          // Disposed on every exit. A failing query propagates and leaves the cache as it was.
          using (new Tracer("LookupGateway-GetPertinentTableFromQuery"))
          {
            // A missing entry is the only thing that triggers a query. An entry already present
            // under this text, stored by either table method, is returned without running the
            // query again.
            if (DataStore.Current.GetObjectFromCache(lookupQuery.ToLower()) == null)
            {
              // CreatePertinantNegative receives each row and decides its shape. ToArray reads the
              // whole result before it is stored.
              MultiSelectionTable[] lookups =
                  database.CreateCommand(lookupQuery).AsResult(MultiSelectionTable.CreatePertinantNegative).ToArray();
              // Stored under the same lowercased key that the check above and the read below use.
              DataStore.Current.AddIntoCacheByName(lookups, lookupQuery.ToLower());
            }

            // The as cast gives null when the entry is missing or is not a sequence of
            // MultiSelectionTable.
            return DataStore.Current.GetObjectFromCache(lookupQuery.ToLower()) as IEnumerable<MultiSelectionTable>;
          }
        }


        /// <summary>
        /// Parameterized form of GetLookupFromQuery. It runs the query on every call, never touches
        /// DataStore.Current and does not catch exceptions, so database failures reach the caller.
        /// Rows are mapped as in the other lookup readers: column 0 to Display, column 1 to Value,
        /// and column 2 to FilterValue only when it is present.
        /// </summary>
        public IEnumerable<LookupValue> GetLookupFromQuery(string lookupQuery, Dictionary<string,object> inputParameters)
        {
            // Uses the same Tracer label as the one-argument overload, so this label alone does
            // not distinguish the two overloads.
            using (new Tracer("LookupGateway-GetLookupFromQuery"))
            {
                // Assigned in both branches below before it is used.
                ICommand command = null;

                // Both branches create the command from the same text; the only difference is
                // whether parameters are added. An empty dictionary runs the query unchanged. A
                // null dictionary throws NullReferenceException here, before any command is
                // created.
                if (inputParameters.Keys.Count > 0)
                {
                    command = database.CreateCommand(lookupQuery);
                    // Each key/value pair becomes one parameter named by its key and always
                    // declared as DbType.String, whatever the type of the value, so a value of 5
                    // is sent with a string type. The keys are passed as they are, so they must
                    // match the parameter names written in lookupQuery.
                    inputParameters.ForEach(ip => command.AddParameter(ip.Key, DbType.String, ip.Value));
                }
                else
                {
                    // No parameters were given, so the query text runs as it stands.
                    command = database.CreateCommand(lookupQuery);
                }

                // ToArray maps every row now rather than when the caller enumerates, so the caller
                // receives a finished array.
                return command.AsResult(
                    r =>
                    new LookupValue
                        {
                             Display = r.GetValue<string>(0), 
                             Value = r.GetValue<object>(1),
                             FilterValue = r.FieldCount > 2 ? r.GetValue<object>(2) : null
                        }).ToArray();
            }
        }

        /// <summary>
        /// Reads tableName through DataContext.Current rather than the injected database, selecting
        /// every column of the rows that match criteria. How the criteria pairs combine into a
        /// filter is decided by the Where builder.
        /// </summary>
        public System.Data.DataTable GetDataTable(string tableName, Dictionary<string, object> criteria)
        {
            // AsTable materializes the query result; a null return is handled just below.
            DataTable result=  DataContext.Current.Query(tableName).SelectAllColumns().Where(criteria).AsTable();
            // A null from AsTable is replaced by a new DataTable, so callers always receive a
            // non-null table. On that path the table has no columns and no rows.
            if (result != null)
                return result;
            else
                return new DataTable();
        }

        /// <summary>
        /// Runs query text through the injected database with no parameters and no caching, and
        /// returns the result as a DataTable.
        /// </summary>
        public System.Data.DataTable GetDataTable(string query)
        {
            // AsDataTable is called directly on the new command, so any database exception
            // propagates to the caller.
            var result = database.CreateCommand(query).AsDataTable();
            // A null result becomes an empty DataTable with no columns, as in the other overload,
            // so callers never receive null.
            if (result != null)
                return result;
            else
                return new DataTable();
        }

        /// <summary>
        /// Returns the first row that matches conditions, with all its columns, or null when no row
        /// matches. No ordering is applied, so when several rows match, the row returned is
        /// whichever the query yields first.
        /// </summary>
        public TableRow GetTableRow(string tableName, Dictionary<string, object> conditions)
        {
            // FirstOrDefault supplies the null for an empty result; the remaining rows from AsRows
            // are ignored.
            return
                DataContext.Current.Query(tableName).SelectAllColumns().Where(conditions).AsRows().FirstOrDefault();
        }

        /// <summary>
        /// Finds the ID of the row in tableName whose column columnName equals value. Only the ID
        /// column is selected, and the filter is a single equality. For example, if a row has CODE
        /// "A1" and ID 17, GetLookupId(t, "CODE", "A1") returns "17".
        /// </summary>
        public string GetLookupId(string tableName, string columnName,string value)
        {
            // Only the first matching row is used. If several rows share the value, which ID comes
            // back depends on the order in which the query yields them.
            var row = DataContext.Current.Query(tableName).Select(new string[] { "ID" }).Where(new Dictionary<string, object>() { { columnName, value } }).AsRows().FirstOrDefault();
            // When nothing matches, the method returns null rather than an empty string, so
            // callers must check for null before using the id.
            if (row == null)
                return null;
            // ToSafeString turns row["ID"] into a string; how a database null in that column is
            // rendered is decided by that helper.
            return row["ID"].ToSafeString();
        }
    }
}
