// A plain stand-in for the FastReport report renderer, written for this project, with only what
// the project calls: Load, RegisterData(DataSet), Prepare, Export(PDFExport, Stream), Dispose.
//
// Design file format (plain XML of this stand-in's own, not FastReport's .frx):
//   <Report Title="Fatura">                                   root; Title optional, printed on top
//     <Band DataSource="SP_FATURA_PRINT_MAIN" Columns="BELGENO,TARIH,CARIADI"/>
//     <Band DataSource="SP_FATURA_PRINT_DETAY"/>
//   </Report>
// Band: DataSource (required) names a registered DataTable (its TableName, case-insensitive);
// Columns (optional) is a comma-separated list of that table's columns, all columns when left out.
// Bands print in file order: a header row of column names, then one line per data row. A band
// whose DataSource was not registered is skipped. Values print invariantly: dates yyyy-MM-dd,
// decimal/double/float with 2 decimals, null as empty.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FastReport
{
    public class Report : IDisposable
    {
        // A4 portrait in points; the PDF export draws with the same constants.
        internal const double PageWidth = 595, PageHeight = 842, Margin = 40;
        internal const double TitleHeight = 28, LineHeight = 18, BandGap = 10;

        private string _title = "";
        private readonly List<(string Source, string[] Columns)> _bands = new();
        private readonly Dictionary<string, DataTable> _tables = new(StringComparer.OrdinalIgnoreCase);
        private bool _loaded;

        internal List<List<Line>> PreparedPages { get; private set; }

        /// <summary>Reads a design file; throws FileNotFoundException, XmlException or
        /// InvalidDataException for a missing or malformed design.</summary>
        public void Load(string fileName)
        {
            if (string.IsNullOrEmpty(fileName)) throw new ArgumentNullException(nameof(fileName));
            if (!File.Exists(fileName)) throw new FileNotFoundException("Report file not found.", fileName);
            var root = XDocument.Load(fileName).Root;
            if (root == null || root.Name.LocalName != "Report")
                throw new InvalidDataException($"'{fileName}' is not a report design: the root element must be <Report>.");
            _title = (string)root.Attribute("Title") ?? "";
            _bands.Clear();
            foreach (var band in root.Elements().Where(e => e.Name.LocalName == "Band"))
            {
                var source = ((string)band.Attribute("DataSource"))?.Trim();
                if (string.IsNullOrEmpty(source))
                    throw new InvalidDataException($"'{fileName}': every <Band> needs a DataSource attribute.");
                var columns = ((string)band.Attribute("Columns"))?
                    .Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                _bands.Add((source, columns is { Length: > 0 } ? columns : null));
            }
            _loaded = true;
            PreparedPages = null;
        }

        /// <summary>Registers every table of the DataSet under its TableName.</summary>
        public void RegisterData(DataSet data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            foreach (DataTable table in data.Tables) _tables[table.TableName] = table;
        }

        /// <summary>Lays out the pages from the design and the registered tables.</summary>
        public bool Prepare()
        {
            if (!_loaded) throw new InvalidOperationException("Load a report design before Prepare.");
            var pages = new List<List<Line>> { new() };
            double y = Margin;
            void Add(Line line, double height)
            {
                if (y + height > PageHeight - Margin && pages[^1].Count > 0)
                {
                    pages.Add(new List<Line>());
                    y = Margin;
                }
                pages[^1].Add(line);
                y += height;
            }
            if (_title.Length > 0) Add(new Line(LineKind.Title, new[] { _title }), TitleHeight);
            foreach (var (source, wanted) in _bands)
            {
                if (!_tables.TryGetValue(source, out var table)) continue;
                var columns = wanted == null
                    ? table.Columns.Cast<DataColumn>().ToArray()
                    : wanted.Select(name => table.Columns[name] ?? throw new InvalidOperationException(
                        $"Column '{name}' is not in data source '{source}'.")).ToArray();
                var header = new Line(LineKind.Header, columns.Select(c => c.ColumnName).ToArray());
                if (pages[^1].Count > 0) y += BandGap;
                // Keep the header with at least one row, and repeat it at the top of each new page.
                if (y + 2 * LineHeight > PageHeight - Margin) y = PageHeight;
                Add(header, LineHeight);
                foreach (DataRow row in table.Rows)
                {
                    var line = new Line(LineKind.Row, columns.Select(c => Format(row[c])).ToArray());
                    if (y + LineHeight > PageHeight - Margin) Add(header, LineHeight);
                    Add(line, LineHeight);
                }
            }
            PreparedPages = pages;
            return true;
        }

        /// <summary>Writes the prepared pages with the given export; prepares first if needed.</summary>
        public void Export(Export.Pdf.PDFExport export, Stream stream)
        {
            if (export == null) throw new ArgumentNullException(nameof(export));
            if (stream == null) throw new ArgumentNullException(nameof(stream));
            if (PreparedPages == null) Prepare();
            export.Write(PreparedPages, _title, stream);
        }

        internal static string Format(object value) => value switch
        {
            null or DBNull => "",
            DateTime d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            DateTimeOffset d => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            decimal or double or float => ((IFormattable)value).ToString("0.00", CultureInfo.InvariantCulture),
            _ => Convert.ToString(value, CultureInfo.InvariantCulture),
        };

        public void Dispose()
        {
            _tables.Clear();
            PreparedPages = null;
        }
    }

    internal enum LineKind { Title, Header, Row }

    internal sealed record Line(LineKind Kind, string[] Cells);
}
