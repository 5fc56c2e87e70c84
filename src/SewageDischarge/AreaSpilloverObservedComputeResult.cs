using System.Text;
using FendaVia.Em2s.TimeSeries;

namespace FendaVia.Influx.Monitoring.SewageDischarge;

/// <summary>
/// An immutable record class of an <see cref="AreaSpilloverComputeResultBase"/>.
/// </summary>
internal record AreaSpilloverObservedComputeResult : AreaSpilloverComputeResultBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="areaId">An Influx area id.</param>
    /// <param name="type">The type of computation this result maps to.</param>
    /// <param name="start">Start of the computation period.</param>
    /// <param name="end">End of the computation period.</param>
    public AreaSpilloverObservedComputeResult(Guid areaId,string type,DateTime start, DateTime end)
    {
        this.AreaId = areaId;
        this.Start = start;
        this.End = end;
        // Starts with an empty sequence, not null, so a result built without samples saves nothing
        // rather than hitting the null check.
        this.Samples = Enumerable.Empty<DataSample<double>>();
        this.Type = type;
    }
    
    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="areaId">An Influx area id</param>
    /// <param name="type">The type of computation this result maps to.</param>
    /// <param name="start">Start date of the computation period.</param>
    /// <param name="end">End date of the computation period.</param>
    /// <param name="samples">An enumerable of sample indicating the result of the computation.</param>
    public AreaSpilloverObservedComputeResult(Guid areaId,string type, DateTime start,DateTime end,IEnumerable<DataSample<double>> samples ) : this(areaId,type,start,end)
    {
        // Stores the caller's sequence as given. If it is lazy, it is evaluated when the saver
        // filters it.
        this.Samples = samples;
    }
    
    
    /// <inheritdoc />
    public override string ToString()
    {
        var builder = new StringBuilder();
        builder.Append(nameof(AreaSpilloverObservedComputeResult));
        builder.Append(" { ");
        // PrintMembers returns true only when it wrote members, so the space keeps the output
        // shaped like "Name { members }".
        if (this.PrintMembers(builder))
        {
            builder.Append(' ');
        }

        builder.Append('}');
        return builder.ToString();
    }

    /// <inheritdoc />
    protected override bool PrintMembers(StringBuilder builder)
    {
        // Adds no members, so only the base record's members are printed.
        return base.PrintMembers(builder);
    }

    /// <inheritdoc />
    public override int GetHashCode()
    {
        // The hash comes only from base members, matching Equals, which adds no fields of its own.
        return base.GetHashCode();
    }

    /// <inheritdoc />
    public virtual bool Equals(AreaSpilloverObservedComputeResult? other)
    {
        // Equal when the base members are equal. The reference check is a shortcut for the same
        // instance.
        return ReferenceEquals(this,other) || base.Equals((AreaSpilloverComputeResultBase?)other);
    }

    /// <summary>
    /// Copy constructor.
    /// </summary>
    /// <param name="original">The original instance of <see cref="AreaSpilloverObservedComputeResult"/> to copy.</param>
    protected AreaSpilloverObservedComputeResult(AreaSpilloverObservedComputeResult original) : base(original)
    {
    }
}
