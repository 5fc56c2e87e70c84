// Stand-in for the platform (Influx.AspNetCore): what its web services share: the JSON convention marker, request
// checks that answer 400, and the asynchronous file processing that renders a file in the background and keeps it.
using System.Collections.Concurrent;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace Influx.AspNetCore
{
    /// <summary>
    /// Marks a controller whose JSON follows the platform's Newtonsoft.Json conventions. The stand-in host serves every
    /// controller with ASP.NET Core's own JSON formatters (web defaults), which read and write these contracts alike.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class NewtonsoftJsonConventionAttribute : Attribute
    {
    }

    /// <summary>A request that the web service refuses (answered with 400).</summary>
    public partial class WebServiceValidationException : ArgumentException
    {
        public WebServiceValidationException(string message, string parameterName)
            : base(message, parameterName)
        {
        }
    }

    /// <summary>Checks on what a web service receives.</summary>
    public static partial class WebServiceValidationHelper
    {
        public static Guid ParseGuidId(string value, string parameterName)
            => Guid.TryParse(value, out var id) ? id : throw new WebServiceValidationException($"'{value}' is not an identifier.", parameterName);

        public static T IsNotNull<T>(T value, string parameterName)
            => value is null ? throw new WebServiceValidationException($"{parameterName} is required.", parameterName) : value;
    }

    /// <summary>Answers 400 with the message when an action refuses its arguments (an <see cref="ArgumentException"/>).</summary>
    public sealed partial class WebServiceExceptionFilter : IExceptionFilter
    {
        public void OnException(ExceptionContext context)
        {
            if (context.Exception is ArgumentException refused)
            {
                context.Result = new BadRequestObjectResult(new { error = refused.Message });
                context.ExceptionHandled = true;
            }
        }
    }

    /// <summary>A file a processor produced: its name, content type and bytes.</summary>
    public partial class AsyncFileProcessorResult
    {
        public AsyncFileProcessorResult(string fileName, string contentType, byte[] content)
        {
            this.FileName = fileName;
            this.ContentType = contentType;
            this.Content = content;
        }

        public string FileName { get; }

        public string ContentType { get; }

        public byte[] Content { get; }
    }

    /// <summary>The handle of a file being produced in the background.</summary>
    public partial class AsyncFileProcessorTask
    {
        public AsyncFileProcessorTask(Guid id, string name, Task<AsyncFileProcessorResult> task)
        {
            this.Id = id;
            this.Name = name;
            this.Task = task;
        }

        public Guid Id { get; }

        public string Name { get; }

        /// <summary>Running, Completed or Failed.</summary>
        public string Status => this.Task.IsCompletedSuccessfully ? "Completed" : this.Task.IsFaulted || this.Task.IsCanceled ? "Failed" : "Running";

        [JsonIgnore]
        public Task<AsyncFileProcessorResult> Task { get; }
    }

    public partial interface IAsyncFileProcessor
    {
        AsyncFileProcessorTask StartNew(string name, Func<CancellationToken, AsyncFileProcessorResult> processor);
    }

    /// <summary>Runs each processor in the background and keeps its file, by task id, until the process ends.</summary>
    public partial class AsyncFileProcessor : IAsyncFileProcessor
    {
        private readonly ConcurrentDictionary<Guid, AsyncFileProcessorTask> tasks = new();

        public AsyncFileProcessorTask StartNew(string name, Func<CancellationToken, AsyncFileProcessorResult> processor)
        {
            var task = new AsyncFileProcessorTask(Guid.NewGuid(), name, System.Threading.Tasks.Task.Run(() => processor(CancellationToken.None)));
            this.tasks[task.Id] = task;
            return task;
        }

        /// <summary>The task of the id, or null.</summary>
        public AsyncFileProcessorTask Find(Guid id) => this.tasks.TryGetValue(id, out var task) ? task : null;
    }
}
