/*
 * Represents one timestamped vital-sign reading whose measurements are kept as strings, with each
 * string setter storing blank or whitespace-only input as null. Events are ordered by their dt
 * value, either through CompareTo, which List.Sort uses, or through the static CompareEventsByDate
 * comparison. Update merges the non-blank values of a second event into this one. RollupVitals
 * builds on Update: it sorts a list and folds each reading that falls within one minute of a
 * group's first reading into that first event. It also flags the first group, and then every fifth
 * group after the latest selected one.
 */
using System;
using Microsoft.VisualBasic;
using Microsoft.VisualBasic.CompilerServices;

namespace lorvaNix
{
    /// <summary>
    /// Holds a single vital sign.
    /// </summary>
    public class EKGEvent : IComparable<EKGEvent>
    {
        /// <summary>
        /// Import type number, set by the long constructor or by setEKGImport, where blank text
        /// becomes 0.
        /// </summary>
        private int _isEKGImport;
        private string _bpd;
        private string _bps;
        private string _bpm;
        private string _comment;
        private string _etco2;
        private string _hr;
        private string _resp;
        private string _sao2;
        private string _spco;
        private string _spmet;
        private string _temp;
        /// <summary>
        /// Holds the temperature unit passed to setTemp as tempUnit.
        /// </summary>
        private string _tempDegree;
        private string _tempMethod;
        private DateTime _dt;
        private string _f1;
        private string _f2;
        private string _f3;
        private string _f4;
        private string _f5;
        private string _f6;
        private string _f7;
        private string _f8;
        private string _procedure;
        private string _success;
        private string _attempts;
        /// <summary>
        /// Exposed as vs_bp_source and written by setBPMethod.
        /// </summary>
        private string _bpSource;
        /// <summary>
        /// Set by RollupVitals for the events it picks and carried over by Update, which can only
        /// turn it on, never off.
        /// </summary>
        private bool _selected;
        private string _eventID;
        public EKGEvent()
        {
            _selected = false;
        }

        /// <summary>
        /// Fills only the core vitals. The event ID, field1 to field8, procedure, success and
        /// attempts stay null, and the temperature method is passed as null.
        /// </summary>
        public EKGEvent(int ekgImportType, DateTime dttm, string comment, string hr, string bps, string bpd, string bpm, string bpMethod, string resp, string etco2, string sao2, string spco, string spmet, string temp, string tempUnit)
        {
            _selected = false;
            _isEKGImport = ekgImportType;
            setDT(dttm);
            setComment(comment);
            setHR(hr);
            setBP(bps, bpd, bpm, bpMethod);
            setResp(resp);
            setETCO2(etco2);
            setSAO2(sao2);
            setSPCO(spco);
            setSPMET(spmet);
            setTemp(temp, tempUnit, null);
        }

        /// <summary>
        /// A null argument sorts before this event; otherwise order follows dt alone. Events with
        /// the same time compare equal, and List.Sort is unstable, so it may reorder them.
        /// </summary>
        public int CompareTo(EKGEvent comparePart)
        {
            return (comparePart == null) ? 1 : dt.CompareTo(comparePart.dt);
        }

        /// <summary>
        /// Fits the Comparison&lt;EKGEvent&gt; shape: nulls sort first and two nulls compare equal.
        /// </summary>
        public static int CompareEventsByDate(EKGEvent x, EKGEvent y)
        {
            if (x == null)
            {
                return (y == null) ? 0 : -1;
            }
            else if (y == null)
            {
                return 1;
            }
            else
            {
                return x.dt.CompareTo(y.dt);
            }
        }

        /// <summary>
        /// Copies only values that are non-blank in newEvent, so blanks never erase data already
        /// held here. Procedure, success, attempts and the import type are not merged.
        /// </summary>
        public void Update(EKGEvent newEvent)
        {
            if (newEvent.selected)
                setSelected(true);
            if (!string.IsNullOrWhiteSpace(newEvent.bpd))
                setBPD(newEvent.bpd);
            if (!string.IsNullOrWhiteSpace(newEvent.bpm))
                setBPM(newEvent.bpm);
            if (!string.IsNullOrWhiteSpace(newEvent.bps))
                setBPS(newEvent.bps);
            if (!string.IsNullOrWhiteSpace(newEvent.vs_bp_source))
                setBPMethod(newEvent.vs_bp_source);
            if (!string.IsNullOrWhiteSpace(newEvent.comment))
                setComment(newEvent.comment);
            // Unconditional, unlike every other field. When RollupVitals merges later readings,
            // this moves the kept event's time forward to the last one merged.
            setDT(newEvent.dt);
            if (!string.IsNullOrWhiteSpace(newEvent.etco2))
                setETCO2(newEvent.etco2);
            if (!string.IsNullOrWhiteSpace(newEvent.eventID))
                setEventID(newEvent.eventID);
            if (!string.IsNullOrWhiteSpace(newEvent.field1))
                setField1(newEvent.field1);
            if (!string.IsNullOrWhiteSpace(newEvent.field8))
                setField8(newEvent.field8);
            if (!string.IsNullOrWhiteSpace(newEvent.field2))
                setField2(newEvent.field2);
            if (!string.IsNullOrWhiteSpace(newEvent.field3))
                setField3(newEvent.field3);
            if (!string.IsNullOrWhiteSpace(newEvent.field4))
                setField4(newEvent.field4);
            if (!string.IsNullOrWhiteSpace(newEvent.field5))
                setField5(newEvent.field5);
            if (!string.IsNullOrWhiteSpace(newEvent.field6))
                setField6(newEvent.field6);
            if (!string.IsNullOrWhiteSpace(newEvent.field7))
                setField7(newEvent.field7);
            if (!string.IsNullOrWhiteSpace(newEvent.hr))
                setHR(newEvent.hr);
            if (!string.IsNullOrWhiteSpace(newEvent.resp))
                setResp(newEvent.resp);
            if (!string.IsNullOrWhiteSpace(newEvent.sao2))
                setSAO2(newEvent.sao2);
            if (!string.IsNullOrWhiteSpace(newEvent.spco))
                setSPCO(newEvent.spco);
            if (!string.IsNullOrWhiteSpace(newEvent.spmet))
                setSPMET(newEvent.spmet);
            // The unit and method come along with the value. They are overwritten even when blank
            // in newEvent, because setTemp then stores them as null.
            if (!string.IsNullOrWhiteSpace(newEvent.temp))
                setTemp(newEvent.temp, newEvent.tempDegree, newEvent.tempMethod);
        }

        /// <summary>
        /// Mutates the events themselves: merged values land on the first event of each group, and
        /// selected flags are set on the shared instances. The caller's variable is swapped for the
        /// rolled-up list, while the original list object stays sorted and still holds every input
        /// event.
        /// </summary>
        public static System.Collections.Generic.List<EKGEvent> RollupVitals(ref System.Collections.Generic.List<EKGEvent> vitalList)
        {
            // Sort
            vitalList.Sort();
            System.Collections.Generic.List<EKGEvent> returnVitals = new System.Collections.Generic.List<EKGEvent>();
            // Starting marker: the first sorted event opens a group when its time is later than
            // this value.
            DateTime lastDT = new DateTime(1970, 1, 1, 0, 0, 1);
            EKGEvent lastEvent = null;
            // Starting at 4 makes the first group count up to 5, so it is selected.
            int selCounter = 4;
            foreach (EKGEvent dataPoint in vitalList)
            {
                // A reading opens a new group only when it is strictly later than one minute after
                // the current group's first reading. Example: readings at 10:00:00, 10:00:30,
                // 10:01:00 and 10:01:30 give lastDT 10:01:00 after the first one. The next two
                // merge, since 10:01:00 compares equal rather than later, and 10:01:30 opens a
                // second group with lastDT 10:02:30.
                if (lastDT.CompareTo(dataPoint.dt) < 0)
                {
                    selCounter += 1;
                    // When no merge resets the count, groups 1, 6, 11 and so on are selected.
                    if (selCounter > 4)
                    {
                        selCounter = 0;
                        dataPoint.setSelected(true);
                    }
                    lastEvent = dataPoint;
                    // Computed from the group's first reading before any merge. Later Update calls
                    // move lastEvent.dt but do not move this window.
                    lastDT = lastEvent.dt.AddMinutes(1);
                    returnVitals.Add(lastEvent);
                }
                else
                {
                    lastEvent.Update(dataPoint);
                    // A merged reading that arrived already selected makes this group the latest
                    // selection, so the next selection comes five groups later.
                    if (lastEvent.selected)
                        selCounter = 0;
                }
            }
            // Replaces the caller's reference, so the returned list and the caller's variable are
            // the same object.
            vitalList = returnVitals;
            return returnVitals;
        }

        #region "Set / Encode"
        public void setEventID(string eid)
        {
            // IIf evaluates both branches before choosing, and Conversions.ToString passes null
            // through, so blank input is stored as null rather than as an empty string. Every
            // string setter below follows this pattern.
            _eventID = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(eid), null, eid));
        }

        /// <summary>
        /// Sets the four blood-pressure values at once, each becoming null when blank.
        /// </summary>
        public void setBP(string bps, string bpd, string bpm, string bpSource)
        {
            // No encoding on set
            setBPS(bps);
            setBPD(bpd);
            setBPM(bpm);
            setBPMethod(bpSource);
        }

        public void setComment(string comment)
        {
            _comment = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(comment), null, comment));
        }

        public void setETCO2(string etco2)
        {
            _etco2 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(etco2), null, etco2));
        }

        public void setField1(string field1)
        {
            _f1 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field1), null, field1));
        }

        public void setField2(string field2)
        {
            _f2 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field2), null, field2));
        }

        public void setField3(string field3)
        {
            _f3 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field3), null, field3));
        }

        public void setField4(string field4)
        {
            _f4 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field4), null, field4));
        }

        public void setField5(string field5)
        {
            _f5 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field5), null, field5));
        }

        public void setField6(string field6)
        {
            _f6 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field6), null, field6));
        }

        public void setField7(string field7)
        {
            _f7 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field7), null, field7));
        }

        public void setField8(string field8)
        {
            _f8 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(field8), null, field8));
        }

        public void setEKGImport(string importType)
        {
            // Blank text is converted from null to 0, while text that is not a number makes
            // Conversions.ToInteger throw.
            _isEKGImport = Conversions.ToInteger(Interaction.IIf(string.IsNullOrWhiteSpace(importType), null, importType));
        }

        public void setHR(string hr)
        {
            _hr = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(hr), null, hr));
        }

        public void setResp(string resp)
        {
            _resp = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(resp), null, resp));
        }

        public void setSAO2(string sao2)
        {
            _sao2 = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(sao2), null, sao2));
        }

        public void setSPCO(string spco)
        {
            _spco = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(spco), null, spco));
        }

        public void setSPMET(string spmet)
        {
            _spmet = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(spmet), null, spmet));
        }

        /// <summary>
        /// All three values are replaced together, so passing a blank unit or method clears the
        /// stored one.
        /// </summary>
        public void setTemp(string temp, string tempUnit, string tempMethod)
        {
            _temp = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(temp), null, temp));
            _tempDegree = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(tempUnit), null, tempUnit));
            _tempMethod = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(tempMethod), null, tempMethod));
        }

        public void setDT(DateTime dt)
        {
            _dt = dt;
        }

        public void setProcedure(string procedure)
        {
            _procedure = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(procedure), null, procedure));
        }

        /// <summary>
        /// Keeps only the first character, so "Yes" is stored as "Y". Null, empty, or a whitespace
        /// first character is stored as "0".
        /// </summary>
        public void setSuccess(string success)
        {
            if (!string.IsNullOrEmpty(success))
            {
                success = success.Substring(0, 1);
            }
            _success = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(success), "0", success));
        }

        public void setAttempts(string attempts)
        {
            // Any value longer than one character is capped to "9", so "12" becomes "9". A
            // one-character value is kept, and a single space becomes null, which the attempts
            // getter reports as an empty string.
            if (!string.IsNullOrEmpty(attempts) && attempts.Length > 1)
            {
                attempts = "9";
            }
            _attempts = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(attempts), null, attempts));
        }

        public void setSelected(bool selectF)
        {
            _selected = selectF;
        }

        public void setBPS(string bps)
        {
            _bps = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(bps), null, bps));
        }

        public void setBPD(string bpd)
        {
            _bpd = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(bpd), null, bpd));
        }

        public void setBPM(string bpm)
        {
            _bpm = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(bpm), null, bpm));
        }

        public void setBPMethod(string bpMethod)
        {
            _bpSource = Conversions.ToString(Interaction.IIf(string.IsNullOrWhiteSpace(bpMethod), null, bpMethod));
        }
        #endregion

        #region "Get"
        public int isEKGImport { get { return _isEKGImport; } }
        public string bpd { get { return _bpd; } }
        public string bps { get { return _bps; } }
        public string bpm { get { return _bpm; } }
        public string comment { get { return _comment; } }
        public string etco2 { get { return _etco2; } }
        public string hr { get { return _hr; } }
        public string resp { get { return _resp; } }
        public string sao2 { get { return _sao2; } }
        public string spco { get { return _spco; } }
        public string spmet { get { return _spmet; } }
        public string temp { get { return _temp; } }
        public string tempDegree { get { return _tempDegree; } }
        public string tempMethod { get { return _tempMethod; } }
        public DateTime dt { get { return _dt; } }
        public string field1 { get { return _f1; } }
        public string field2 { get { return _f2; } }
        public string field3 { get { return _f3; } }
        public string field4 { get { return _f4; } }
        public string field5 { get { return _f5; } }
        public string field6 { get { return _f6; } }
        public string field7 { get { return _f7; } }
        public string field8 { get { return _f8; } }
        public string procedure { get { return _procedure; } }
        /// <summary>
        /// Never null: setSuccess stores at least "0", and a value that was never set reads as
        /// empty.
        /// </summary>
        public string success { get { return _success ?? string.Empty; } }
        public string attempts { get { return _attempts ?? string.Empty; } }
        public string vs_bp_source { get { return _bpSource; } }

        public bool selected { get { return _selected; } }
        public string eventID { get { return _eventID; } }

        #endregion
    }
}
