/*
 * Adds two default ECP colour scales to a configuration version, skipping each one if a scale with
 * the same colour identifier already exists.
 */
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;

namespace FendaVia.Influx.Monitoring;

public class EcpColorScaleAutoConfigurator : IConfigurationVersionAutoConfigurator
{
    public void Configure(IAutoConfigurationVersionContext context)
    {
        ImportStandardColorScale(context);
    }

    /// <summary>
    /// Lookup is by ColorIdentifier with case ignored, so an existing scale with a different name
    /// but a matching identifier suppresses the import; SingleOrDefault throws if more than one
    /// scale shares the identifier.
    /// </summary>
    public void ImportStandardColorScale(IAutoConfigurationVersionContext context)
    {
        if (context.Entities.OfType<ColorScale>().SingleOrDefault(e =>
            e.ColorIdentifier.Equals("ValidDaysEcp", StringComparison.OrdinalIgnoreCase)) is null)
        {
            // Four entries are added, in ascending order of their first argument from 0 to 1.
            var colorScale = new ColorScale { Name = "ValidDaysEcp", ColorIdentifier = "ValidDaysEcp" };
            colorScale.Values.Add(new ColorScaleValue(0, 255, 255, 0, 0));
            colorScale.Values.Add(new ColorScaleValue(0.33, 255, 245, 128, 15));
            colorScale.Values.Add(new ColorScaleValue(0.66, 255, 255, 200, 0));
            colorScale.Values.Add(new ColorScaleValue(1, 255, 47, 169, 34));

            context.AddEntity(colorScale);
        }

        if (context.Entities.OfType<ColorScale>().SingleOrDefault(e =>
            e.ColorIdentifier.Equals("Ecp", StringComparison.OrdinalIgnoreCase)) is null)
        {
            // Name and identifier differ here, and the check above tests only the identifier; five
            // entries follow, with the first argument rising from 0 to 0.8.
            var colorScale = new ColorScale { Name = "DefaultEcp", ColorIdentifier = "Ecp" };
            colorScale.Values.Add(new ColorScaleValue(0, 255, 40, 167, 69));
            colorScale.Values.Add(new ColorScaleValue(0.2, 255, 144, 238, 144));
            colorScale.Values.Add(new ColorScaleValue(0.4, 255, 255, 255, 0));
            colorScale.Values.Add(new ColorScaleValue(0.6, 255, 255, 165, 0));
            colorScale.Values.Add(new ColorScaleValue(0.8, 255, 255, 0, 0));

            context.AddEntity(colorScale);
        }
    }
}
