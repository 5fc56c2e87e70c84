// Stand-in for the platform (Lordetro.Em2s.Application.Configurator): the client module names a module registers while it
// is set up, collected per host.
using FendaVia.Em2s;

namespace Lordetro.Em2s.Application.Configurator
{
    /// <summary>Registrations a module makes outside its options.</summary>
    public static partial class ModuleRegistrationMediator
    {
        private static readonly AsyncLocal<ICollection<string>> ClientModuleNames = new();

        /// <summary>Registers the name under which the client loads the module's part; only while the module is set up.</summary>
        public static void RegisterClientModuleName(string name)
            => (ClientModuleNames.Value ?? throw new InvalidOperationException("A client module name is registered while a module is set up."))
                .Add(ValidationHelper.IsNotNull(name, nameof(name)));

        /// <summary>For the host: runs a module's setup, collecting the client module names it registers.</summary>
        public static void CollectClientModuleNames(ICollection<string> names, Action setup)
        {
            var previous = ClientModuleNames.Value;
            ClientModuleNames.Value = names;
            try
            {
                setup();
            }
            finally
            {
                ClientModuleNames.Value = previous;
            }
        }
    }
}
