// A plain stand-in for the FastReport report renderer, written for this project, with only what
// the project calls.
using Microsoft.AspNetCore.Builder;

namespace FastReport.Web
{
    public static class FastReportBuilderExtensions
    {
        /// <summary>
        /// No-op: this stand-in serves no web report viewer (the project only exports PDFs), so
        /// nothing is added to the pipeline and app is returned as it is.
        /// </summary>
        public static IApplicationBuilder UseFastReport(this IApplicationBuilder app) => app;
    }
}
