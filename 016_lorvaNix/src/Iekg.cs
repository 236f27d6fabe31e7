/*
 * Declares what an EKG case source must provide: it lists cases and returns each case's events,
 * reports, report files and binary data. Download and processing each report a start, an int
 * progress value and completion through events. Two further events signal a found import and a
 * needed selection.
 */
using System.Collections.Generic;

namespace lorvaNix
{
    public interface Iekg
    {
        List<EKGCase> getCases();

        void init();

        public delegate void caseDownloadEventHandler();

        public delegate void caseDownloadProgressEventHandler(int pct);

        public delegate void caseDownloadCompleteEventHandler();

        public delegate void caseProcessingEventHandler();

        public delegate void caseProcessingProgressEventHandler(int pct);

        /// <summary>
        /// Processing completion carries a flag, nTSelect, passed to handlers as it stands.
        /// </summary>
        public delegate void caseProcessingCompleteEventHandler(bool nTSelect);

        public delegate void importFoundEventHandler();

        public delegate void needToSelectEventHandler();

        event caseDownloadEventHandler caseDownload;

        event caseDownloadProgressEventHandler caseDownloadProgress;

        event caseDownloadCompleteEventHandler caseDownloadComplete;

        event caseProcessingEventHandler caseProcessing;

        event caseProcessingProgressEventHandler caseProcessingProgress;

        event caseProcessingCompleteEventHandler caseProcessingComplete;

        event importFoundEventHandler importFound;

        event needToSelectEventHandler needToSelect;

        List<EKGEvent> getEvents(EKGCase c);

        List<EKGReport> getReports(EKGCase c);

        EKGBinary getBinary(EKGCase c);

        /// <summary>
        /// Together with init, this forms the source's start and stop pair.
        /// </summary>
        void stopListening();

        void importComplete(EKGCase c);

        List<EKGReport> getReportFiles(EKGCase c);
    }
}
