using FendaVia.Em2s.Configuration;
using FendaVia.Influx;

namespace Monitoring.Host;

public static partial class Commands
{
    /// <summary>
    /// The objects of the configuration version that validate themselves in it (not entities: objects that entities and
    /// their attached properties hold, such as list items).
    /// </summary>
    [HostStep("validate")]
    private static IEnumerable<string> ValidateVersionObjects(PlatformHost host)
    {
        foreach (var validatable in host.Store.Reachable<IConfigurationVersionValidatableObject>())
        {
            var context = new ValidationContext(host.Store);
            validatable.Validate(context);
            var name = validatable.GetType().GetProperty("Name")?.GetValue(validatable);
            foreach (var error in context.Errors)
            {
                yield return $"{validatable.GetType().Name} {name}: {error}";
            }
        }
    }

    /// <summary>
    /// The objects the entities hold (list items such as a structure's wastes, members of attached properties) that
    /// validate themselves and return their errors.
    /// </summary>
    [HostStep("validate")]
    private static IEnumerable<string> ValidateHeldValidatableObjects(PlatformHost host)
    {
        foreach (var validatable in host.Store.Reachable<IValidatableObject>())
        {
            foreach (var error in validatable.Validate())
            {
                yield return $"{validatable.GetType().Name}: {error}";
            }
        }
    }
}
