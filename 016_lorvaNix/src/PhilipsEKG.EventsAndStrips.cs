/*
 * Part of PhilipsEKG that turns a monitor case read through the HeartStart data SDK into chart
 * data. Its explicit Iekg events hand every subscription on to the class's own events, so the
 * class raises each event just once. processEvents builds the list of chart events from a case's
 * labelled events, taking display text from getLabelText and the initial selection from the
 * configured label lists. render3Leads picks the events whose labels are configured for reports,
 * renders a strip image around each one into a temporary folder, and pairs each report with its
 * file. get3Leads then loads those images into the reports and deletes the files, while
 * get3LeadFiles keeps the files and stores their paths.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using Philips.HeartStart.DataSDK;
using Philips.HeartStart.DataSDK.Data.Collections;
using static lorvaNix.PhilipsStruct;
using Extensions = evteZa.Windows.Common.Extensions;

namespace lorvaNix
{
    public partial class PhilipsEKG
    {
        #region Iekg events

        /// <summary>
        /// A handler added through an Iekg reference goes onto the class's own importFound event,
        /// so raising that event inside the class reaches it; the accessors below follow the same
        /// pattern.
        /// </summary>
        event Iekg.importFoundEventHandler Iekg.importFound
        {
            add { importFound += value; }
            remove { importFound -= value; }
        }

        event Iekg.caseDownloadEventHandler Iekg.caseDownload
        {
            add { caseDownload += value; }
            remove { caseDownload -= value; }
        }

        event Iekg.caseDownloadCompleteEventHandler Iekg.caseDownloadComplete
        {
            add { caseDownloadComplete += value; }
            remove { caseDownloadComplete -= value; }
        }

        event Iekg.caseDownloadProgressEventHandler Iekg.caseDownloadProgress
        {
            add { caseDownloadProgress += value; }
            remove { caseDownloadProgress -= value; }
        }

        event Iekg.caseProcessingEventHandler Iekg.caseProcessing
        {
            add { caseProcessing += value; }
            remove { caseProcessing -= value; }
        }

        event Iekg.caseProcessingCompleteEventHandler Iekg.caseProcessingComplete
        {
            add { caseProcessingComplete += value; }
            remove { caseProcessingComplete -= value; }
        }

        event Iekg.caseProcessingProgressEventHandler Iekg.caseProcessingProgress
        {
            add { caseProcessingProgress += value; }
            remove { caseProcessingProgress -= value; }
        }

        event Iekg.needToSelectEventHandler Iekg.needToSelect
        {
            add { needToSelect += value; }
            remove { needToSelect -= value; }
        }

        #endregion

        /// <summary>
        /// Turns the labelled events of a case (shocks, alarms, pacing, marks) into chart events: a label configured as hidden
        /// (OPTION_ID 0) is left out, one configured as selected (OPTION_ID 1) starts selected, the others start unselected.
        /// </summary>
        private List<EKGEvent> processEvents(ref MonitorEventCollection events)
        {
            var result = new List<EKGEvent>();
            // The events come from the collection's own Select with a nonzero-label condition, and
            // each one is used as an IMonitorEvent.
            foreach (IMonitorEvent monitorEvent in events.Select(e => e.LanguageNeutralLabel != 0))
            {
                var label = (LanguageNeutralEventLabel)monitorEvent.LanguageNeutralLabel;
                // Hidden labels are skipped before an EKGEvent is built, so they never reach the
                // chart.
                if (HideEventTypes.Contains(label))
                {
                    continue;
                }

                var ekgEvent = new EKGEvent();
                ekgEvent.setDT(monitorEvent.Timestamp);
                // The event id is the label's number as text, so label 3 gives "3".
                ekgEvent.setEventID(((int)label).ToString());
                ekgEvent.setComment(getLabelText(label));
                // Selection is decided only by membership in SelectEventTypes; any label in
                // neither list starts unselected.
                ekgEvent.setSelected(SelectEventTypes.Contains(label));
                result.Add(ekgEvent);
            }
            return result;
        }

        /// <summary>
        /// The display text of a label: EventLabel for 1..40, EventLabelExtension for TwelveLead, else the label's name.
        /// </summary>
        private static string getLabelText(LanguageNeutralEventLabel label)
        {
            int value = (int)label;
            // Labels are 1-based against the array: label 1 gives EventLabel[0], label 5 gives
            // EventLabel[4]; 0 or a negative value falls through.
            if (value >= 1 && value <= EventLabel.Length)
            {
                return EventLabel[value - 1];
            }
            // Outside the array, only TwelveLead gets extension text; any other value shows its
            // enum name, or the number itself when it has no name.
            return label == LanguageNeutralEventLabel.TwelveLead ? EventLabelExtension[0] : label.ToString();
        }

        private PTName getName(IIncidentCase c)
        {
            var name = new PTName();
            // With no PatientInfo both names stay null rather than throwing.
            name.fname = c.PatientInfo?.FirstName;
            name.lname = c.PatientInfo?.LastName;
            return name;
        }

        /// <summary>
        /// One ECG strip for each event whose label is configured for reports (TB_EKG_REPORTS, OPTION_ID 1), spanning
        /// PreEventSpanMS before and PostEventSpanMS after it; the images are loaded and their files deleted.
        /// </summary>
        private IEnumerable<EKGReport> get3Leads(IIncidentCase selectedCase)
        {
            var reports = new List<EKGReport>();
            foreach (var strip in render3Leads(selectedCase))
            {
                // The image is copied and the file-backed bitmap disposed before the file is
                // deleted, because a Bitmap opened from a path keeps that file locked while it is
                // alive.
                using (var image = new Bitmap(strip.Item2))
                {
                    strip.Item1.setImage(new Bitmap(image));
                }
                File.Delete(strip.Item2);
                // Numbering follows the reports actually kept, so the first is "3LeadEKG1.jpg" and
                // the second "3LeadEKG2.jpg".
                strip.Item1.setFileName("3LeadEKG" + (reports.Count + 1) + ".jpg");
                reports.Add(strip.Item1);
            }
            return reports;
        }

        /// <summary>
        /// Same strips as get3Leads, left on disk; each report's file name is the image's full path.
        /// </summary>
        private IEnumerable<EKGReport> get3LeadFiles(IIncidentCase selectedCase)
        {
            // ToList renders once, right away; a lazy Select would render the strips again on
            // every enumeration.
            return render3Leads(selectedCase).Select(strip =>
            {
                strip.Item1.setFileName(strip.Item2);
                return strip.Item1;
            }).ToList();
        }

        private List<Tuple<EKGReport, string>> render3Leads(IIncidentCase selectedCase)
        {
            var reportLabels = new List<int>();
            foreach (DataRow row in ReportConfigOptions.Select("Not OPTION_ID is Null And OPTION_ID = 1"))
            {
                // A missing or non-numeric CONFIG_ID is added as int.MinValue instead of
                // intValue's usual default of 0.
                reportLabels.Add(Extensions.intValue(row, "CONFIG_ID", int.MinValue));
            }

            var outFolder = Util.CreatePath(@"C:\ProgramData\FieldCareApp", @"tmpEKG\3Lead", "");
            var strips = new List<Tuple<EKGReport, string>>();
            // Only events whose label number is in the configured list get a strip; the rest are
            // ignored.
            foreach (IMonitorEvent monitorEvent in selectedCase.Events.Select(e => reportLabels.Contains(e.LanguageNeutralLabel)))
            {
                var label = (LanguageNeutralEventLabel)monitorEvent.LanguageNeutralLabel;
                // The number follows strips kept so far, so a failed render leaves its name for
                // the next event: if the first event fails, the second still writes
                // page_3lead1.jpg.
                var fileName = Util.ClearFile(outFolder, "page_3lead" + (strips.Count + 1) + ".jpg");
                // The strip spans PreEventSpanMS before to PostEventSpanMS after the event; with
                // 5000 and 10000 an event at 10:00:05 covers 10:00:00 to 10:00:15.
                var start = monitorEvent.Timestamp.AddMilliseconds(-PreEventSpanMS);
                var end = monitorEvent.Timestamp.AddMilliseconds(PostEventSpanMS);
                // When rendering fails no report is made for the event, and the loop moves on to
                // the next one.
                if (!EcgStripRenderer.CreateImage(fileName, selectedCase, start, end, getLabelText(label)))
                {
                    continue;
                }

                var report = new EKGReport();
                // Timestamps use a 24-hour clock, so the name reads like the label text followed
                // by 14:03:27.
                report.setDisplayName(getLabelText(label) + " " + monitorEvent.Timestamp.ToString("HH:mm:ss"));
                report.setEventType((int)label);
                report.setSelected(true);
                report.dt = monitorEvent.Timestamp;
                strips.Add(Tuple.Create(report, fileName));
            }
            // Each pair holds the report and the path of its image, in event order.
            return strips;
        }
    }
}
