// Stand-in for the platform (FendaVia.Em2s): the service registry behind every GetService<T>() the modules call.
namespace FendaVia.Em2s
{
    /// <summary>Services by type, registered by the host and the modules.</summary>
    public partial class PlatformServiceProvider : IServiceProvider
    {
        private readonly Dictionary<Type, Func<object>> services = new();

        public void Register<T>(T instance) => this.services[typeof(T)] = () => instance;

        public void Register<T>(Func<T> factory) => this.services[typeof(T)] = () => factory();

        public bool IsRegistered(Type type) => this.services.ContainsKey(type);

        public T GetService<T>() => this.services.TryGetValue(typeof(T), out var factory) ? (T)factory() : default;
    }
}
