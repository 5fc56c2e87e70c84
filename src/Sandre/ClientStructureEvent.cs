/*
 * Describes one event on a structure as a row record and supplies the grid layout that displays
 * such rows. GetDatatable returns a new DataTable whose five columns refer to this record's
 * properties by name: a status icon, the short structure name, the start date and time, the event
 * text and the comment. Id and TimeSeriesId are carried on each row but get no column.
 */
using System;
using FendaVia.Influx.Client;
using FendaVia.Em2s.Core.Common.Aquadvanced.Infrastructure.Sandre;

namespace FendaVia.Influx.Monitoring.Sandre
{
    public record ClientStructureEvent
    {
        public int Id { get; init; }
        public string? StructureName { get; init; }
        public string? StructureFullName { get; init; }
        public DateTime Start { get; init; }
        public string? Event { get; init; }
        public string? Comment { get; init; }
        public string? Status { get; init; }
        /// <summary>
        /// StatusIconClass, StatusIconColor and StatusIconTooltip are referenced in GetDatatable by
        /// string literals rather than nameof, so renaming any of them needs the matching literal
        /// changed too.
        /// </summary>
        public string? StatusIconClass { get; init; }
        public string? StatusIconColor { get; init; }
        public string? StatusIconTooltip { get; init; }

        /// <summary>
        /// Identifier of the event series related to eventsource.
        /// </summary>
        public Guid TimeSeriesId { get; init; }

        /// <summary>
        /// Builds a fresh table with new column objects on each call, so changing one result leaves
        /// later ones untouched. The structure column shows StructureName and uses
        /// StructureFullName as its tooltip, and the date column's header reads Date while its
        /// tooltip reads Start.
        /// </summary>
        public static DataTable GetDatatable() =>
            new()
            {
                Columns =
                {
                    new DatatableIconColumn()
                        .WithIconFields("StatusIconClass", "StatusIconColor")
                        .WithType(DatatableColumnType.Icon)
                        .WithField(nameof(Status))
                        .WithHeaderName(SandreResource.Status)
                        .WithHeaderTooltip(SandreResource.Status)
                        .WithTooltipField("StatusIconTooltip"),
                    new DatatableColumn()
                        .WithType(DatatableColumnType.Text)
                        .WithField(nameof(StructureName))
                        .WithHeaderName(SandreResource.Structure)
                        .WithHeaderTooltip(SandreResource.Structure)
                        .WithTooltipField(nameof(StructureFullName)),
                    new DatatableDateColumn()
                        .WithDateFormat(DatatableDateFormat.DateTime)
                        .WithType(DatatableColumnType.Date)
                        .WithField(nameof(Start))
                        .WithHeaderName(SandreResource.Date)
                        .WithHeaderTooltip(SandreResource.Start),
                    new DatatableColumn()
                        .WithType(DatatableColumnType.Text)
                        .WithField(nameof(Event))
                        .WithHeaderName(SandreResource.Event)
                        .WithHeaderTooltip(SandreResource.Event),
                    new DatatableColumn()
                        .WithType(DatatableColumnType.Text)
                        .WithField(nameof(Comment))
                        .WithHeaderName(SandreResource.Comment)
                        .WithHeaderTooltip(SandreResource.Comment)
                 }
            };

    }
}
