/*
 * Declares a contract for an error report: six string properties describe the report, and
 * ShowReport returns an integer.
 */
namespace TestTrack
{
    using System;
    using System.Windows.Forms;

    public interface IReportError
    {
        int ShowReport();

        string AutoInfo { get; set; }

        string Description { get; set; }

        string Severity { get; set; }

        string Summary { get; set; }

        string User { get; set; }

        string Version { get; set; }
    }
}
