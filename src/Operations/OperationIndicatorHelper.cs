/*
 * Builds element and operation query criteria for an area and derives network and operation
 * figures from them. GetPolygonsByArea supplies the polygons: a geographic area gives its own, any
 * other area the polygons of its geographic descendants. CreateElementCriteria and
 * CreateOperationCriteria put those polygons into criteria, the latter adding ids of localizable
 * descendants; the Compute methods then narrow the element type or the dates and status, query the
 * context, and sum lengths or count results. CalculateRatio and the format constants turn the
 * numbers into display strings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using FendaVia.Em2s;
using FendaVia.Em2s.Entities;
using FendaVia.Em2s.Extensions;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Entities;
using FendaVia.Influx.Extensions;
using FendaVia.Influx.Indicators;
using FendaVia.Influx.Queries.TimeSeries;
using FendaVia.Influx.Queries.TimeSeries.SubQueries;
using FendaVia.Influx.Operation;
using ElementType = FendaVia.Influx.Operation.ElementType;
using FendaVia.Influx.Operation.InspectionMesures;
using Lordetro.Aquadvanced.Pumping.Server;
using System.Collections.Generic;
using Lordetro.Aquadvanced.Pumping.Server.Models;
using Lordetro.Aquadvanced.Pumping.Server.TimeSeries.Queries;
using Lordetro.Aquadvanced.Pumping.Server.Operations.Queries;
using FendaVia.Influx.Spatial;

namespace FendaVia.Influx.Monitoring.Operations
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Multiple operations should be done")]
    internal class OperationIndicatorHelper
    {
        #region Format

        /// <summary>
        /// Composite format strings: N0 shows a number with no decimals, N2 with two; the percent
        /// and length formats append " %" and " km" to the two-decimal value.
        /// </summary>
        internal const string NumberOfOperationsFormat = "{0:N0}";
        internal const string RatioFormat = "{0:N2}";
        internal const string PercentFormat = "{0:N2} %";
        internal const string LengthFormat = "{0:N2} km";

        #endregion

        #region Operations

        /// <summary>
        /// The area's polygons are added to the criteria twice: once inside CreateElementCriteria
        /// and again here.
        /// </summary>
        internal static decimal ComputeLengthOfTheNetwork(IArea instance, IIndicatorComputeContext context)
        {
            #region Compute polygons

            var areas = GetPolygonsByArea(instance, context);

            #endregion

            var criteria = CreateElementCriteria(instance, context);
            // Restricting the type to links, then filtering the results with OfType<Link>, makes
            // every summed element a Link; with no matching links the sum is 0.
            criteria.ElementType = ElementType.Link;
            areas.ForEach(criteria.Areas.Add);

            var links = context.GetElements(criteria).OfType<Link>();

            return links.Sum(x => x.Length);
        }

        internal static decimal ComputeTotalInletsOfTheNetwork(IArea instance, IIndicatorComputeContext context)
        {
            #region Compute polygons

            var areas = GetPolygonsByArea(instance, context);

            #endregion

            var criteria = CreateElementCriteria(instance, context);
            criteria.ElementType = ElementType.Inlet;
            areas.ForEach(criteria.Areas.Add);

            // The result counts the elements the query returns, not their lengths; an area with no
            // polygons still gets a query, just without area filters.
            return  context.GetElements(criteria).Length;
        }              

        /// <summary>
        /// Selects finished operations by planning date, from fromDate to toDate, and sums their
        /// Length; with no matches the sum is 0.
        /// </summary>
        internal static double ComputeLengthOfDoneOperationsByArea(IArea instance, IIndicatorComputeContext context, DateTime fromDate, DateTime toDate, TaskType? operationType = null)
        {
            var criteria = CreateOperationCriteria(instance, context, operationType);
            criteria.FromPlanningDate = fromDate;
            criteria.ToPlaningDate = toDate;
            // The status filter is the enum member's name as text, so it matches only operations
            // stored with that exact string.
            criteria.Status = PerformanceStatus.Finished.ToString();

            return context.GetOperations(criteria).Sum(o => o.Length);
        }

        /// <summary>
        /// Differs from the planning-date variant by filtering on the done date and optionally on
        /// an inspection category; a null category is passed into the criteria unchanged.
        /// </summary>
        internal static double ComputeLengthOfCompletedOperationsByArea(IArea instance, IIndicatorComputeContext context, DateTime fromDate, DateTime toDate, TaskType? operationType = null, InspectionCategory? inspectionCategory = null)
        {
            var criteria = CreateOperationCriteria(instance, context, operationType);
            criteria.FromDoneDate = fromDate;
            criteria.ToDoneDate = toDate;
            criteria.InspectionCategory = inspectionCategory;
            criteria.Status = PerformanceStatus.Finished.ToString();

            return context.GetOperations(criteria).Sum(o => o.Length);
        }

        #endregion

        #region Criterias

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Validated")]
        internal static ElementCriteria CreateElementCriteria(IArea instance, IIndicatorComputeContext context)
        {
            var criteria = new ElementCriteria();          

            // The criteria start with the area's polygons; callers then set the element type on
            // the returned object.
            GetPolygonsByArea(instance, context).ToList().ForEach(x =>
            {
                criteria.Areas.Add(x);
            });

            return criteria;
        }

        /// <summary>
        /// Only a geographic area uses its own polygon; any other area collects the polygons of its
        /// geographic descendants in the default hierarchy. Null polygons are skipped, so the list
        /// can be empty.
        /// </summary>
        internal static IEnumerable<Polygon> GetPolygonsByArea(IArea area, IIndicatorComputeContext context)
        {
            #region Collect ids

            var polygons = new List<Polygon>();
            if (area is IGeographicArea)
            {
                var localArea = (IGeographicArea)area;

                if (localArea.Polygon != null)
                {
                    polygons.Add(localArea.Polygon);
                }
            }
            else
            {
                var descendants = context.GetDescendantsUsingDefaultHierarchy<IGeographicArea>(area);
                foreach (var descendant in descendants)
                {
                    if (descendant.Polygon != null)
                    {
                        polygons.Add(descendant.Polygon);
                    }
                }
            }

            #endregion

            return polygons;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:ValidateArgumentsOfPublicMethods", Justification = "Validated")]
        internal static OperationCriteria CreateOperationCriteria(IArea instance, IIndicatorComputeContext context, TaskType? operationType = null, InspectionCategory? inspectionCategory = null, bool onlyActuators = false)
        {
            var criteria = new OperationCriteria()
            {
                Type = operationType,
                InspectionCategory = inspectionCategory
            };

            #region Collect ids

            // Every localizable descendant of the area in the default hierarchy contributes its
            // id, converted to a string, to the criteria.
            var ids = context.GetDescendantsUsingDefaultHierarchy<ILocalizableEntity>(instance).Select(x => x.Id).ToList();
            criteria.EntitiesId.AddRange(ids.Select(x => x.ToString()));

            #endregion

            #region Insert polygons

            // With onlyActuators set, no polygons are added, so operations are selected by entity
            // ids alone; otherwise the same polygon rule as GetPolygonsByArea is applied inline.
            if (!onlyActuators)
            {
                if (instance is IGeographicArea)
                {
                    var localInstance = (IGeographicArea)instance;

                    if (localInstance.Polygon != null)
                    {
                        criteria.Areas.Add(localInstance.Polygon);
                    }
                }
                else
                {
                    var descendants = context.GetDescendantsUsingDefaultHierarchy<IGeographicArea>(instance);
                    foreach (var descendant in descendants)
                    {
                        if (descendant.Polygon != null)
                        {
                            criteria.Areas.Add(descendant.Polygon);
                        }
                    }
                }
            }
           
            #endregion

            return criteria;
        }

        #endregion

        #region Utilities

        /// <summary>
        /// When either value is 0, returns the two numbers rounded as "a/b", e.g. (0, 12) gives
        /// "0/12". Otherwise returns the quotient with two decimals, or times 100 with " %" when
        /// percent is set: (3, 4, true) gives "75.00 %", with separators following the current
        /// culture.
        /// </summary>
        internal static string CalculateRatio(double dividend, double divider, bool percent = false)
        {
            string resultValue = null;
            if(dividend == 0 || divider == 0)
            {
                resultValue = string.Format("{0:N0}/{1:N0}", Math.Round(dividend), Math.Round(divider));
            }
            else
            {
                resultValue = percent ?
                    string.Format(OperationIndicatorHelper.PercentFormat, (dividend / divider) * 100) :
                    string.Format(OperationIndicatorHelper.RatioFormat, (dividend / divider));
            }
            return resultValue;
        }

        #endregion
    }
}
