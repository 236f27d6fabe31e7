/*
 * Fills a PR_NFIRS record from a report's tables. CreateOrUpdateNFIRS clears the instance
 * properties, derives default action-taken and property-use codes from PR_MAIN, and parses the
 * street line of either the hospital or the address reference table into prefix, street, street
 * type, suffix, mile post and apartment parts. It then calls Update, which loads or builds the
 * record for a PrId, copies those properties onto it through TryUpdatePrNfirsAddress, and saves
 * only when a field differs. Because results pass between methods through public properties, the
 * setters must run before Update reads them. Create instead saves a fresh record that holds only
 * the default codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelsaZo.Application.Services.Interfaces;
using pelsaZo.Common.Logger;
using pelsaZo.Data.Repositories;
using pelsaZo.Domain;
using pelsaZo.Framework.Data;

namespace pelsaZo.Application.Services
{
    /// <summary>
    /// Holds parsed address parts and default codes between calls; the two locks keep concurrent
    /// calls from interleaving writes to the record.
    /// </summary>
    public class NFIRSUpdateService : INFIRSUpdateService
    {
        private readonly INFIRS_Service _nfirsService;
        private readonly LookupValue[] _streetCodes;
        private readonly LookupValue[] _streetTypes;
        private readonly LookupValue[] _states;

        /// <summary>
        /// These properties carry parse and default results from the setter methods to
        /// TryUpdatePrNfirsAddress, which compares them with the record and copies them onto it.
        /// </summary>
        public int? ActionsTakenCode { get; set; }
        public string ApartmentNumber { get; set; }
        public string City { get; set; }
        public string CrossStreets { get; set; }
        public string MilePost { get; set; }
        public string LocationName { get; set; }
        public LookupValue Prefix { get; set; }
        public long? PropertyUseCode { get; set; }
        public string State { get; set; }
        public string Street { get; set; }
        public LookupValue StreetType { get; set; }
        public LookupValue Suffix { get; set; }
        public string ZipCode { get; set; }

        private readonly object _updateLock = new object();
        private readonly object _createUpdateLock = new object();

        public NFIRSUpdateService(INFIRS_Service nfirsService)
        {
            _nfirsService = nfirsService ?? throw new ArgumentNullException(nameof(nfirsService), "nfirsService cannot be null");
            // The three lookup arrays are read once here; GetStreetCode, GetStreetType and
            // SetState search these copies for the life of the instance.
            _streetCodes = _nfirsService.GetStreetCodes();
            _streetTypes = _nfirsService.GetStreetTypes();
            _states = _nfirsService.GetStates();
        }

        /// <summary>
        /// Gets the Apartment Number, this assumes anything after the suffix or street type is the Apartment Number
        /// For example 599 W. Lonely Street PO box 104 - Apartment Number would be PO box 104
        /// </summary>
        /// <param name="parts">Address Broken up into pieces</param>
        /// <param name="streetTypePosition">Position of the Street Type, used when no suffix is present</param>
        /// <param name="suffixPosition">Position of the Suffix</param>
        public static string GetApartmentNumber(string[] parts, int? streetTypePosition, int? suffixPosition)
        {
            string roomNumber = string.Empty;

            int partsIndex = 0;

            if (suffixPosition.HasValue)
            {
                partsIndex = suffixPosition.Value + 1;
            }
            else if (streetTypePosition.HasValue)
            {
                partsIndex = streetTypePosition.Value + 1;
            }

            // partsIndex stays 0 when neither position is known, which leaves the result empty;
            // the parser never records a street type or suffix at index 0, so 0 is free to mean
            // none. Example: parts [599, W, Lonely, St, Apt, 4] with the street type at 3 start at
            // 4 and return "Apt 4". When the marker is the last part, numberOfItems is 0 and Range
            // returns an empty string.
            if (partsIndex > 0)
            {
                var numberOfItems = parts.Length - partsIndex;

                roomNumber = Range(parts, partsIndex, numberOfItems);
            }

            return roomNumber;
        }
        public long? GetFDID()
        {
            return _nfirsService.GetFDID();    
        }

        public void SetDefaultActionsTakenCode(int? outcome, int typeOfService, int unitStaff)
        {
            // Checks run in order and the first match wins: an outcome whose NFIRS code is 611
            // beats everything, then typeOfService, then unitStaff, else 17. Example: outcome
            // null, typeOfService 1 and unitStaff 3 give 18, because typeOfService is tested
            // before unitStaff.
            if(outcome.HasValue && _nfirsService.GetOutcomeNfirsCode(outcome.Value) == 611)
            {
                ActionsTakenCode = 74;
            }
            else if (typeOfService == 2)
            {
                ActionsTakenCode = 21;
            }
            else if (typeOfService == 1)
            {
                ActionsTakenCode = 18;
            }
            else if (unitStaff == 3)
            {
                ActionsTakenCode = 20;
            }
            else if (unitStaff == 2)
            {
                ActionsTakenCode = 19;
            }
            else
            {
                ActionsTakenCode = 17;
            }
        }

        public void SetPropertyUse(int ref_type, int refId)
        {
            // ref_type 2 and 1 get fixed codes; any other type looks up the property use for
            // refId.
            if (ref_type == 2)
            {
                PropertyUseCode = 59;
            }
            else if (ref_type == 1)
            {
                PropertyUseCode = 3;
            }
            else
            {
                PropertyUseCode = _nfirsService.GetPropertyUseId(refId).Value; 
            }

            // A zero from any branch is stored as null, so the record gets no property type.
            if(PropertyUseCode == 0)
            {
                PropertyUseCode = null;
            }
        }

        public LookupValue GetStreetCode(string value)
        {
            LookupValue retVal = null;
            // The comparison ignores case, checks both FilterValue and Display, and returns the
            // first matching entry; no match gives null.
            foreach (LookupValue item in _streetCodes)
            {
                if (item.FilterValue.ToString().ToUpper() == value.ToUpper()
                    || item.Display.ToString().ToUpper() == value.ToUpper())
                {
                    retVal = item;
                    break;
                }
            }
            return retVal;
        }

        public LookupValue GetStreetType(string value)
        {
            LookupValue retVal = null;
            // Same matching rule as GetStreetCode, over the street type lookup.
            foreach (LookupValue item in _streetTypes)
            {
                if (item.FilterValue.ToString().ToUpper() == value.ToUpper()
                   || item.Display.ToString().ToUpper() == value.ToUpper())
                {
                    retVal = item;
                    break;
                }
            }
            return retVal;
        }

        public void SetState(string stateName)
        {
            // Matching uses Display only and ignores case; State becomes the matched entry's Value
            // as text, or null when no entry matches.
            var stateValue = _states.FirstOrDefault(s => s.Display?.ToUpper() == stateName.ToUpper());
            State = stateValue?.Value?.ToString();
        }

        public void StreetAddress(string addressLine)
        {
            string[] parts = null;

            // An empty or blank line clears only the street parts; City, State, ZipCode,
            // LocationName and CrossStreets are left as they were. CreateOrUpdateNFIRS calls
            // StreetAddress(null) for exactly this reset.
            if (string.IsNullOrWhiteSpace(addressLine))
            {
                Street = string.Empty;
                MilePost = string.Empty;
                ApartmentNumber = string.Empty;
                StreetType = null;
                Prefix = null;
                Suffix = null;
                return;
            }
            else
            {
                // Splitting on single spaces means two spaces in a row produce an empty part,
                // which is still scanned like a word.
                parts = addressLine.Split(' ');
            }

            Parse_StreetAddress(parts);
        }

        public void Parse_StreetAddress(string[] parts)
        {
            int? prefixPosition = null;
            int? suffixPosition = null;
            int? streetTypePosition = null;
            string milePost;
            // Prefix, Suffix and StreetType are cleared first so a value from an earlier parse
            // cannot survive when this line has none.
            Prefix = null;
            Suffix = null;
            StreetType = null;

            for (int partIndex = 0; partIndex < parts.Length; partIndex++)
            {
                LookupValue value = GetStreetCode(parts[partIndex]);
                // A street code in the first two parts is a prefix, and a later one is a suffix. A
                // later match of the same kind overwrites the earlier one, so the last qualifying
                // part wins.
                if (value != null && partIndex <= 1)
                {
                    Prefix = value;
                    prefixPosition = partIndex;
                }
                else if (value != null && partIndex > 1)
                {
                    Suffix = value;
                    suffixPosition = partIndex;
                }
                var streetType = GetStreetType(parts[partIndex]);
                // A street type is skipped at index 0 and at or after a suffix already seen, so
                // the last one between the start and the suffix wins. A word that matches both
                // lookups becomes both prefix and street type at index 1, but only a suffix beyond
                // that.
                if (partIndex != 0 && streetType != null)
                {
                    if (!suffixPosition.HasValue || partIndex < suffixPosition.Value)
                    {
                        StreetType = streetType;
                        streetTypePosition = partIndex;
                    }
                }
            }
            // Trace, assuming W is a street code and St a street type: [599, W, Lonely, St, Apt,
            // 4] gives Prefix W at 1, StreetType St at 3, MilePost "599", Street "Lonely" (start
            // 2, length 1) and ApartmentNumber "Apt 4".
            var hasMilePost = TryGetMilePost(parts, prefixPosition, out milePost);

            MilePost = milePost;
            Street = GetStreet(parts, prefixPosition, streetTypePosition, suffixPosition, hasMilePost);
            ApartmentNumber = GetApartmentNumber(parts, streetTypePosition, suffixPosition);
        }

        public PR_NFIRSTableSchema Update(long prid, long serviceId, long userId, long? FDID)
        {
            // When called from CreateOrUpdateNFIRS, _createUpdateLock is already held, so that
            // path always takes the two locks in that order.
            lock (_updateLock)
            {
                try
                {
                    PR_NFIRSTableSchema prNfirs = _nfirsService.Select(prid);
                    // A missing record is built in memory with PrId and fixed incident and
                    // location type ids. It is written only if the comparison below finds a
                    // difference.
                    if (prNfirs == null)
                    {
                        LogManager.GetLogger(LogType.FILE).Info($"A PR_NFIRS record for {prid} was not found a new one is being created.");
                        prNfirs = new PR_NFIRSTableSchema
                        {
                            PrId = prid,
                            IncidentTypeId = 82,
                            LocationTypeId = 1
                        };
                    }

                    // ServiceId and LoginUserId are filled only while they are still 0, so an
                    // existing record keeps its values; FDID is overwritten on every call.
                    if (prNfirs.ServiceId == 0)
                    {
                        prNfirs.ServiceId = serviceId;
                    }

                    if (prNfirs.LoginUserId == 0)
                    {
                        prNfirs.LoginUserId = userId;
                    }
                    prNfirs.FDID = FDID;

                    // When no field differs there is no save, and the record is returned as loaded
                    // or as just built, so the caller still gets a non-null result.
                    if (!TryUpdatePrNfirsAddress(prNfirs))
                    {
                        LogManager.GetLogger(LogType.FILE).Info("No Changes to the PR_NFIRS Address have been found, the record will not be updated.");
                        return prNfirs;
                    }

                    // A failed save and any exception both come back as null, which
                    // CreateOrUpdateNFIRS logs.
                    bool saveWorked = _nfirsService.Save(prNfirs);

                    if (saveWorked)
                        return prNfirs;
                    else
                        return null;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(LogType.FILE).Error("PR_NFIRS record was not saved.", ex);
                    return null;
                }
                
            }
        }

        /// <summary>
        /// Creates a new PR_NFIRS record when called.
        /// </summary>
        public void Create(Dictionary<string, TableRow> Tables)
        {
            try
            {
                // The defaults are set on this instance first because the new record below reads
                // ActionsTakenCode and PropertyUseCode from it. A missing table or column key
                // throws into the catch.
                SetDefaultActionsTakenCode(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME].GetInt(), Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.IH].GetInt(), Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetInt());
                int ref_type = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetInt();
                SetPropertyUse(ref_type, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetInt());

                long prid = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID].GetLong();
                long serviceId = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SERVICE_ID].GetLong();
                long userId = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.USER_ID].GetLong();
                var fdid = _nfirsService.GetFDID();

                // Only codes and ids are set here, with no address parts. Save inserts or updates
                // depending on whether a row with this PrId exists.
                var nfirsData = new PR_NFIRSTableSchema()
                {
                    PrimaryActionTakeId = ActionsTakenCode,
                    PropertyTypeId = PropertyUseCode,
                    PrId = prid,
                    ServiceId = serviceId,
                    LoginUserId = userId,
                    LocationTypeId = 1,
                    FDID = fdid,
                    IncidentTypeId = 82,
                    LockNumber = 0
                };
                
                _nfirsService.Save(nfirsData);
            }
            catch (Exception ex)
            {
                // The failure is logged and swallowed, so the caller continues without a record.
                LogManager.GetLogger(LogType.FILE).Error("Creating a new PR_NFIRS record has failed. ", ex);
                LogManager.GetLogger(LogType.FILE).Info("The application will continue, but no NFIRS functionality will work.");
            }
        }

        public PR_NFIRSTableSchema CreateOrUpdateNFIRS(Dictionary<string, TableRow> Tables)
        {
            lock (_createUpdateLock)
            {
                try
                {
                    // Every property is reset before the branches run, so an address from an
                    // earlier call cannot leak into a record whose tables lack one.
                    City = ZipCode = State = LocationName = CrossStreets = null;
                    StreetAddress(null);
                    SetDefaultActionsTakenCode(Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.OUTCOME].GetInt(), Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.IH].GetInt(), Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.UNIT_STAFF].GetInt());
                    int ref_type = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_TYPE].GetInt();
                    SetPropertyUse(ref_type, Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ID].GetInt());

                    // The hospital table is used only for ref_type 2 when its key is present;
                    // otherwise the address reference table is tried. If the chosen table is null,
                    // or neither applies, the address properties keep their reset values.
                    if (ref_type == 2 && Tables.ContainsKey(TableStringDeclarations.HOSPITALREFERRING))
                    {
                        var refTable = Tables[TableStringDeclarations.HOSPITALREFERRING];

                        if (refTable != null)
                        {
                            CrossStreets = string.Empty;
                            // Only the text before the first semicolon is parsed as the street
                            // line.
                            string Addr1 = refTable[ColumnStringDeclarations.ADDR1].ToSafeString().Split(';')[0];
                            StreetAddress(Addr1);
                            City = refTable[ColumnStringDeclarations.CITY].ToSafeString();
                            ZipCode = refTable[ColumnStringDeclarations.ZIP].ToSafeString();
                            State = refTable[ColumnStringDeclarations.STATE].ToSafeString();
                            LocationName = refTable[ColumnStringDeclarations.NAME].ToSafeString();

                            // StreetAddress has already run, so a non-empty mile post or apartment
                            // column replaces the value parsed from the street line, while an
                            // empty column keeps the parsed value.
                            if (!string.IsNullOrEmpty(refTable[ColumnStringDeclarations.MILE_POST_MAJOR_ROADWAY].ToSafeString()))
                            {
                                MilePost = refTable[ColumnStringDeclarations.MILE_POST_MAJOR_ROADWAY].ToSafeString();
                            }
                            if (!string.IsNullOrEmpty(refTable[ColumnStringDeclarations.APT_SUITE_ROOM].ToSafeString()))
                            {
                                ApartmentNumber = refTable[ColumnStringDeclarations.APT_SUITE_ROOM].ToSafeString();
                            }
                            CrossStreets = refTable[ColumnStringDeclarations.CROSS_STREET].ToSafeString();
                        }
                    }
                    else if (Tables.ContainsKey(TableStringDeclarations.PR_ADDRESSREF))
                    {
                        var prAddress = Tables[TableStringDeclarations.PR_ADDRESSREF];

                        if (prAddress != null)
                        {
                            var Addr1 = prAddress[ColumnStringDeclarations.ADDR1].ToSafeString().Split(';')[0];
                            // In this branch the ZIP code comes from PR_MAIN rather than from the
                            // address table.
                            ZipCode = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.REF_ZIP].ToSafeString();
                            StreetAddress(Addr1);
                            City = prAddress[ColumnStringDeclarations.CITY].ToSafeString();
                            State = prAddress[ColumnStringDeclarations.STATE].ToSafeString();
                            LocationName = prAddress[ColumnStringDeclarations.NAME].ToSafeString();
                            if (!string.IsNullOrEmpty(prAddress[ColumnStringDeclarations.MILE_POST_MAJOR_ROADWAY].ToSafeString()))
                            {
                                MilePost = prAddress[ColumnStringDeclarations.MILE_POST_MAJOR_ROADWAY].ToSafeString();
                            }
                            if (!string.IsNullOrEmpty(prAddress[ColumnStringDeclarations.APT_SUITE_ROOM].ToSafeString()))
                            {
                                ApartmentNumber = prAddress[ColumnStringDeclarations.APT_SUITE_ROOM].ToSafeString();
                            }
                            CrossStreets = prAddress[ColumnStringDeclarations.CROSS_STREET].ToSafeString();
                        }
                    }


                    long prid = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.PRID].GetLong();
                    long serviceId = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.SERVICE_ID].GetLong();
                    long userId = Tables[TableStringDeclarations.PR_MAIN][ColumnStringDeclarations.USER_ID].GetLong();
                    var fid = _nfirsService.GetFDID();

                    //Update or insert new data into the NFIRS table
                    var prNfirs = Update(prid, serviceId, userId, fid);
                    // A null from Update is logged and passed on; an exception in this method also
                    // ends in null, through the catch.
                    if (prNfirs == null)
                    {
                        LogManager.GetLogger(LogType.FILE).Info("NFIRS Page failed to update.");
                    }

                    return prNfirs;
                }
                catch (Exception ex)
                {
                    LogManager.GetLogger(LogType.FILE).Error("Creating or Updating a PR_NFIRS record has failed. ", ex);
                    LogManager.GetLogger(LogType.FILE).Info("The application will continue, NFIRS Updates will not work.");
                }

                return null;
            }
        }

        public static string Range(string[] parts, int startPos, int numberOfParts)
        {
            // Returns null when the range runs past the end; otherwise it returns the parts joined
            // by single spaces. Example: Range([a, b, c], 1, 2) gives "b c", and a count of 0
            // gives an empty string.
            if (parts == null || parts.Length < (startPos + numberOfParts))
                return null;
            string[] rangeParts = parts.Skip(startPos).Take(numberOfParts).ToArray();
            return string.Join(" ", rangeParts) ?? "";
        }

        public bool TryUpdatePrNfirsAddress(PR_NFIRSTableSchema prNfirs)
        {
            // Lookup entries are reduced to their long Value codes, and a missing entry becomes
            // null, so the comparison and writes below work on codes only.
            long? streetPrefixCode = Prefix?.Value?.GetLong();
            long? streetSuffixCode = Suffix?.Value?.GetLong();
            long? streetTypeCode = StreetType?.Value?.GetLong();

            // PropertyTypeId is compared and written, so a change to property use alone counts
            // as a change.
            if (prNfirs.RoomNumber == ApartmentNumber
                && prNfirs.NumberMilePost == MilePost
                && prNfirs.StreetPrefixCodeId == streetPrefixCode
                && prNfirs.StreetSuffixCodeId == streetSuffixCode
                && prNfirs.HighwayName == Street
                && prNfirs.StreetTypeId == streetTypeCode
                && prNfirs.Directions == CrossStreets
                && prNfirs.City == City
                && prNfirs.State == State
                && prNfirs.ZipCode == ZipCode
                && prNfirs.PrimaryActionTakeId == ActionsTakenCode
                && prNfirs.PropertyTypeId == PropertyUseCode
                && prNfirs.LocationName == LocationName)
            {
                return false;
            }

            // Reaching here means at least one field differs. A null LockNumber becomes 0, and
            // then every compared field is overwritten from the current properties.
            if (prNfirs.LockNumber == null)
            {
                prNfirs.LockNumber = 0;
            }
            prNfirs.RoomNumber = ApartmentNumber;
            prNfirs.NumberMilePost = MilePost;
            prNfirs.StreetPrefixCodeId = streetPrefixCode;
            prNfirs.StreetSuffixCodeId = streetSuffixCode;
            prNfirs.HighwayName = Street;
            prNfirs.StreetTypeId = streetTypeCode;
            prNfirs.Directions = CrossStreets;
            prNfirs.City = City;
            prNfirs.State = State;
            prNfirs.ZipCode = ZipCode;
            prNfirs.PrimaryActionTakeId = ActionsTakenCode;
            prNfirs.PropertyTypeId = PropertyUseCode;
            prNfirs.LocationName = LocationName;

            return true;
        }

        private static string GetStreet(string[] parts, int? prefixPosition, int? streetTypePosition, int? suffixPosition, bool hasMilePost)
        {
            // The street starts right after a prefix. Without one, it starts at 1 when the first
            // part was taken as a mile post, and at 0 otherwise.
            int startPos;
            if (prefixPosition != null)
            {
                startPos = prefixPosition.Value + 1;
            }
            else
            {
                startPos = hasMilePost ? 1 : 0;
            }

            int length;
            // It ends before the street type, else before the suffix, else at the last part.
            // Example: [12, Main, Rd] with Rd as street type and no prefix gives start 1 and
            // length 1, so "Main".
            if (streetTypePosition != null)
            {
                length = streetTypePosition.Value - startPos;
            }
            else if (suffixPosition != null)
            {
                length = suffixPosition.Value - startPos;
            }
            else
            {
                length = parts.Length - startPos;
            }

            return Range(parts, startPos, length);
        }

        private static bool TryGetMilePost(string[] parts, int? prefixPosition, out string milePost)
        {
            long value;
            bool isMilePost = false;
            milePost = string.Empty;
            // A mile post is read only from the first part, and only when the prefix is the second
            // part or there is no prefix; a prefix at index 0 rules it out. The part must parse as
            // a long, so "12" counts and "12A" does not.
            if (prefixPosition != null && prefixPosition.Value == 1)
            {
                if (long.TryParse(parts[0], out value))
                {
                    milePost = parts[0];
                    isMilePost = true;
                }
            }
            else if (prefixPosition == null)
            {
                if (long.TryParse(parts[0], out value))
                {
                    milePost = parts[0];
                    isMilePost = true;
                }
            }
            return isMilePost;
        }
    }
}
