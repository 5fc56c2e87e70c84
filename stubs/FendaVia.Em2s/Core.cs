// Stand-in for the platform (FendaVia.Em2s core): the members the modules call, written from their callers.
using System.Diagnostics;

namespace FendaVia.Em2s
{
    /// <summary>The platform's service provider: resolves the services the host registered.</summary>
    public partial interface IServiceProvider
    {
        T GetService<T>();
    }

    /// <summary>Argument checks.</summary>
    public static partial class ValidationHelper
    {
        public static T IsNotNull<T>(T value, string name = null)
        {
            if (value is null)
            {
                throw new ArgumentNullException(name ?? "value");
            }

            return value;
        }

        public static IEnumerable<T> AllItemsAreNotNull<T>(IEnumerable<T> items, string name = null)
        {
            IsNotNull(items, name);
            if (items.Any(i => i is null))
            {
                throw new ArgumentException("An item is null.", name ?? "items");
            }

            return items;
        }
    }

    /// <summary>A text resolved from a resource when it is read.</summary>
    public sealed partial class LocalizableString
    {
        private readonly Func<string> resolve;

        private LocalizableString(Func<string> resolve) => this.resolve = resolve;

        public static LocalizableString FromResource(Func<string> resource) => new(resource);

        public static LocalizableString FromResource(Type resourceType, string key) =>
            new(() => (string)resourceType.GetProperty(key, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)?.GetValue(null) ?? key);

        public static LocalizableString FromString(string text) => new(() => text);

        public static explicit operator string(LocalizableString value) => value?.resolve();

        public override string ToString() => this.resolve();
    }

    /// <summary>Sequence helpers the modules call as extensions.</summary>
    public static partial class EnumerableExtensions
    {
        public static IEnumerable<T> AsEnumerable<T>(this T item)
        {
            yield return item;
        }

        public static IEnumerable<TResult> SelectNonNull<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector)
            => items.Select(selector).Where(r => r is not null);

        public static IEnumerable<T> RecursiveSelect<T>(this IEnumerable<T> items, Func<T, IEnumerable<T>> children)
        {
            foreach (T item in items)
            {
                yield return item;
                foreach (T child in RecursiveSelect(children(item) ?? Enumerable.Empty<T>(), children))
                {
                    yield return child;
                }
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }

        public static IEnumerable<TResult> ForEach<T, TResult>(this IEnumerable<T> items, Func<T, TResult> selector) => items.Select(selector).ToList();
    }

    /// <summary>String helpers the modules call as extensions.</summary>
    public static partial class StringExtensions
    {
        /// <summary>Creates the trace source named by the string.</summary>
        public static TraceSource Create(this string name) => new(name);

        public static string FormatCurrentCulture(this string format, params object[] args) => string.Format(System.Globalization.CultureInfo.CurrentCulture, format, args);

        public static string FormatCurrentUICulture(this string format, params object[] args) => string.Format(System.Globalization.CultureInfo.CurrentUICulture, format, args);
    }
}
