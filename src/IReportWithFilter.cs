/*
 * Contract for a named, filtered report that can preload its data, then preview or export.
 */
using System.Data;

public interface IReportWithFilter
{
	ReportFilter Filter { get; set; }
	string Name { get; }
	bool PreloadData(IDbConnection conn = null);
	bool IsExternalExport { get; }
    void Export();
    void Preview();
}
