/*
 * Exposes the api/sandre HTTP endpoints: listing scenarios, exporting a scenario report as a
 * zipped XML file, reading, creating and deleting structure events, checking event conflicts,
 * listing measuring points, and reading and updating series locks. Most actions check their input,
 * pass it to the Sandre manager as a context object and map the result to a client type with
 * ToClient. The export path works differently. It writes the request's comments onto the
 * scenario's structures and builds a file name. It then hands a callback to the async file
 * processor, and that callback serializes the scenario and zips the XML.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Influx.AspNetCore;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using FendaVia.Em2s;
using FendaVia.Em2s.TimeSeries;
using FendaVia.Influx.Client;
using FendaVia.Influx.Execution;
using FendaVia.Influx.Hierarchies;
using FendaVia.Influx.Monitoring.Dto.Load;
using Structure = FendaVia.Influx.Monitoring.Sandre.Structure;
using Lordetro.Aquadvanced.PumpAndEnergyMonitoring.Shared;

namespace FendaVia.Influx.Monitoring.Sandre
{
    [Route("api/sandre")]
    [NewtonsoftJsonConvention]
    [ApiExplorerSettings(GroupName = "UrbanDrainage")]
    public class SandreController : ControllerBase
    {
        private static readonly TraceSource TraceSource = Consts.CreateTraceSource();
        private readonly IHierarchyService hierarchyService;
        private readonly IExecutionEntityStore entityStore;
        private readonly IAsyncFileProcessor asyncFileProcessor;
        private readonly ITimeService timeService;
        private readonly ITimeSeriesDataContainerManager dataContainerManager;
        private readonly IDataSamplesCommentManager dataSamplesCommentManager;
        private readonly ISandreManager sandreManager;

        public SandreController(IHierarchyService hierarchyService, IExecutionEntityStore executionEntityStore,
            IAsyncFileProcessor asyncFileProcessor, ITimeService timeService, ISandreManager sandreManager)
        {
            // The Sandre manager is not checked here, unlike the four services above.
            ValidationHelper.IsNotNull(hierarchyService);
            ValidationHelper.IsNotNull(executionEntityStore);
            ValidationHelper.IsNotNull(asyncFileProcessor);
            ValidationHelper.IsNotNull(timeService);

            this.hierarchyService = hierarchyService;
            this.entityStore = executionEntityStore;
            this.asyncFileProcessor = asyncFileProcessor;
            this.timeService = timeService;
            // These two services are taken from the entity store once per controller instance.
            // Only the report serializer in DownloadReport uses them.
            this.dataContainerManager = executionEntityStore.GetService<ITimeSeriesDataContainerManager>();
            this.dataSamplesCommentManager = executionEntityStore.GetService<IDataSamplesCommentManager>();
            this.sandreManager = sandreManager;
        }

        [HttpGet]
        [Route("scenarios")]
        public ClientScenario[] GetScenarios(string entityId)
        {
            // A blank or missing entityId becomes a null id and is passed on as such. A non-blank
            // value that does not parse as a Guid fails in ParseGuidId.
            Guid? id = null;
            if (!string.IsNullOrWhiteSpace(entityId))
            {
                id = WebServiceValidationHelper.ParseGuidId(entityId, nameof(entityId));
            }

            return hierarchyService.GetDescendantsUsingDefaultHierarchy<Scenario>(id).Select(report => new ClientScenario(report)).ToArray();
        }

        [HttpPost]
        [Route("report/download")]
        public AsyncFileProcessorTask DownloadReport([FromBody] SandreQuery query)
        {
            WebServiceValidationHelper.IsNotNull(query, nameof(query));

            // The request must carry an Id. The ! only silences the compiler's null warning, and
            // .Value throws if Id has no value.
            Scenario scenario = entityStore.GetEntity<Scenario>(query.Id!.Value);

            DateTime start = query.StartTime;
            DateTime end = query.EndTime;

            // Comments are written onto the loaded structures before serialization so the
            // serializer sees them; codes that match no structure are logged and skipped, not
            // rejected. Those of an earlier request are cleared first: an export holds its own request's only.
            scenario.Structures.ToList().ForEach(str => str.Comment = null);
            if (query.Comments != null)
            {
                foreach (var structureComment in query.Comments)
                {
                    // SingleOrDefault throws if two structures share the same code, so structure
                    // codes must be unique within a scenario.
                    var structure = scenario.Structures.SingleOrDefault(str => str.Code == structureComment.Code);
                    if (structure == null)
                    {
                        TraceSource.TraceWarning($"Unknow structure code : {structureComment.Code} ");
                    }
                    else
                    {
                        structure.Comment = structureComment.Comment;
                    }
                }
            }

            // ddMMyyyy writes each date as eight digits with no separators, so the name is the
            // issuer code, then the start block, then the end block, joined by dashes. If Issuer
            // is null, the interpolation leaves the first part empty and the name begins with a
            // dash.
            string fileNameWithoutExt = $"{scenario.Issuer?.Code}-{query.StartTime.ToString("ddMMyyyy")}" +
                                        $"-{query.EndTime.ToString("ddMMyyyy")}";

            // When the scenario has exactly one structure, that structure's code is added as a
            // fourth part of the name. With zero or several structures, the three-part name is
            // kept.
            if (scenario.Structures.Count == 1)
            {
                var structure = scenario.Structures[0];
                fileNameWithoutExt =
                    $"{scenario.Issuer?.Code}-{query.StartTime.ToString("ddMMyyyy")}" +
                    $"-{query.EndTime.ToString("ddMMyyyy")}" +
                    $"-{structure.Code}";
            }

            // The zip file and the XML entry inside it share the same base name.
            string zipFileName = fileNameWithoutExt + ".zip";
            string xmlFileName = fileNameWithoutExt + ".xml";

            // The task handle is returned to the caller at once. The callback reads the scenario,
            // the dates and the comments written above, so they must already be set on the
            // structures before this call.
            return this.asyncFileProcessor.StartNew(
                "Rendering sandre report " + zipFileName,
                (cancellationToken) =>
                {
                    // Finality and the two dates come from the request. The remaining arguments
                    // are the controller's services, which the serializer uses to read series data
                    // and sample comments.
                    SandreSerializer serializer = new SandreSerializer(scenario, query.Finality, start, end,
                        this.timeService, this.entityStore, this.hierarchyService, this.dataContainerManager, this.dataSamplesCommentManager);
                    byte[] xmlBytes = serializer.Serialize();

                    byte[] zipBytes;
                    // The archive is built over a fresh in-memory stream, so nothing is written to
                    // disk.
                    using (InfluxZipArchive zipArchive =
                        ZipHelper.CreateInfluxZipArchive(new MemoryStream()))
                    {
                        zipArchive.AddEntryToStreamInfluxZipArchive(xmlFileName, xmlBytes);
                        // The bytes are taken inside the using block, and the result is a
                        // single-entry zip.
                        zipBytes = zipArchive.DisposeInfluxZipArchiveAndGetContent();
                    }

                    return new AsyncFileProcessorResult(zipFileName, "application/zip", zipBytes);
                });
        }

        [HttpGet]
        [Route("structure-events-fields")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public ActionResult<DataTable> GetStructureEventsFields()
        {
            // The field table is built without any request input, so this call has no parameters.
            return Ok(ClientStructureEvent.GetDatatable());
        }

        [HttpGet]
        [Route("structure-events")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public ActionResult<ClientStructureEvents> GetStructureEvents([FromQuery] GetStructureEventsQuery query)
        {
            // Only EntityId is checked for null. The next line then requires End to be after
            // Start.
            ValidationHelper.IsNotNull(query?.EntityId);
            ValidationHelper.IsAfter(query.End, query.Start);

            var structureEvents = sandreManager.GetStructureEvents(new StructureEventsContext
            {
                Start = query.Start,
                End = query.End,
                EntityId = query.EntityId
            });

            // The manager's events are turned into their client shape before the 200 response.
            return Ok(structureEvents.ToClient());
        }

        [HttpDelete]
        [Route("structure-events")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public void DeleteStructureEvent([FromBody] DeleteStructureEventQuery query)
        {
            // The series id and the date are forwarded as they arrive. The date selects which
            // event of that series is removed.
            sandreManager.DeleteStructureEvent(query.EventTimeSeriesId, query.Date);
        }

        [HttpPost]
        [Route("structure-events")]
        [ProducesResponseType(201)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public async Task<ActionResult> CreateStructureEvents([FromBody] CreateStructureEventQuery query)
        {
            // Only the time range is checked here. The series ids, incident type and comments are
            // passed to the manager as they are.
            ValidationHelper.IsAfter(query.End, query.Start);

            await sandreManager.CreateStructureEventsAsync(new CreateStructureEventContext
            {
                Start = query.Start,
                End = query.End,
                EventSeriesIds = query.EventSeriesIds,
                IncidentType = query.IncidentType,
                Comments = query.Comments
            });

            // This returns 201 with no body, matching the declared response type.
            return Created();
        }

        [HttpGet]
        [Route("structure-events-conflicts")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public ActionResult<ClientStructureEventConflicts> GetStructureEventsConflics(
            [FromQuery] StructureEventConflictQuery query)
        {
            ValidationHelper.IsAfter(query.End, query.Start);

            var canAddStructureEventResult = sandreManager.CanAddStructureEvents(
                new CanAddStructureEventContext(query.Start, query.End, query.EventSeriesIds ?? new List<Guid> { }));

            return Ok(canAddStructureEventResult.ToClient());
        }

        [HttpGet]
        [Route("measuring-point")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(500)]
        public ActionResult<ClientMeasuringPoints> GetMeasuringPoints([FromQuery] GetMeasuringPointQuery query)
        {
            // The entity id is forwarded without a check. Any handling of a missing id belongs to
            // the manager.
            List<MeasuringPoint> measuringPoints = this.sandreManager.GetMeasuringPoints(query.EntityId);

            return Ok(measuringPoints.ToClient());
        }

        [HttpPost]
        [Route("series/lock")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public async Task<ActionResult> UpdateLockSeriesAsync([FromBody] LockSeriesUpdateRequest request)
        {
            WebServiceValidationHelper.IsNotNull(request, nameof(request));
            WebServiceValidationHelper.IsNotNull(request.SeriesId, nameof(request.SeriesId));

            // Passing RequestAborted lets the manager stop the lock update if the client
            // disconnects.
            await this.sandreManager.LockSeriesAsync(request, HttpContext.RequestAborted);

            return Ok();
        }

        [HttpGet]
        [Route("scenario/{scenarioId}/lock")]
        [ProducesResponseType(200)]
        [ProducesResponseType(500)]
        public Task<LockInformation> GetLockSeries(Guid scenarioId)
        {
            // The manager's task is returned directly without an await. The client receives its
            // LockInformation as the response body.
            return this.sandreManager.GetLockSeriesAsync(scenarioId, HttpContext.RequestAborted);
        }
    }
}
