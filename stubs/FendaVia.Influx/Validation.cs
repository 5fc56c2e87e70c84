// Stand-in for the platform (FendaVia.Em2s, FendaVia.Em2s.Configuration, FendaVia.Influx): validation of entities and of a
// configuration version, objects that validate themselves, and the save and validation hooks of entities.
using FendaVia.Em2s;
using FendaVia.Em2s.Configuration;
using FendaVia.Influx.Execution;

namespace FendaVia.Em2s
{
    public partial interface IObjectValidationContext
    {
        void AddError(ObjectValidationError error);
    }
}

namespace FendaVia.Em2s.Configuration
{
    public enum ObjectValidationErrorType
    {
        Error,
        Warning,
        InvalidProperty,
        Info,
        DataBaseError,
        Content,
    }

    public partial class ObjectValidationError
    {
        public ObjectValidationError(ObjectValidationErrorType type, string message)
        {
            this.Type = type;
            this.Message = message;
        }

        public ObjectValidationErrorType Type { get; }

        public string Message { get; }

        public override string ToString() => $"{this.Type}: {this.Message}";
    }

    /// <summary>Validation of an object in the configuration version it belongs to.</summary>
    public partial interface IConfigurationVersionObjectValidationContext : IObjectValidationContext
    {
        IExecutionEntityStore EntityStore { get; }
    }

    /// <summary>An object that validates itself.</summary>
    public partial interface IContextualValidatableObject
    {
        void Validate(IObjectValidationContext context);
    }

    public partial interface IConfigurationVersionValidationContext
    {
        IExecutionEntityStore EntityStore { get; }

        void AddError(string message);
    }

    /// <summary>Validates a whole configuration version.</summary>
    public partial interface IConfigurationVersionValidator
    {
        void Validate(IConfigurationVersionValidationContext context);
    }

    /// <summary>The stand-in validation context: collects the errors.</summary>
    public partial class ValidationContext : IConfigurationVersionObjectValidationContext, IConfigurationVersionValidationContext
    {
        public ValidationContext(IExecutionEntityStore store) => this.EntityStore = store;

        public IExecutionEntityStore EntityStore { get; }

        public List<ObjectValidationError> Errors { get; } = new();

        public void AddError(ObjectValidationError error) => this.Errors.Add(error);

        public void AddError(string message) => this.Errors.Add(new ObjectValidationError(ObjectValidationErrorType.Error, message));
    }
}

namespace FendaVia.Influx
{
    /// <summary>An object that validates itself and returns its errors.</summary>
    public partial interface IValidatableObject
    {
        IEnumerable<ObjectValidationError> Validate();
    }
}

namespace FendaVia.Influx.Entities
{
    public partial class InfluxEntity
    {
        /// <summary>Runs the entity's validation as the platform does when a configuration version is checked.</summary>
        public void RunValidation(ValidationContext context)
        {
            this.OnValidate((IObjectValidationContext)context);
            this.OnValidate((IConfigurationVersionObjectValidationContext)context);
        }

        /// <summary>Runs the entity's own save step as the platform does when the entity is saved.</summary>
        public void RunSave(IInfluxEntitySaveChangesContext context) => this.OnSaveInfluxEntity(context);

        protected virtual void OnValidate(IObjectValidationContext context)
        {
        }

        protected virtual void OnValidate(IConfigurationVersionObjectValidationContext context)
        {
        }

        protected virtual void OnSaveInfluxEntity(IInfluxEntitySaveChangesContext context)
        {
        }
    }
}
