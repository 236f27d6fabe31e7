/*
 * Keeps one chart's four crew slots and its free-text other-crew field in step between a
 * CrewViewModel and the crew service. AttachModel caches the table rows, wires a property-change
 * listener for each editable view-model property, then runs LoadModelData, which reads crew rows,
 * user and role lookups and saved selections into the model with isLoading raised so the listeners
 * do not write back what was just read. After that, each user edit runs a handler that writes
 * through crewService, reloads crewList with GetCrew, re-reads the slot's cached view row and asks
 * the chart model to highlight the changed column. The PS, role and certificate saves and the crew
 * deletes then mirror the slot's PR_CREW row onto sibling charts that share its PARENT_PRID.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using pelsaZo.Application.ViewModels;
using pelsaZo.Domain;
using pelsaZo.Framework;
using pelsaZo.Framework.Services.Interfaces;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Data.Repositories;
namespace pelsaZo.Application.Controllers
{
    /// <summary>
    /// Controller for one chart's crew panel, keyed by chartDetails.PRID. The four slots are fixed
    /// ids 1 to 4, and most per-slot logic is written out once per slot, so a change to one slot's
    /// handler usually has to be repeated in the other three.
    /// </summary>
    public class CrewController : Controller
    {
        #region PRIVATE PROPERTIES

        ICrewService crewService;
        CrewViewModel crewViewModel;
        ChartDetails chartDetails;
        /// <summary>
        /// Crew rows last read for this chart. GetCrew reloads it after writes, and code that
        /// chooses update over insert or looks for a preceptor in another slot reads it, so it must
        /// be current before those checks.
        /// </summary>
        ObservableCollection<Crew> crewList;
        /// <summary>
        /// True while the controller itself pushes stored values into the view model. Handlers
        /// raised by those assignments see it and skip their service writes, so loading never saves
        /// what it just read.
        /// </summary>
        bool isLoading;

        /// <summary>
        /// Set on a slot when its student check was refused for lack of a preceptor elsewhere. When
        /// the handler then clears the check, the change event it raises sees the flag and goes to
        /// the save branch instead of refusing again.
        /// </summary>
        bool isCrew1Student;
        bool isCrew2Student;
        bool isCrew3Student;
        bool isCrew4Student;

        /// <summary>
        /// ValidatePreceptor sets this when it clears another slot's preceptor check. While it is
        /// true, the handler raised by that clearing skips ValidatePreceptor, so the clearing does
        /// not cascade; callers reset it straight after the call.
        /// </summary>
        bool isPreceptorValid;

        /// <summary>
        /// Role lookup filled by FillCrewRole only when roles are switched on; while it is null,
        /// GetSelectedCrewRole sets every slot's selected role to null.
        /// </summary>
        LookupValue[] role;

        /// <summary>
        /// User lookup shared by all four slots; each slot's list is a copy of this array.
        /// </summary>
        LookupValue[] users;

        /// <summary>
        /// Rows keyed by table name. AttachModel replaces it with the caller's dictionary, which
        /// must hold TB_DATAPOINTS, SERVICES and the four crew view entries or the indexer throws.
        /// </summary>
        private Dictionary<string, TableRow> Tables = new Dictionary<string, TableRow>();

        /// <summary>
        /// Starts as an empty delegate so handlers can call it without a null check. Handlers call
        /// it with PR_MAIN after a crew user or other-crew change.
        /// </summary>
        internal Action<string> UpdateDispatchInformation = delegate { };
        /// <summary>
        /// AttachModel replaces this with a call to LoadModelData, so whoever invokes it reloads
        /// the whole panel from the current tables.
        /// </summary>
        internal Action<string> UpdateSelfTablesData = delegate { };
        /// <summary>
        /// Passed as the property list of every highlight call made by InvokeHighlightProperties.
        /// </summary>
        List<string> properties = new List<string>();

        private IMessageBoxService messageBoxService;
        #endregion

        #region CONSTANTS
        /// <summary>
        /// Slot ids, written to the ID column of a crew row and used to pick a slot in the shared
        /// helpers.
        /// </summary>
        int _crew1Id = 1;
        int _crew2Id = 2;
        int _crew3Id = 3;
        int _crew4Id = 4;
        /// <summary>
        /// Codes stored in a crew row's PS value: "P" marks a preceptor and "S" a student; any
        /// other value, including empty, sets neither check on load.
        /// </summary>
        string _preceptor = "P";
        string _student = "S";
        /// <summary>
        /// Per-slot view names, used both as the table name in highlight calls and as the table
        /// that RefreshCrewServiceHighlightValidate re-reads for the slot's row.
        /// </summary>
        string _viewNameCrew1 = "V_PR_CREW1";
        string _viewNameCrew2 = "V_PR_CREW2";
        string _viewNameCrew3 = "V_PR_CREW3";
        string _viewNameCrew4 = "V_PR_CREW4";
        /// <summary>
        /// Column names that the preceptor/student and role handlers report to the chart model for
        /// highlighting.
        /// </summary>
        string _preceptorStudentColumnName = "PS";
        string _roleColumnName = "ROLE";

        /// <summary>
        /// The chart's main row. Handlers write the crew columns here after each service update so
        /// the in-memory row matches what was stored, and UpdateAssociatedPatientsDetails reads
        /// PRID and PARENT_PRID from it.
        /// </summary>
        TableRow prMainTableRow;
        /// <summary>
        /// One cached view row per slot: taken from Tables in AttachModel, then replaced with a
        /// fresh read after each change to that slot.
        /// </summary>
        TableRow prViewCrew1TableRow, prViewCrew2TableRow, prViewCrew3TableRow, prViewCrew4TableRow;

        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Only stores the dependencies; nothing is loaded and no listener is attached until
        /// AttachModel runs.
        /// </summary>
        public CrewController(ChartDetails chartDetails, IUserService userService, ICrewService crewService, IMessageBoxService messageBoxService, IConfigurationService configurationService)
        {
            this.chartDetails = chartDetails;
            this.crewService = crewService;
            this.messageBoxService = messageBoxService;
            properties = new List<string>();
        }

        #endregion

        #region ATTACH MODEL

        /// <summary>
        /// Must run before any handler can fire. The order matters: rows are cached first, the
        /// chart model is set before listeners are attached because highlighting dereferences it,
        /// and listeners are attached before LoadModelData, which is why loading relies on
        /// isLoading to keep them quiet.
        /// </summary>
        public void AttachModel(CrewViewModel model, TableRow prMainTableRow, Dictionary<string, TableRow> tables)
        {
            this.prMainTableRow = prMainTableRow;
            Tables = tables;
            prViewCrew1TableRow = Tables[TableStringDeclarations.V_PR_CREW1];
            prViewCrew2TableRow = Tables[TableStringDeclarations.V_PR_CREW2];
            prViewCrew3TableRow = Tables[TableStringDeclarations.V_PR_CREW3];
            prViewCrew4TableRow = Tables[TableStringDeclarations.V_PR_CREW4];

            crewViewModel = model;

            // InvokeHighlightProperties calls ChartModel on every handler run, so it has to be set
            // before the first listener can fire.
            crewViewModel.ChartModel = OptiMobileContext.Current.GetChartModel(chartDetails.PRID);
            // Each listener is bound to a single property name. A slot's preceptor and student
            // checks share one handler, which tells the two apart through args.PropertyName.
            AddWeakEventListener(crewViewModel, OnSelectedCrew1UserChanged, "SelectedCrew1User");
            AddWeakEventListener(crewViewModel, OnSelectedCrew2UserChanged, "SelectedCrew2User");
            AddWeakEventListener(crewViewModel, OnSelectedCrew3UserChanged, "SelectedCrew3User");
            AddWeakEventListener(crewViewModel, OnSelectedCrew4UserChanged, "SelectedCrew4User");
            AddWeakEventListener(crewViewModel, OnCrewOtherChanged, "CrewOther");
            AddWeakEventListener(crewViewModel, OnCrew1PSChanged, "IsCheckedCrew1Preceptor");
            AddWeakEventListener(crewViewModel, OnCrew1PSChanged, "IsCheckedCrew1Student");
            AddWeakEventListener(crewViewModel, OnCrew2PSChanged, "IsCheckedCrew2Preceptor");
            AddWeakEventListener(crewViewModel, OnCrew2PSChanged, "IsCheckedCrew2Student");
            AddWeakEventListener(crewViewModel, OnCrew3PSChanged, "IsCheckedCrew3Preceptor");
            AddWeakEventListener(crewViewModel, OnCrew3PSChanged, "IsCheckedCrew3Student");
            AddWeakEventListener(crewViewModel, OnCrew4PSChanged, "IsCheckedCrew4Preceptor");
            AddWeakEventListener(crewViewModel, OnCrew4PSChanged, "IsCheckedCrew4Student");
            AddWeakEventListener(crewViewModel, OnCrew1RoleChanged, "SelectedCrew1Role");
            AddWeakEventListener(crewViewModel, OnCrew2RoleChanged, "SelectedCrew2Role");
            AddWeakEventListener(crewViewModel, OnCrew3RoleChanged, "SelectedCrew3Role");
            AddWeakEventListener(crewViewModel, OnCrew4RoleChanged, "SelectedCrew4Role");
            crewViewModel.ClearAllCommand = new RelayCommand<CrewViewModel>(ClearAllCommand);
            // Runs after the listeners exist, so every value it assigns raises a handler; the Get
            // methods it calls raise isLoading to keep those handlers from saving.
            LoadModelData();

            // Lets outside callers reload the panel after the shared tables change, without
            // reattaching listeners.
            UpdateSelfTablesData = delegate
            {
                LoadModelData();
            };
        }
        /// <summary>
        /// Does nothing until AttachModel has set crewViewModel. When no row is passed, a new
        /// TableRow named after the table stands in for it; crew handlers pass their freshly
        /// re-read view row instead.
        /// </summary>
        void InvokeHighlightProperties(string tableName, string columnName, TableRow updatedRow = null)
        {
            if (crewViewModel != null)
            {
                crewViewModel.ChartModel.OnChangeHighlightProperty(
                                updatedRow ?? new TableRow(tableName),
                                new System.ComponentModel.PropertyChangedEventArgs(columnName),
                                properties);
            }
        }
        #endregion

        #region LOAD DATA

        /// <summary>
        /// Flags are read as strings and only an exact "1" switches a feature on. Example:
        /// DP_CREW_PS "1" with PR_CREW_PS "0" hides the preceptor/student checks and leaves them
        /// unloaded. When PR_CREW_ROLE is not "1", roles are hidden and CheckCrewRoleVersion
        /// changes nothing, because it only acts while roles are visible.
        /// </summary>
        void LoadModelData()
        {
            var ps = Tables[TableStringDeclarations.TB_DATAPOINTS][ColumnStringDeclarations.DP_CREW_PS].ToSafeString();
            var prPS = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_CREW_PS].ToSafeString();
            var role = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_CREW_ROLE].ToSafeString();
            // crewList must be loaded first because the PS and role selection below read it, and
            // the user lists must be filled before GetSelectedCrewUser matches against them.
            GetCrew();
            FillCrewUser();
            if (role.Length > 0 && role == "1")
            {
                FillCrewRole();
            }
            GetSelectedCrewUser();
            if (ps.Length > 0 && ps == "1" && prPS.Length > 0 && prPS == "1")
            {
                crewViewModel.IsPSVisible = true;
                GetSelectedCrewPS();
            }
            else
            {
                crewViewModel.IsPSVisible = false;
            }

            if (role.Length > 0 && role == "1")
            {
                crewViewModel.IsRoleVisible = true;
                // The role mode is fixed after IsRoleVisible is set and before
                // GetSelectedCrewRole, which decides from the mode flags whether to assign a list
                // or a single lookup.
                CheckCrewRoleVersion();
                GetSelectedCrewRole();
            }
            else
            {
                crewViewModel.IsRoleVisible = false;
                CheckCrewRoleVersion();
            }
            // Every reload starts with no refused-student or preceptor-cleared state left over
            // from earlier edits.
            isCrew1Student = false;
            isCrew2Student = false;
            isCrew3Student = false;
            isCrew4Student = false;
            isPreceptorValid = false;
        }

        /// <summary>
        /// Replaces crewList with the service's current rows for this chart; the Tracer in the
        /// using block wraps the call.
        /// </summary>
        void GetCrew()
        {
            using (new Tracer("CrewController-GetCrew"))
            {
                crewList = crewService.GetCrew(chartDetails.PRID);
            }
        }

        void FillCrewUser()
        {
            using (new Tracer("CrewController-FillCrewUser"))
            {
                // Each slot gets its own List copy of the same array, so the four slot lists start
                // with the same users but are separate objects.
                users = crewService.GetAllUsers().ToArray();
                crewViewModel.Crew1Users = new List<LookupValue>(users);
                crewViewModel.Crew2Users = new List<LookupValue>(users);
                crewViewModel.Crew3Users = new List<LookupValue>(users);
                crewViewModel.Crew4Users = new List<LookupValue>(users);
            }
        }

        void FillCrewRole()
        {
            using (new Tracer("CrewController-FillCrewRole"))
            {
                // Assigns the role field; the local named role in LoadModelData is a different
                // variable holding the feature flag.
                role = crewService.GetCrewRole().ToArray();
                crewViewModel.Crew1Role = new List<LookupValue>(role);
                crewViewModel.Crew2Role = new List<LookupValue>(role);
                crewViewModel.Crew3Role = new List<LookupValue>(role);
                crewViewModel.Crew4Role = new List<LookupValue>(role);
            }
        }


        /// <summary>
        /// Reads the selected users from the service rather than crewList. The Crew it returns
        /// carries all four user ids plus CrewOther, and isLoading stays raised while they are
        /// assigned.
        /// </summary>
        void GetSelectedCrewUser()
        {
            using (new Tracer("CrewController-GetSelectedCrewUser"))
            {
                isLoading = true;
                var crewUsers = crewService.GetSelectedCrewUser(chartDetails.PRID);
                GetSelectedCrew1User(crewUsers);
                GetSelectedCrew2User(crewUsers);
                GetSelectedCrew3User(crewUsers);
                GetSelectedCrew4User(crewUsers);
                crewViewModel.CrewOther = crewUsers.CrewOther;
                isLoading = false;
            }
        }

        /// <summary>
        /// Matches on string form: a lookup is chosen when its Value's text equals the stored id's
        /// ToSafeString text. With no match, FirstOrDefault yields null and the slot shows no user.
        /// </summary>
        void GetSelectedCrew1User(Crew crewUser)
        {
            crewViewModel.SelectedCrew1User = crewViewModel.Crew1Users.Where(c => c.Value.ToString() == crewUser.SelectedCrew1User.ToSafeString()).FirstOrDefault();
        }

        void GetSelectedCrew2User(Crew crewUser)
        {
            // The search runs over Crew1Users; the four slot lists are copies of the same users
            // array, so it finds the same lookup as Crew2Users would.
            crewViewModel.SelectedCrew2User = crewViewModel.Crew1Users.Where(c => c.Value.ToString() == crewUser.SelectedCrew2User.ToSafeString()).FirstOrDefault();
        }

        void GetSelectedCrew3User(Crew crewUser)
        {
            crewViewModel.SelectedCrew3User = crewViewModel.Crew1Users.Where(c => c.Value.ToString() == crewUser.SelectedCrew3User.ToSafeString()).FirstOrDefault();
        }

        void GetSelectedCrew4User(Crew crewUser)
        {
            crewViewModel.SelectedCrew4User = crewViewModel.Crew1Users.Where(c => c.Value.ToString() == crewUser.SelectedCrew4User.ToSafeString()).FirstOrDefault();
        }

        /// <summary>
        /// Sets each slot's preceptor and student checks from crewList with isLoading raised, so
        /// the PS handlers do not save them back.
        /// </summary>
        void GetSelectedCrewPS()
        {
            using (new Tracer("CrewController-GetSelectedCrewPS"))
            {
                isLoading = true;
                GetSelectedCrew1PS();
                GetSelectedCrew2PS();
                GetSelectedCrew3PS();
                GetSelectedCrew4PS();
                isLoading = false;
            }
        }

        /// <summary>
        /// Slot 1 row with PS "P" checks preceptor and unchecks student, and "S" does the reverse.
        /// Any other PS value leaves both checks as they were, while a missing row clears both.
        /// </summary>
        void GetSelectedCrew1PS()
        {
            Crew crew = null;
            crew = crewList.Where(c => c.Id == 1).FirstOrDefault();
            if (crew != null)
            {
                if (crew.PS == _preceptor)
                {
                    crewViewModel.IsCheckedCrew1Preceptor = true;
                    crewViewModel.IsCheckedCrew1Student = false;
                }
                else if (crew.PS == _student)
                {
                    crewViewModel.IsCheckedCrew1Preceptor = false;
                    crewViewModel.IsCheckedCrew1Student = true;
                }
            }
            else
            {
                crewViewModel.IsCheckedCrew1Student = false;
                crewViewModel.IsCheckedCrew1Preceptor = false;
            }

        }

        /// <summary>
        /// Same rules as slot 1, applied to the row with id 2.
        /// </summary>
        void GetSelectedCrew2PS()
        {
            Crew crew = null;
            crew = crewList.Where(c => c.Id == 2).FirstOrDefault();
            if (crew != null)
            {
                if (crew.PS == _preceptor)
                {
                    crewViewModel.IsCheckedCrew2Preceptor = true;
                    crewViewModel.IsCheckedCrew2Student = false;
                }
                else if (crew.PS == _student)
                {
                    crewViewModel.IsCheckedCrew2Preceptor = false;
                    crewViewModel.IsCheckedCrew2Student = true;
                }
            }
            else
            {
                crewViewModel.IsCheckedCrew2Student = false;
                crewViewModel.IsCheckedCrew2Preceptor = false;
            }
        }

        /// <summary>
        /// Same rules as slot 1, applied to the row with id 3.
        /// </summary>
        void GetSelectedCrew3PS()
        {
            Crew crew = null;
            crew = crewList.Where(c => c.Id == 3).FirstOrDefault();
            if (crew != null)
            {
                if (crew.PS == _preceptor)
                {
                    crewViewModel.IsCheckedCrew3Preceptor = true;
                    crewViewModel.IsCheckedCrew3Student = false;
                }
                else if (crew.PS == _student)
                {
                    crewViewModel.IsCheckedCrew3Preceptor = false;
                    crewViewModel.IsCheckedCrew3Student = true;
                }
            }
            else
            {
                crewViewModel.IsCheckedCrew3Student = false;
                crewViewModel.IsCheckedCrew3Preceptor = false;
            }
        }

        /// <summary>
        /// Same rules as slot 1, applied to the row with id 4.
        /// </summary>
        void GetSelectedCrew4PS()
        {
            Crew crew = null;
            crew = crewList.Where(c => c.Id == 4).FirstOrDefault();
            if (crew != null)
            {
                if (crew.PS == _preceptor)
                {
                    crewViewModel.IsCheckedCrew4Preceptor = true;
                    crewViewModel.IsCheckedCrew4Student = false;
                }
                else if (crew.PS == _student)
                {
                    crewViewModel.IsCheckedCrew4Preceptor = false;
                    crewViewModel.IsCheckedCrew4Student = true;
                }
            }
            else
            {
                crewViewModel.IsCheckedCrew4Student = false;
                crewViewModel.IsCheckedCrew4Preceptor = false;
            }
        }

        /// <summary>
        /// In multiple-role mode a slot's selection becomes the list of role lookups whose Value
        /// matches any of the crew row's MultipleRoles, kept in lookup order; in single mode it is
        /// the first lookup matching crew.Role. Example: lookups 1, 2, 3 and MultipleRoles 3, 2
        /// give [2, 3]. With neither mode flag set, a slot's selection is left unchanged.
        /// </summary>
        void GetSelectedCrewRole()
        {
            using (new Tracer("CrewController-GetSelectedCrewRole"))
            {
                isLoading = true;
                Crew crew = null;
                crew = crewList.Where(c => c.Id == 1).FirstOrDefault();
                if (crew != null && role != null)
                {
                    if (crewViewModel.IsMultipleCrewRole)
                    {
                        var selectedCrewRole = role.Where(x => crew.MultipleRoles.Any(y => y.Role.ToSafeString() == x.Value.ToSafeString()));
                        crewViewModel.SelectedCrew1Role = selectedCrewRole.Cast<LookupValue>().ToList();
                    }
                    if (crewViewModel.IsSingleCrewRole)
                    {

                        crewViewModel.SelectedCrew1Role = role.Where(r => r.Value.ToSafeString() == crew.Role.ToSafeString()).FirstOrDefault();
                    }
                }
                else
                {
                    crewViewModel.SelectedCrew1Role = null;
                }
                // Same steps for slots 2, 3 and 4; crew is reassigned for each slot before its
                // lookup.
                crew = null;
                crew = crewList.Where(c => c.Id == 2).FirstOrDefault();
                if (crew != null && role != null)
                {
                    if (crewViewModel.IsMultipleCrewRole)
                    {
                        var selectedCrewRole = role.Where(x => crew.MultipleRoles.Any(y => y.Role.ToSafeString() == x.Value.ToSafeString()));
                        crewViewModel.SelectedCrew2Role = selectedCrewRole.Cast<LookupValue>().ToList();
                    }
                    if (crewViewModel.IsSingleCrewRole)
                    {
                        crewViewModel.SelectedCrew2Role = role.Where(r => r.Value.ToSafeString() == crew.Role.ToSafeString()).FirstOrDefault();
                    }
                }
                else
                {
                    crewViewModel.SelectedCrew2Role = null;
                }
                crew = null;
                crew = crewList.Where(c => c.Id == 3).FirstOrDefault();
                if (crew != null && role != null)
                {
                    if (crewViewModel.IsMultipleCrewRole)
                    {
                        var selectedCrewRole = role.Where(x => crew.MultipleRoles.Any(y => y.Role.ToSafeString() == x.Value.ToSafeString()));
                        crewViewModel.SelectedCrew3Role = selectedCrewRole.Cast<LookupValue>().ToList();
                    }
                    if (crewViewModel.IsSingleCrewRole)
                    {
                        crewViewModel.SelectedCrew3Role = role.Where(r => r.Value.ToSafeString() == crew.Role.ToSafeString()).FirstOrDefault();
                    }
                }
                else
                {
                    crewViewModel.SelectedCrew3Role = null;
                }
                crew = null;
                crew = crewList.Where(c => c.Id == 4).FirstOrDefault();
                if (crew != null && role != null)
                {
                    if (crewViewModel.IsMultipleCrewRole)
                    {
                        var selectedCrewRole = role.Where(x => crew.MultipleRoles.Any(y => y.Role.ToSafeString() == x.Value.ToSafeString()));
                        crewViewModel.SelectedCrew4Role = selectedCrewRole.Cast<LookupValue>().ToList();
                    }
                    if (crewViewModel.IsSingleCrewRole)
                    {
                        crewViewModel.SelectedCrew4Role = role.Where(r => r.Value.ToSafeString() == crew.Role.ToSafeString()).FirstOrDefault();
                    }
                }
                else
                {
                    crewViewModel.SelectedCrew4Role = null;
                }
                isLoading = false;
            }
        }

        /// <summary>
        /// Version "0" or empty selects single-role mode and "1" selects multiple-role mode. Any
        /// other value, or roles being hidden, leaves both mode flags as they were.
        /// </summary>
        void CheckCrewRoleVersion()
        {
            var version = Tables[TableStringDeclarations.SERVICES][ColumnStringDeclarations.PR_CREWROLES_VERSION].ToSafeString();
            if (version.Equals("0") || version.Equals(""))
            {
                if (crewViewModel.IsRoleVisible)
                {
                    crewViewModel.IsSingleCrewRole = true;
                    crewViewModel.IsMultipleCrewRole = false;
                }
            }
            if (version.Equals("1"))
            {
                if (crewViewModel.IsRoleVisible)
                {
                    crewViewModel.IsSingleCrewRole = false;
                    crewViewModel.IsMultipleCrewRole = true;
                }
            }
        }
        #endregion

        #region SELECTED CREW USER CHANGED

        /// <summary>
        /// Looks up the chosen user's certificate even during load, so the label is always filled.
        /// On a real edit it saves the certificate state for slot 1, reloads crewList, and if the
        /// same user sits in slot 2, 3 or 4 (first match wins) as preceptor, checks preceptor here
        /// too. Clearing the user deletes the slot's row and reloads PS and role. Dispatch and
        /// highlight run in every case, loading included.
        /// </summary>
        void OnSelectedCrew1UserChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (crewViewModel.SelectedCrew1User != null)
            {
                var checkPreceptors = crewService.GetCrewCertificate(crewViewModel.SelectedCrew1User.Value.GetDecimal());
                crewViewModel.Crew1Certificate = checkPreceptors != null ? checkPreceptors.CertificateName : string.Empty;
                if (!isLoading)
                {
                    SaveCrewUser(checkPreceptors, _crew1Id);
                    // Reload so the preceptor lookup below sees the row SaveCrewUser may have just
                    // inserted.
                    GetCrew();
                    if (crewViewModel.SelectedCrew2User != null && crewViewModel.SelectedCrew1User.Value.GetDecimal() == crewViewModel.SelectedCrew2User.Value.GetDecimal())
                    {
                        // If the view model raises the change, checking preceptor here runs
                        // OnCrew1PSChanged, whose save branch calls ValidatePreceptor and clears
                        // the preceptor check of another slot.
                        CheckForCrew1Preceptor(crewList.FirstOrDefault(c => c.Id == _crew2Id));
                    }
                    else if (crewViewModel.SelectedCrew3User != null && crewViewModel.SelectedCrew1User.Value.GetDecimal() == crewViewModel.SelectedCrew3User.Value.GetDecimal())
                    {
                        CheckForCrew1Preceptor(crewList.FirstOrDefault(c => c.Id == _crew3Id));
                    }
                    else if (crewViewModel.SelectedCrew4User != null && crewViewModel.SelectedCrew1User.Value.GetDecimal() == crewViewModel.SelectedCrew4User.Value.GetDecimal())
                    {
                        CheckForCrew1Preceptor(crewList.FirstOrDefault(c => c.Id == _crew4Id));
                    }
                    // Reload again, since the preceptor change above may have written this slot's
                    // PS through its handler.
                    GetCrew();
                    crewService.UpdatePrMainCrew1(crewViewModel.SelectedCrew1User.Value, chartDetails.PRID);
                    // Keeps the cached main row equal to the value just stored through the
                    // service.
                    prMainTableRow[ColumnStringDeclarations.CREW1] = crewViewModel.SelectedCrew1User.Value.GetDecimal();
                }
            }
            else
            {
                if (!isLoading)
                {
                    // PR_MAIN and the cached row are cleared before the crew row is deleted;
                    // DeleteCrew decides from crewList, which still holds the slot's old row at
                    // this point.
                    crewService.UpdatePrMainCrew1(null, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW1] = null;
                    DeleteCrew(_crew1Id);
                    GetCrew();
                    // After the delete, the PS checks and role selection are reloaded so the
                    // cleared slot shows empty.
                    GetSelectedCrewPS();
                    GetSelectedCrewRole();
                }
                crewViewModel.Crew1Certificate = string.Empty;
            }
            UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
            InvokeHighlightProperties(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.CREW1);
        }

        /// <summary>
        /// Same steps as the slot 1 handler for slot 2, comparing the chosen user with slots 1, 3
        /// and 4 in that order.
        /// </summary>
        void OnSelectedCrew2UserChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (crewViewModel.SelectedCrew2User != null)
            {
                var checkPreceptors = crewService.GetCrewCertificate(crewViewModel.SelectedCrew2User.Value.GetDecimal());
                crewViewModel.Crew2Certificate = checkPreceptors != null ? checkPreceptors.CertificateName : string.Empty;
                if (!isLoading)
                {
                    SaveCrewUser(checkPreceptors, _crew2Id);
                    GetCrew();
                    if (crewViewModel.SelectedCrew1User != null && crewViewModel.SelectedCrew2User.Value.GetDecimal() == crewViewModel.SelectedCrew1User.Value.GetDecimal())
                    {
                        CheckForCrew2Preceptor(crewList.FirstOrDefault(c => c.Id == _crew1Id));
                    }
                    else if (crewViewModel.SelectedCrew3User != null && crewViewModel.SelectedCrew2User.Value.GetDecimal() == crewViewModel.SelectedCrew3User.Value.GetDecimal())
                    {
                        CheckForCrew2Preceptor(crewList.FirstOrDefault(c => c.Id == _crew3Id));
                    }
                    else if (crewViewModel.SelectedCrew4User != null && crewViewModel.SelectedCrew2User.Value.GetDecimal() == crewViewModel.SelectedCrew4User.Value.GetDecimal())
                    {
                        CheckForCrew2Preceptor(crewList.FirstOrDefault(c => c.Id == _crew4Id));
                    }
                    GetCrew();
                    crewService.UpdatePrMainCrew2(crewViewModel.SelectedCrew2User.Value, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW2] = crewViewModel.SelectedCrew2User.Value.GetDecimal();
                }
            }
            else
            {
                if (!isLoading)
                {
                    crewService.UpdatePrMainCrew2(null, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW2] = null;
                    DeleteCrew(_crew2Id);
                    GetCrew();
                    GetSelectedCrewPS();
                    GetSelectedCrewRole();
                }
                crewViewModel.Crew2Certificate = string.Empty;
            }
            UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
            InvokeHighlightProperties(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.CREW2);
        }

        /// <summary>
        /// Same steps as the slot 1 handler for slot 3, comparing the chosen user with slots 1, 2
        /// and 4 in that order.
        /// </summary>
        void OnSelectedCrew3UserChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (crewViewModel.SelectedCrew3User != null)
            {
                var checkPreceptors = crewService.GetCrewCertificate(crewViewModel.SelectedCrew3User.Value.GetDecimal());
                crewViewModel.Crew3Certificate = checkPreceptors != null ? checkPreceptors.CertificateName : string.Empty;
                if (!isLoading)
                {
                    SaveCrewUser(checkPreceptors, _crew3Id);
                    GetCrew();
                    if (crewViewModel.SelectedCrew1User != null && crewViewModel.SelectedCrew3User.Value.GetDecimal() == crewViewModel.SelectedCrew1User.Value.GetDecimal())
                    {
                        CheckForCrew3Preceptor(crewList.FirstOrDefault(c => c.Id == _crew1Id));
                    }
                    else if (crewViewModel.SelectedCrew2User != null && crewViewModel.SelectedCrew3User.Value.GetDecimal() == crewViewModel.SelectedCrew2User.Value.GetDecimal())
                    {
                        CheckForCrew3Preceptor(crewList.FirstOrDefault(c => c.Id == _crew2Id));
                    }
                    else if (crewViewModel.SelectedCrew4User != null && crewViewModel.SelectedCrew3User.Value.GetDecimal() == crewViewModel.SelectedCrew4User.Value.GetDecimal())
                    {
                        CheckForCrew3Preceptor(crewList.FirstOrDefault(c => c.Id == _crew4Id));
                    }
                    GetCrew();
                    crewService.UpdatePrMainCrew3(crewViewModel.SelectedCrew3User.Value, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW3] = crewViewModel.SelectedCrew3User.Value.GetDecimal();
                }
            }
            else
            {
                if (!isLoading)
                {
                    crewService.UpdatePrMainCrew3(null, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW3] = null;
                    DeleteCrew(_crew3Id);
                    GetCrew();
                    GetSelectedCrewPS();
                    GetSelectedCrewRole();
                }
                crewViewModel.Crew3Certificate = string.Empty;
            }
            UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
            InvokeHighlightProperties(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.CREW3);
        }

        /// <summary>
        /// Same steps as the slot 1 handler for slot 4, comparing the chosen user with slots 1, 2
        /// and 3 in that order.
        /// </summary>
        void OnSelectedCrew4UserChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (crewViewModel.SelectedCrew4User != null)
            {
                var checkPreceptors = crewService.GetCrewCertificate(crewViewModel.SelectedCrew4User.Value.GetDecimal());
                crewViewModel.Crew4Certificate = checkPreceptors != null ? checkPreceptors.CertificateName : string.Empty;
                if (!isLoading)
                {
                    SaveCrewUser(checkPreceptors, _crew4Id);
                    GetCrew();
                    if (crewViewModel.SelectedCrew1User != null && crewViewModel.SelectedCrew4User.Value.GetDecimal() == crewViewModel.SelectedCrew1User.Value.GetDecimal())
                    {
                        CheckForCrew4Preceptor(crewList.FirstOrDefault(c => c.Id == _crew1Id));
                    }
                    else if (crewViewModel.SelectedCrew2User != null && crewViewModel.SelectedCrew4User.Value.GetDecimal() == crewViewModel.SelectedCrew2User.Value.GetDecimal())
                    {
                        CheckForCrew4Preceptor(crewList.FirstOrDefault(c => c.Id == _crew2Id));
                    }
                    else if (crewViewModel.SelectedCrew3User != null && crewViewModel.SelectedCrew4User.Value.GetDecimal() == crewViewModel.SelectedCrew3User.Value.GetDecimal())
                    {
                        CheckForCrew4Preceptor(crewList.FirstOrDefault(c => c.Id == _crew3Id));
                    }
                    GetCrew();
                    crewService.UpdatePrMainCrew4(crewViewModel.SelectedCrew4User.Value, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW4] = crewViewModel.SelectedCrew4User.Value.GetDecimal();
                }
            }
            else
            {
                if (!isLoading)
                {
                    crewService.UpdatePrMainCrew4(null, chartDetails.PRID);
                    prMainTableRow[ColumnStringDeclarations.CREW4] = null;
                    DeleteCrew(_crew4Id);
                    GetCrew();
                    GetSelectedCrewPS();
                    GetSelectedCrewRole();
                }
                crewViewModel.Crew4Certificate = string.Empty;
            }
            UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
            InvokeHighlightProperties(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.CREW4, null);

        }

        /// <summary>
        /// Calls the service delete only when crewList has a row for the slot, so crewList must be
        /// current. It then mirrors all four slots to sibling charts, not just the deleted one.
        /// </summary>
        void DeleteCrew(decimal id)
        {
            var isCrewId = crewList.Where(c => c.Id == id).Count();
            if (isCrewId > 0)
            {
                crewService.DeleteCrew(id, chartDetails.PRID);
            }
            UpdateAssociatedPatientsDetails();
        }

        /// <summary>
        /// A null certificate writes nothing and mirrors nothing. Otherwise the slot's row is
        /// updated when crewList already has it and inserted when not. The two service calls take
        /// the slot id and the certificate state in different argument positions.
        /// </summary>
        void SaveCrewUser(Crew selectedUserCertificate, decimal id)
        {
            if (selectedUserCertificate != null)
            {
                var isCrewId = crewList.Where(c => c.Id == id).Count();
                if (isCrewId > 0)
                {
                    crewService.UpdateCrewLevelState(selectedUserCertificate.CertificateId, selectedUserCertificate.CertificateState, id, chartDetails.PRID);
                }
                else
                {
                    crewService.InsertCrewLevelState(selectedUserCertificate.CertificateId, id, selectedUserCertificate.CertificateState, chartDetails.PRID);
                }
                UpdateAssociatedPatientsDetails(id);
            }
        }

        /// <summary>
        /// Only ever turns preceptor on; a null crew or one whose PS is not "P" leaves the check as
        /// it was.
        /// </summary>
        void CheckForCrew1Preceptor(Crew checkPreceptor)
        {
            if (checkPreceptor != null && checkPreceptor.PS == _preceptor)
            {
                crewViewModel.IsCheckedCrew1Preceptor = true;
            }
        }

        void CheckForCrew2Preceptor(Crew checkPreceptor)
        {
            if (checkPreceptor != null && checkPreceptor.PS == _preceptor)
            {
                crewViewModel.IsCheckedCrew2Preceptor = true;
            }
        }

        void CheckForCrew3Preceptor(Crew checkPreceptor)
        {
            if (checkPreceptor != null && checkPreceptor.PS == _preceptor)
            {
                crewViewModel.IsCheckedCrew3Preceptor = true;
            }
        }

        void CheckForCrew4Preceptor(Crew checkPreceptor)
        {
            if (checkPreceptor != null && checkPreceptor.PS == _preceptor)
            {
                crewViewModel.IsCheckedCrew4Preceptor = true;
            }
        }

        #endregion

        #region PRECEPTOR STUDENT CHECKED CHANGED

        /// <summary>
        /// A student change that has not been refused saves when the box was unchecked or crewList
        /// shows another slot as preceptor; otherwise it shows the message, marks the slot and
        /// unchecks student. Any other change, a preceptor toggle or the re-entry after a refusal,
        /// clears a preceptor elsewhere, saves and unchecks student. Example: slot 1 checked
        /// student while slot 3 is stored as "P" saves "S".
        /// </summary>
        void OnCrew1PSChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (args.PropertyName == "IsCheckedCrew1Student" && !isCrew1Student)
                {
                    // The preceptor test reads stored rows in crewList, so an unsaved preceptor
                    // check elsewhere does not count.
                    if (!crewViewModel.IsCheckedCrew1Student || crewList.Where(c => c.Id != _crew1Id).Where(d => d.PS == _preceptor).Count() > 0)
                    {
                        SavePS(_crew1Id, crewViewModel.IsCheckedCrew1Preceptor);
                    }
                    else
                    {
                        if (crewViewModel.IsCheckedCrew1Student)
                        {
                            messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PreceptorSelectMessage, CustomDialogIcon.Information);
                            // The flag must be set before unchecking, because unchecking raises
                            // this handler again and the flag sends that run into the save branch.
                            isCrew1Student = true;
                            crewViewModel.IsCheckedCrew1Student = false;
                        }
                    }
                }
                else
                {
                    if (!isPreceptorValid)
                    {
                        // Skipped during the nested run raised by ValidatePreceptor itself;
                        // resetting the flag afterwards lets the next edit check again.
                        ValidatePreceptor(_crew1Id);
                        isPreceptorValid = false;
                    }
                    SavePS(_crew1Id, crewViewModel.IsCheckedCrew1Preceptor);
                    isCrew1Student = false;
                    // Checking preceptor always unchecks student, so a slot never holds both
                    // checks once saved.
                    crewViewModel.IsCheckedCrew1Student = false;
                }
                // Reload so later checks, including the nested handler runs, see the PS just
                // saved.
                GetCrew();
            }
            // Runs even during load, so highlighting always uses a freshly read view row for the
            // slot.
            RefreshCrewServiceHighlightValidate(_crew1Id);
            InvokeHighlightProperties(_viewNameCrew1, _preceptorStudentColumnName, prViewCrew1TableRow);
        }

        /// <summary>
        /// Same branches as the slot 1 handler, applied to slot 2's checks and flag.
        /// </summary>
        void OnCrew2PSChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (args.PropertyName == "IsCheckedCrew2Student" && !isCrew2Student)
                {
                    if (!crewViewModel.IsCheckedCrew2Student || crewList.Where(c => c.Id != _crew2Id).Where(d => d.PS == _preceptor).Count() > 0)
                    {
                        SavePS(_crew2Id, crewViewModel.IsCheckedCrew2Preceptor);
                    }
                    else
                    {
                        if (crewViewModel.IsCheckedCrew2Student)
                        {
                            messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PreceptorSelectMessage, CustomDialogIcon.Information);
                            isCrew2Student = true;
                            crewViewModel.IsCheckedCrew2Student = false;
                        }
                    }
                }
                else
                {
                    if (!isPreceptorValid)
                    {
                        ValidatePreceptor(_crew2Id);
                        isPreceptorValid = false;
                    }
                    SavePS(_crew2Id, crewViewModel.IsCheckedCrew2Preceptor);
                    isCrew2Student = false;
                    crewViewModel.IsCheckedCrew2Student = false;
                }
                GetCrew();
            }
            RefreshCrewServiceHighlightValidate(_crew2Id);
            InvokeHighlightProperties(_viewNameCrew2, _preceptorStudentColumnName, prViewCrew2TableRow);
        }

        /// <summary>
        /// Same branches as the slot 1 handler, applied to slot 3's checks and flag.
        /// </summary>
        void OnCrew3PSChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (args.PropertyName == "IsCheckedCrew3Student" && !isCrew3Student)
                {
                    if (!crewViewModel.IsCheckedCrew3Student || crewList.Where(c => c.Id != _crew3Id).Where(d => d.PS == _preceptor).Count() > 0)
                    {
                        SavePS(_crew3Id, crewViewModel.IsCheckedCrew3Preceptor);
                    }
                    else
                    {
                        if (crewViewModel.IsCheckedCrew3Student)
                        {
                            messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PreceptorSelectMessage, CustomDialogIcon.Information);
                            isCrew3Student = true;
                            crewViewModel.IsCheckedCrew3Student = false;
                        }
                    }
                }
                else
                {
                    if (!isPreceptorValid)
                    {
                        ValidatePreceptor(_crew3Id);
                        isPreceptorValid = false;
                    }
                    SavePS(_crew3Id, crewViewModel.IsCheckedCrew3Preceptor);
                    isCrew3Student = false;
                    crewViewModel.IsCheckedCrew3Student = false;
                }
                GetCrew();
            }
            RefreshCrewServiceHighlightValidate(_crew3Id);
            InvokeHighlightProperties(_viewNameCrew3, _preceptorStudentColumnName, prViewCrew3TableRow);
        }

        /// <summary>
        /// Same branches as the slot 1 handler, applied to slot 4's checks and flag.
        /// </summary>
        void OnCrew4PSChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (args.PropertyName == "IsCheckedCrew4Student" && !isCrew4Student)
                {
                    if (!crewViewModel.IsCheckedCrew4Student || crewList.Where(c => c.Id != _crew4Id).Where(d => d.PS == _preceptor).Count() > 0)
                    {
                        SavePS(_crew4Id, crewViewModel.IsCheckedCrew4Preceptor);
                    }
                    else
                    {
                        if (crewViewModel.IsCheckedCrew4Student)
                        {
                            messageBoxService.ShowOk(StringDeclarations.Information, MessageDeclarations.PreceptorSelectMessage, CustomDialogIcon.Information);
                            isCrew4Student = true;
                            crewViewModel.IsCheckedCrew4Student = false;
                        }
                    }
                }
                else
                {
                    if (!isPreceptorValid)
                    {
                        ValidatePreceptor(_crew4Id);
                        isPreceptorValid = false;
                    }
                    SavePS(_crew4Id, crewViewModel.IsCheckedCrew4Preceptor);
                    isCrew4Student = false;
                    crewViewModel.IsCheckedCrew4Student = false;
                }

                GetCrew();
            }
            RefreshCrewServiceHighlightValidate(_crew4Id);
            InvokeHighlightProperties(_viewNameCrew4, _preceptorStudentColumnName, prViewCrew4TableRow);
        }

        /// <summary>
        /// Keeps at most one preceptor among the slots as far as this method reaches: the first
        /// other slot stored as "P" in crewList has its preceptor check cleared. Only that first
        /// slot is cleared, and the flag is set before the change event fires so the nested handler
        /// skips this check.
        /// </summary>
        void ValidatePreceptor(int id)
        {
            Crew crew = crewList.Where(c => c.Id != id).Where(c => c.PS == _preceptor).FirstOrDefault();
            if (crew != null)
            {
                isPreceptorValid = true;
                if (crew.Id == _crew1Id)
                {
                    crewViewModel.IsCheckedCrew1Preceptor = false;
                }
                else if (crew.Id == _crew2Id)
                {
                    crewViewModel.IsCheckedCrew2Preceptor = false;
                }
                else if (crew.Id == _crew3Id)
                {
                    crewViewModel.IsCheckedCrew3Preceptor = false;
                }
                else if (crew.Id == _crew4Id)
                {
                    crewViewModel.IsCheckedCrew4Preceptor = false;
                }
            }
        }

        /// <summary>
        /// The PS value comes from the slot's current checks in the view model: preceptor wins when
        /// both are set, student gives "S", and neither gives an empty string. An id outside 1 to 4
        /// also saves an empty string. Update or insert is chosen from crewList, then the row is
        /// mirrored to siblings and re-read.
        /// </summary>
        void SavePS(int id, bool isPreceptorChecked)
        {
            string ps = string.Empty;
            if (id == _crew1Id)
            {
                if (crewViewModel.IsCheckedCrew1Preceptor)
                {
                    ps = _preceptor;
                }
                else if (crewViewModel.IsCheckedCrew1Student)
                {
                    ps = _student;
                }
            }
            else if (id == _crew2Id)
            {
                if (crewViewModel.IsCheckedCrew2Preceptor)
                {
                    ps = _preceptor;
                }
                else if (crewViewModel.IsCheckedCrew2Student)
                {
                    ps = _student;
                }
            }
            else if (id == _crew3Id)
            {
                if (crewViewModel.IsCheckedCrew3Preceptor)
                {
                    ps = _preceptor;
                }
                else if (crewViewModel.IsCheckedCrew3Student)
                {
                    ps = _student;
                }
            }
            else if (id == _crew4Id)
            {
                if (crewViewModel.IsCheckedCrew4Preceptor)
                {
                    ps = _preceptor;
                }
                else if (crewViewModel.IsCheckedCrew4Student)
                {
                    ps = _student;
                }
            }
            // Insert is chosen only when crewList has no row for the slot, so this relies on
            // GetCrew having run after the last write.
            var isCrewId = crewList.Where(c => c.Id == id).Count();
            if (isCrewId > 0)
            {
                crewService.UpdateCrewLevel(ps, id, chartDetails.PRID);
            }
            else
            {
                crewService.InsertCrewLevel(ps, id, chartDetails.PRID);
            }
            UpdateAssociatedPatientsDetails(id);
            RefreshCrewServiceHighlightValidate(id);
        }
        #endregion

        #region CREW ROLE CHANGED

        /// <summary>
        /// In single mode the selection must be one LookupValue; anything else is skipped. In
        /// multiple mode it is read as a sequence of LookupValue, the first item is stored as the
        /// slot's single role and the whole set then replaces its role list. An empty set passes
        /// null to SaveRole, which stores 0.
        /// </summary>
        void OnCrew1RoleChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (crewViewModel.IsSingleCrewRole)
                {
                    var selectedCrewRole = crewViewModel.SelectedCrew1Role as LookupValue;
                    if (selectedCrewRole != null)
                    {
                        SaveRole(_crew1Id, selectedCrewRole);
                    }
                }
                if (crewViewModel.IsMultipleCrewRole)
                {
                    var multipleRoles = ((IEnumerable)crewViewModel.SelectedCrew1Role).Cast<LookupValue>().ToList();
                    if (multipleRoles != null)
                    {
                        var role = multipleRoles.FirstOrDefault();
                        SaveRole(_crew1Id, role);
                        SaveMultipleCrewRoles(_crew1Id, multipleRoles);
                    }
                }
                GetCrew();
            }
            // Runs even during load so the highlight below gets a freshly read row.
            RefreshCrewServiceHighlightValidate(_crew1Id);
            InvokeHighlightProperties(_viewNameCrew1, _roleColumnName, prViewCrew1TableRow);
        }

        /// <summary>
        /// Same steps as the slot 1 role handler, for slot 2.
        /// </summary>
        void OnCrew2RoleChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (crewViewModel.IsSingleCrewRole)
                {
                    var selectedCrewRole = crewViewModel.SelectedCrew2Role as LookupValue;
                    if (selectedCrewRole != null)
                    {
                        SaveRole(_crew2Id, selectedCrewRole);
                    }
                }
                if (crewViewModel.IsMultipleCrewRole)
                {
                    var multipleRoles = ((IEnumerable)crewViewModel.SelectedCrew2Role).Cast<LookupValue>().ToList();
                    if (multipleRoles != null)
                    {
                         var role = multipleRoles.FirstOrDefault();
                        SaveRole(_crew2Id, role);
                        SaveMultipleCrewRoles(_crew2Id, multipleRoles);
                    }
                }
                GetCrew();
            }
            RefreshCrewServiceHighlightValidate(_crew2Id);
            InvokeHighlightProperties(_viewNameCrew2, _roleColumnName, prViewCrew2TableRow);
        }

        /// <summary>
        /// Same steps as the slot 1 role handler, for slot 3.
        /// </summary>
        void OnCrew3RoleChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (crewViewModel.IsSingleCrewRole)
                {
                    var selectedCrewRole = crewViewModel.SelectedCrew3Role as LookupValue;
                    if (selectedCrewRole != null)
                    {
                        SaveRole(_crew3Id, selectedCrewRole);
                    }
                }
                if (crewViewModel.IsMultipleCrewRole)
                {
                    var multipleRoles = ((IEnumerable)crewViewModel.SelectedCrew3Role).Cast<LookupValue>().ToList();
                    if (multipleRoles != null)
                    {
                         var role = multipleRoles.FirstOrDefault();
                        SaveRole(_crew3Id, role);
                        SaveMultipleCrewRoles(_crew3Id, multipleRoles);
                    }
                }
                GetCrew();
            }
            RefreshCrewServiceHighlightValidate(_crew3Id);
            InvokeHighlightProperties(_viewNameCrew3, _roleColumnName, prViewCrew3TableRow);
        }

        /// <summary>
        /// Same steps as the slot 1 role handler, for slot 4.
        /// </summary>
        void OnCrew4RoleChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                if (crewViewModel.IsSingleCrewRole)
                {
                    var selectedCrewRole = crewViewModel.SelectedCrew4Role as LookupValue;
                    if (selectedCrewRole != null)
                    {
                        SaveRole(_crew4Id, selectedCrewRole);
                    }
                }
                if (crewViewModel.IsMultipleCrewRole)
                {
                    var multipleRoles = ((IEnumerable)crewViewModel.SelectedCrew4Role).Cast<LookupValue>().ToList();
                    if (multipleRoles != null)
                    {
                         var role = multipleRoles.FirstOrDefault();
                        SaveRole(_crew4Id, role);
                        SaveMultipleCrewRoles(_crew4Id, multipleRoles);
                    }
                }
                GetCrew();
            }
            RefreshCrewServiceHighlightValidate(_crew4Id);
            InvokeHighlightProperties(_viewNameCrew4, _roleColumnName, prViewCrew4TableRow);
        }

        /// <summary>
        /// Parses the lookup's Value as a decimal. A null lookup or unparsable text leaves v at 0,
        /// and 0 is what gets written. Example: Value "7" stores 7. Update or insert is chosen from
        /// crewList, then the row is mirrored and re-read.
        /// </summary>
        void SaveRole(decimal id, LookupValue selectedCrewRole)
        {
            decimal v;
            var isSuccess = decimal.TryParse(selectedCrewRole?.Value.ToString(), out v);
            if (crewList.Any(c => c.Id == id))
            {
                crewService.UpdateCrewRole(v, id, chartDetails.PRID);
            }
            else
            {
                crewService.InsertCrewRole(v, id, chartDetails.PRID);
            }
            UpdateAssociatedPatientsDetails(id);
            RefreshCrewServiceHighlightValidate(id);
        }
        /// <summary>
        /// Re-reads the slot's view row for this chart by PRID; ids outside 1 to 4 change nothing.
        /// </summary>
        void RefreshCrewServiceHighlightValidate(decimal id)
        {
            if (id == _crew1Id) prViewCrew1TableRow = AssignCrewTableRow(_viewNameCrew1);
            else if (id == _crew2Id) prViewCrew2TableRow = AssignCrewTableRow(_viewNameCrew2);
            else if (id == _crew3Id) prViewCrew3TableRow = AssignCrewTableRow(_viewNameCrew3);
            else if (id == _crew4Id) prViewCrew4TableRow = AssignCrewTableRow(_viewNameCrew4);
        }
        /// <summary>
        /// Looks up the view row whose PRID column equals this chart's PRID.
        /// </summary>
        TableRow AssignCrewTableRow(string tableName)
        {
            return crewService.GetTableRow(tableName, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, chartDetails.PRID } });
        }
        /// <summary>
        /// Deletes all the slot's stored roles first, then inserts one row per item whose Value
        /// parses as a decimal; other items are skipped. Example: items 2, "x", 5 leave rows 2 and
        /// 5. An empty list leaves the slot with no roles.
        /// </summary>
        void SaveMultipleCrewRoles(decimal id, List<LookupValue> multipleRoles)
        {
            crewService.DeleteMultipleCrewRole(id, chartDetails.PRID);
            foreach (var item in multipleRoles)
            {
                decimal v;
                var isSuccess = decimal.TryParse(item.Value.ToString(), out v);
                if (isSuccess)
                {
                    crewService.InsertMultipleCrewRole(v, id, chartDetails.PRID);
                }
            }
        }
        #endregion

        #region CREW OTHER CHANGED

        /// <summary>
        /// All work, including dispatch and highlight, is skipped during load, unlike the user
        /// handlers, which always dispatch and highlight.
        /// </summary>
        void OnCrewOtherChanged(Object source, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if (!isLoading)
            {
                crewService.UpdatePrMainCrewOther(crewViewModel.CrewOther, chartDetails.PRID);
                prMainTableRow[ColumnStringDeclarations.CREW_OTHER] = crewViewModel.CrewOther;
                UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
                InvokeHighlightProperties(TableStringDeclarations.PR_MAIN, ColumnStringDeclarations.CREW_OTHER);
            }
        }

        /// <summary>
        /// Deletes every slot's crew row through the service without checking crewList, then nulls
        /// PR_MAIN, the cached row and the view model for each slot and for other crew. If the view
        /// model raises changes, each null user assignment also runs that slot's user handler,
        /// which repeats the clearing through DeleteCrew.
        /// </summary>
        void ClearAllCommand(CrewViewModel model)
        {
            using (new Tracer("CrewController-ClearAllCommand"))
            {
                crewService.DeleteCrew(1, chartDetails.PRID);
                crewService.UpdatePrMainCrew1(null, chartDetails.PRID);
                prMainTableRow[ColumnStringDeclarations.CREW1] = null;
                crewViewModel.SelectedCrew1User = null;

                crewService.DeleteCrew(2, chartDetails.PRID);
                crewService.UpdatePrMainCrew2(null, chartDetails.PRID);
                prMainTableRow[ColumnStringDeclarations.CREW2] = null;
                crewViewModel.SelectedCrew2User = null;

                crewService.DeleteCrew(3, chartDetails.PRID);
                crewService.UpdatePrMainCrew3(null, chartDetails.PRID);
                prMainTableRow[ColumnStringDeclarations.CREW3] = null;
                crewViewModel.SelectedCrew3User = null;

                crewService.DeleteCrew(4, chartDetails.PRID);
                crewService.UpdatePrMainCrew4(null, chartDetails.PRID);
                prMainTableRow[ColumnStringDeclarations.CREW4] = null;

                crewViewModel.SelectedCrew4User = null;
                crewService.UpdatePrMainCrewOther(null, chartDetails.PRID);
                prMainTableRow[ColumnStringDeclarations.CREW_OTHER] = null;
                crewViewModel.CrewOther = null;

                // Reload once all the deletes are done, so the PS checks and role selections come
                // back empty.
                GetCrew();
                GetSelectedCrewPS();
                GetSelectedCrewRole();
                UpdateDispatchInformation(TableStringDeclarations.PR_MAIN);
                // Mirrors all four slots so sibling charts lose their copies too.
                UpdateAssociatedPatientsDetails();
            }
        }

        #endregion

        #region MULTIPLE PATIENT CHANGES

        /// <summary>
        /// Runs slots 1 through 4; the loop stops before 5.
        /// </summary>
        void UpdateAssociatedPatientsDetails()
        {
            for (var i = 1; i < 5; i++)
            {
                UpdateAssociatedPatientsDetails(i);
            }
        }

        /// <summary>
        /// Update crew details for other patients in same incident
        /// </summary>
        /// <param name="crewId"></param>
        void UpdateAssociatedPatientsDetails(decimal crewId)
        {
            // Siblings are rows of the context's PR_MAIN table with a different PRID but the same
            // PARENT_PRID. For each one, this chart's PR_CREW row for the slot is copied onto the
            // sibling's, or the sibling's is deleted when this chart has none. Example: chart 10
            // under parent 5 with siblings 11 and 12 copies its slot 2 row to 11 and 12.
            var prId = prMainTableRow[ColumnStringDeclarations.PRID].GetDecimal();
            var parentPrId = prMainTableRow["PARENT_PRID"].GetDecimal();
            // Nothing happens when the context table is null or no sibling exists.
            if (OptiMobileContext.Current.PrMainDataTable != null && OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != prId && dr["PARENT_PRID"].GetDecimal().Equals(parentPrId)).Count() > 0)
                OptiMobileContext.Current.PrMainDataTable.Select().Where(dr => dr[ColumnStringDeclarations.PRID].GetDecimal() != prId && dr["PARENT_PRID"].GetDecimal().Equals(parentPrId)).
                    ForEach(p =>
                    {
                        // The source row is re-read for each sibling, so each copy reflects what
                        // is stored now.
                        var copyFrom = crewService.GetTableRow(TableStringDeclarations.PR_CREW, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, prId }, { ColumnStringDeclarations.ID, crewId } });

                        var copyTo = crewService.GetTableRow(TableStringDeclarations.PR_CREW, new Dictionary<string, object> { { ColumnStringDeclarations.PRID, p[ColumnStringDeclarations.PRID] }, { ColumnStringDeclarations.ID, crewId } });

                        if (copyFrom != null)
                        {
                            if (copyTo == null)
                                copyTo = DataContext.Current.Query("PR_CREW").SelectAllColumns().EmptyRow();
                            // The key and PRID columns are excluded so the sibling row keeps its
                            // own identity; ID and PRID are then set explicitly for the sibling.
                            UpdateTableRow(copyFrom, copyTo, new[] { ColumnStringDeclarations.SQL_PR_CREW_ID, ColumnStringDeclarations.PRID }, null);
                            copyTo[ColumnStringDeclarations.ID] = crewId;
                            copyTo[ColumnStringDeclarations.PRID] = p[ColumnStringDeclarations.PRID];

                            // Saves the copy keyed by SQL_PR_CREW_ID, so an existing sibling row
                            // is written in place rather than added again.
                            crewService.SaveTableRow(copyTo, TableStringDeclarations.PR_CREW, ColumnStringDeclarations.SQL_PR_CREW_ID, ColumnStringDeclarations.SQL_PR_CREW_ID);
                        }
                        else
                        {
                            // A deleted source slot removes the sibling's copy as well, keeping
                            // both charts' crews equal.
                            if (copyTo != null)
                                crewService.DeleteRow(copyTo, TableStringDeclarations.PR_CREW);
                        }
                    });
        }

        /// <summary>
        /// Walks the target's column names. With a non-empty columnsToCopy, only those listed and
        /// not avoided are copied; otherwise every column not avoided is. avoidColumns must not be
        /// null. Example: avoid [A] with columnsToCopy [A, B] copies only B.
        /// </summary>
        internal static void UpdateTableRow(TableRow copyFrom, TableRow copyTo, string[] avoidColumns, string[] columnsToCopy)
        {
            if (columnsToCopy != null && columnsToCopy.Count() > 0)
                copyTo.PropertyNames.ForEach(p =>
                {
                    if (avoidColumns.Where(c => c == p).Count() == 0 && columnsToCopy.Contains(p))
                    {
                        copyTo[p] = copyFrom[p];
                    }
                });
            else
                copyTo.PropertyNames.ForEach(p =>
                {
                    if (avoidColumns.Where(c => c == p).Count() == 0)
                    {
                        copyTo[p] = copyFrom[p];

                    }
                });
        }
        #endregion 
    }
}
