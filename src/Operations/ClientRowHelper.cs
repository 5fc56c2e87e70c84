namespace FendaVia.Influx.Monitoring.Operations;

using System;

/// <summary>
/// Helper methods for building indicators.
/// </summary>
public static class ClientRowHelper
{
    /// <summary>
    /// Adds a ratio to a row.
    /// </summary>
    /// <param name="row">The row helper.</param>
    /// <param name="dividend">The dividend.</param>
    /// <param name="divider">The divider.</param>
    public static void AddRatio (this Influx.Client.TableRow row, double dividend, double divider)
    {
        // When either side is zero no quotient is computed, so a zero divider never divides; the
        // row shows both rounded values, e.g. 0 and 12.4 give "0/12".
        if (dividend == 0 || divider == 0)
            row.AddText (string.Format ("{0}/{1}", Math.Round (dividend), Math.Round (divider)));
        else
            row.AddValuesWithFormat (OperationIndicatorHelper.RatioFormat, dividend / divider);
    }
}
