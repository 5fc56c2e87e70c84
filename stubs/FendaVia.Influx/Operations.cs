// Stand-in for the platform (FendaVia.Influx.Operation, FendaVia.Influx.Spatial): the network elements and the
// operations given in the configuration, located by points and area polygons, and the query that selects them.
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Spatial
{
    /// <summary>A point of the plane.</summary>
    public partial class Point
    {
        public double X { get; set; }

        public double Y { get; set; }
    }

    /// <summary>A polygon: its vertices in order.</summary>
    public partial class Polygon : List<Point>
    {
        /// <summary>Whether the point lies inside the polygon (even-odd rule).</summary>
        public bool Encloses(Point point)
        {
            bool inside = false;
            for (int i = 0, j = this.Count - 1; i < this.Count; j = i++)
            {
                if ((this[i].Y > point.Y) != (this[j].Y > point.Y)
                    && point.X < ((this[j].X - this[i].X) * (point.Y - this[i].Y) / (this[j].Y - this[i].Y)) + this[i].X)
                {
                    inside = !inside;
                }
            }

            return inside;
        }
    }
}

namespace FendaVia.Influx.Entities
{
    /// <summary>An area with an outline.</summary>
    public interface IGeographicArea : IArea
    {
        Polygon Polygon { get; }
    }

    /// <summary>An entity placed in the network, on which operations can be done.</summary>
    public interface ILocalizableEntity : IEntityBase
    {
    }

    public partial class Catchment : IGeographicArea
    {
        public Polygon Polygon { get; set; }
    }

    public partial class PlantEntity : ILocalizableEntity
    {
    }
}

namespace FendaVia.Influx.Operation
{
    public enum TaskType
    {
        Cleaning,
        Inspection,
        Other,
    }

    public enum InspectionCategory
    {
        Corrective,
        Preventive,
        Other,
    }

    public enum PerformanceStatus
    {
        Planned,
        InProgress,
        Finished,
    }

    public enum ElementType
    {
        Link,
        Inlet,
        Inlets = Inlet,
    }

    /// <summary>An element of the network: its id in the asset register, its kind and where it lies.</summary>
    public partial class Element
    {
        public string ExternalId { get; set; }

        public ElementType ElementType { get; set; }

        public Point Location { get; set; }
    }

    /// <summary>A pipe segment and its length in metres.</summary>
    public partial class Link : Element
    {
        public Link() => this.ElementType = ElementType.Link;

        public decimal Length { get; set; }
    }

    /// <summary>
    /// An operation planned or done on a network element (<see cref="ElementId"/> is the element's ExternalId) or on an
    /// entity (the entity's id), with the length of network it covers in metres.
    /// </summary>
    public partial class Operation
    {
        public string ElementId { get; set; }

        public TaskType Type { get; set; }

        public InspectionCategory? InspectionCategory { get; set; }

        public PerformanceStatus Status { get; set; }

        public DateTime? PlanningDate { get; set; }

        public DateTime? DoneDate { get; set; }

        public double Length { get; set; }

        /// <summary>The day it was done, else the day it is planned for.</summary>
        public DateTime Date => this.DoneDate ?? this.PlanningDate ?? default;
    }

    /// <summary>What operations to select; a field left null selects on nothing.</summary>
    public partial class OperationCriteria
    {
        public TaskType? Type { get; set; }

        public InspectionCategory? InspectionCategory { get; set; }

        /// <summary>Ids of the entities whose operations are selected.</summary>
        public List<string> EntitiesId { get; } = new();

        /// <summary>Areas whose elements' operations are selected.</summary>
        public List<Polygon> Areas { get; } = new();

        public DateTime? FromDoneDate { get; set; }

        public DateTime? ToDoneDate { get; set; }

        public DateTime? FromPlanningDate { get; set; }

        public DateTime? ToPlaningDate { get; set; }

        /// <summary>A <see cref="PerformanceStatus"/> name.</summary>
        public string Status { get; set; }
    }

    /// <summary>What elements to select: those of the type lying in the areas.</summary>
    public partial class ElementCriteria
    {
        public List<Polygon> Areas { get; } = new();

        public ElementType? ElementType { get; set; }
    }

    /// <summary>The operations query over the elements and operations of the configuration.</summary>
    public static partial class OperationQueries
    {
        /// <summary>
        /// The operations of the criteria's type, category and status, whose done and planning dates lie in the given
        /// [from, to) ranges, done on one of the entities or on an element lying in one of the areas.
        /// </summary>
        public static Operation[] GetOperations(this IIndicatorComputeContext context, OperationCriteria criteria)
        {
            var elements = context.EntityStore.GetEntities<Element>().ToList();
            return context.EntityStore.GetEntities<Operation>().Where(o =>
                    (criteria.Type is null || o.Type == criteria.Type)
                    && (criteria.InspectionCategory is null || o.InspectionCategory == criteria.InspectionCategory)
                    && (criteria.Status is null || o.Status.ToString() == criteria.Status)
                    && Within(o.DoneDate, criteria.FromDoneDate, criteria.ToDoneDate)
                    && Within(o.PlanningDate, criteria.FromPlanningDate, criteria.ToPlaningDate)
                    && (criteria.EntitiesId.Contains(o.ElementId, StringComparer.OrdinalIgnoreCase) || elements.Any(e => e.ExternalId == o.ElementId && InAreas(e, criteria.Areas))))
                .ToArray();
        }

        /// <summary>The elements of the criteria's type lying in one of its areas.</summary>
        public static Element[] GetElements(this IIndicatorComputeContext context, ElementCriteria criteria)
            => context.EntityStore.GetEntities<Element>().Where(e => (criteria.ElementType is null || e.ElementType == criteria.ElementType) && InAreas(e, criteria.Areas)).ToArray();

        private static bool InAreas(Element element, IEnumerable<Polygon> areas) => element.Location is not null && areas.Any(a => a.Encloses(element.Location));

        /// <summary>With a bound given, the date must be known and lie in [from, to).</summary>
        private static bool Within(DateTime? date, DateTime? from, DateTime? to) => (from is null || date >= from) && (to is null || date < to);
    }
}

namespace FendaVia.Influx.Client
{
    public partial class TableRow
    {
        /// <summary>Adds each value with its text in the format (for example "{0:N2} km").</summary>
        public TableRow AddValuesWithFormat(string format, params double?[] values)
        {
            foreach (var value in values)
            {
                this.Cells.Add((value, Entities.StandardQuantities.None, string.Format(System.Globalization.CultureInfo.CurrentCulture, format, value)));
            }

            return this;
        }

        /// <summary>Adds a cell holding only text.</summary>
        public TableRow AddText(string text)
        {
            this.Cells.Add((null, Entities.StandardQuantities.None, text));
            return this;
        }
    }
}

namespace FendaVia.Influx.Indicators
{
    using FendaVia.Em2s;
    using FendaVia.Influx.Entities;

    public partial class ScalarIndicator
    {
        /// <summary>The same as <c>Create(name, description, nativeStandardQuantities, computationMethod)</c>, for callers naming the computation <c>calculation</c>.</summary>
        public static ScalarIndicator Create<T>(string name, LocalizableString description, Func<T, IIndicatorComputeContext, Task<IEnumerable<DataSample<double>>>> calculation, StandardQuantities nativeStandardQuantities = StandardQuantities.None)
            => Create(name, description, nativeStandardQuantities, calculation);
    }
}
