// Stand-in for the TorlaVex SDK's analytics: every report is written to System.Diagnostics.Trace, nothing is sent.
using System;
using System.Diagnostics;
using TorlaVex.Tool.Enums;

namespace TorlaVex.AnalysisReport
{
    public static class AnalysisReportHelper
    {
        public static void ReportMainWinodw_ButtonClick(string button, string detail = "")
        {
            Report("MainWindow_ButtonClick", button, detail);
        }

        public static void ReportConvertWinodw_ButtonClick(string button, string detail = "")
        {
            Report("ConvertWindow_ButtonClick", button, detail);
        }

        public static void ReportReadingEditor_ButtonClick(string button, string detail = "")
        {
            Report("ReadingEditor_ButtonClick", button, detail);
        }

        public static void ReportLoadPage(string page, string detail = "")
        {
            Report("LoadPage", page, detail);
        }

        public static void Report_Exception(Exception exception, string detail = "")
        {
            Report("Exception", exception?.ToString(), detail);
        }

        public static void Report_Convert(string convertType, string result, string reason = null, string detail = null)
        {
            Report("Convert", convertType, result, reason, detail);
        }

        public static void Report_SelectFile(ConvertType convertType, string step)
        {
            Report("SelectFile", convertType.ToString(), step);
        }

        public static void Report_Caj2PdfUsage(bool isUseWebApi, string scene)
        {
            Report("Caj2PdfUsage", isUseWebApi ? "WebApi" : "Local", scene);
        }

        public static void Report_AddFile(string step, string result, string reason = null)
        {
            Report("AddFile", step, result, reason);
        }

        public static void Report_OpenFile(string extension, string result, string way, string reason = null, string detail = null)
        {
            Report("OpenFile", extension, result, way, reason, detail);
        }

        public static void Report_OpenInstructionFile()
        {
            Report("OpenInstructionFile");
        }

        public static void Report_CustomEvent(string name)
        {
            Report("CustomEvent", name);
        }

        private static void Report(string eventName, params string[] values)
        {
            Trace.WriteLine("[Analytics] " + eventName + ": " + string.Join(" | ", values), "AnalysisReport");
        }
    }
}
