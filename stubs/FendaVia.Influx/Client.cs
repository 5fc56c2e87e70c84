// Stand-in for the platform (FendaVia.Influx.Client): table values that table indicators return.
using FendaVia.Influx.Entities;

namespace FendaVia.Influx.Client
{
    /// <summary>A row of a table: a header and its cells.</summary>
    public partial class TableRow
    {
        public TableRow(string header) => this.Header = header;

        public string Header { get; }

        public List<(double? Value, StandardQuantities Quantity, string Text)> Cells { get; } = new();

        public TableRow AddValue(double? value)
        {
            this.Cells.Add((value, StandardQuantities.None, null));
            return this;
        }

        public TableRow AddValues(StandardQuantities quantity, params double?[] values)
        {
            foreach (var value in values)
            {
                this.Cells.Add((value, quantity, null));
            }

            return this;
        }

        public override string ToString() => $"{this.Header}: {string.Join(" | ", this.Cells.Select(c => c.Text ?? (c.Value.HasValue ? c.Value.Value.ToString("0.###", System.Globalization.CultureInfo.InvariantCulture) : "-")))}";
    }

    /// <summary>A table: column headers and rows.</summary>
    public partial class TableValues
    {
        public TableValues(IEnumerable<string> headers, IEnumerable<TableRow> rows)
        {
            this.Headers = headers.ToList();
            this.Rows = rows.ToList();
        }

        public IReadOnlyList<string> Headers { get; }

        public IReadOnlyList<TableRow> Rows { get; }

        public override string ToString() => $"[{string.Join(" | ", this.Headers)}]" + string.Concat(this.Rows.Select(r => Environment.NewLine + "  " + r));
    }
}
