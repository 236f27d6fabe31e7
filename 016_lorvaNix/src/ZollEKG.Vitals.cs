using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using ZOLL.CodeData.Parser;

namespace lorvaNix
{
    public partial class ZollEKG
    {
        /// <summary>
        /// Builds the trend rows of a case from its vital readings, which are sorted by time in the caller's list. Readings of the
        /// same second share one row. A row with a blood pressure reading is always kept and is selected when PreselectBP is on;
        /// other rows are kept at most once every VitalsInterval seconds (all of them when the interval is 0) and start unselected.
        /// </summary>
        internal dsZollVitals processVitals(ref List<IVital> vitals)
        {
            vitals = (vitals ?? new List<IVital>()).OrderBy(v => v.Second).ToList();
            dsZollVitals ds = new dsZollVitals();
            int interval = VitalsInterval;
            int? lastTrend = null;

            foreach (IGrouping<int, IVital> second in vitals.GroupBy(v => v.Second))
            {
                DataRow row = ds.SecondBySecondTrend.NewRow();
                row["Time"] = second.Key;
                bool hasBP = false;
                foreach (IVital v in second)
                {
                    string value = v.Value.ToString(CultureInfo.InvariantCulture);
                    switch (v.Type)
                    {
                        case VitalType.HeartRate: row["HR"] = value; break;
                        case VitalType.Respiration: row["Resp"] = value; break;
                        case VitalType.Etco2: row["ET_CO2"] = value; break;
                        case VitalType.Spo2: row["SP_O2"] = value; break;
                        case VitalType.SpCo: row["SP_CO"] = value; break;
                        case VitalType.SpMet: row["SP_MET"] = value; break;
                        case VitalType.Temperature: row["TEMP"] = value; row["TEMPU"] = v.Unit; break;
                        case VitalType.NibpSystolic: row["BP_S"] = value; row["BP_Method"] = ((int)SystemCodes.BP_Method.AutoCuff).ToString(); hasBP = true; break;
                        case VitalType.NibpDiastolic: row["BP_D"] = value; row["BP_Method"] = ((int)SystemCodes.BP_Method.AutoCuff).ToString(); hasBP = true; break;
                        case VitalType.NibpMean: row["BP_M"] = value; row["BP_Method"] = ((int)SystemCodes.BP_Method.AutoCuff).ToString(); hasBP = true; break;
                        case VitalType.IbpSystolic: row["BP_S"] = value; row["BP_Method"] = ((int)SystemCodes.BP_Method.ArtLine).ToString(); hasBP = true; break;
                        case VitalType.IbpDiastolic: row["BP_D"] = value; row["BP_Method"] = ((int)SystemCodes.BP_Method.ArtLine).ToString(); hasBP = true; break;
                        case VitalType.IbpMean: row["BP_M"] = value; row["BP_Method"] = ((int)SystemCodes.BP_Method.ArtLine).ToString(); hasBP = true; break;
                    }
                }

                if (!hasBP)
                {
                    if (lastTrend.HasValue && second.Key < lastTrend.Value + interval)
                    {
                        continue;
                    }
                    lastTrend = second.Key;
                }
                row["Event"] = hasBP ? "Blood Pressure" : "Vital Signs";
                row["Selected"] = hasBP && PreselectBP;
                ds.SecondBySecondTrend.Rows.Add(row);
            }
            return ds;
        }
    }
}
