// Stand-in for the platform (FendaVia.Em2s.Configuration): colour scales of the configuration.
namespace FendaVia.Em2s.Configuration
{
    /// <summary>A colour scale: stops from 0 to 1, found by its colour identifier.</summary>
    public partial class ColorScale
    {
        public string ColorIdentifier { get; set; }

        public List<ColorScaleValue> Values { get; } = new();

        public override string ToString() => $"{this.Name} ({this.ColorIdentifier}): {string.Join(" ", this.Values)}";
    }

    /// <summary>A stop of a colour scale: its position and its colour as alpha, red, green and blue.</summary>
    public partial class ColorScaleValue
    {
        public ColorScaleValue(double position, int alpha, int red, int green, int blue)
        {
            this.Position = position;
            this.Alpha = alpha;
            this.Red = red;
            this.Green = green;
            this.Blue = blue;
        }

        public double Position { get; }

        public int Alpha { get; }

        public int Red { get; }

        public int Green { get; }

        public int Blue { get; }

        public override string ToString() => FormattableString.Invariant($"{this.Position}:#{this.Alpha:X2}{this.Red:X2}{this.Green:X2}{this.Blue:X2}");
    }
}
