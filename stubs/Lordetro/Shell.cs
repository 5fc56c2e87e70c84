// Stand-in for the platform (Lordetro.Em2s.Application.Shell, .Menu, .Web.API.Abstractions.Menu): the shell feature a
// module registers its menu providers with, and the menu items a provider builds for a profile.
using FendaVia.Em2s;
using FendaVia.Em2s.Runtime;

namespace Lordetro.Em2s.Application.Shell
{
    /// <summary>What a module registers for the shell (the application's frame and menus).</summary>
    public partial class ShellOptions
    {
        public Menu.MenusOptions Menus { get; } = new();

        public ShellOptions ConfigureMenus(Action<Menu.MenusOptions> configure)
        {
            configure(this.Menus);
            return this;
        }
    }

    public static partial class ShellFeatureExtensions
    {
        public static RuntimeFeatures Shell(this RuntimeFeatures features, Action<ShellOptions> configure)
        {
            configure(features.ShellOptions);
            return features;
        }
    }
}

namespace Lordetro.Em2s.Application.Menu
{
    /// <summary>The menu providers a module registers.</summary>
    public partial class MenusOptions
    {
        public List<Type> MenuProviders { get; } = new();

        public MenusOptions RegisterMenuProvider<T>()
        {
            this.MenuProviders.Add(typeof(T));
            return this;
        }
    }
}

namespace FendaVia.Em2s.Runtime
{
    public partial class RuntimeFeatures
    {
        public Lordetro.Em2s.Application.Shell.ShellOptions ShellOptions { get; } = new();
    }
}

namespace Lordetro.Em2s.Application.Web.API.Abstractions.Menu
{
    public enum MenuCategory
    {
        First,
        Second,
        Third,
    }

    /// <summary>The labels of the platform's menu entries.</summary>
    public static partial class MenuResources
    {
        public static string SANDRE_EXPORT => "Sandre export";

        public static string SANDRE_STRUCTURE_EVENTS => "Sandre structure events";
    }

    /// <summary>What menu items are built for: the permissions of the user's profile.</summary>
    public partial class MenuItemBuildContext
    {
        public MenuItemBuildContext(IEnumerable<string> profilePermissions) => this.ProfilePermissions = profilePermissions.ToHashSet();

        public IReadOnlySet<string> ProfilePermissions { get; }
    }

    /// <summary>A menu entry: its label, category, icon and the permissions a profile needs to see it.</summary>
    public abstract partial class MenuItemBase
    {
        protected MenuItemBase(LocalizableString label, MenuCategory category)
        {
            this.Label = label;
            this.Category = category;
        }

        public LocalizableString Label { get; }

        public MenuCategory Category { get; }

        public string IconCssClass { get; protected set; }

        public List<string> Permissions { get; } = new();

        public bool IsVisibleTo(MenuItemBuildContext context) => this.Permissions.All(context.ProfilePermissions.Contains);
    }

    /// <summary>A menu entry that opens a route of the client.</summary>
    public partial class MenuItemRouterLink : MenuItemBase
    {
        private MenuItemRouterLink(LocalizableString label, MenuCategory category)
            : base(label, category)
        {
        }

        public string RouterLink { get; private set; }

        public static MenuItemRouterLink Create(LocalizableString localizableLabel, MenuItemBuildContext menuItemBuildContext, MenuCategory menuCategory) => new(localizableLabel, menuCategory);

        public MenuItemRouterLink WithRouterLink(string routerLink)
        {
            this.RouterLink = routerLink;
            return this;
        }

        public MenuItemRouterLink WithIconCssClass(string iconCssClass)
        {
            this.IconCssClass = iconCssClass;
            return this;
        }

        public MenuItemRouterLink WithProfilesPermissions(params string[] permissions)
        {
            this.Permissions.AddRange(permissions);
            return this;
        }

        public override string ToString() => $"{(string)this.Label} -> {this.RouterLink} ({this.Category}, {this.IconCssClass}; needs {string.Join(", ", this.Permissions)})";
    }

    /// <summary>Builds menu items; the shell shows those the profile may see.</summary>
    public abstract partial class MenuProvider
    {
        protected MenuProvider(System.IServiceProvider serviceProvider) => this.ServiceProvider = serviceProvider;

        protected System.IServiceProvider ServiceProvider { get; }

        /// <summary>The items the provider builds that the context's profile has every permission for.</summary>
        public async Task<IReadOnlyList<MenuItemBase>> GetVisibleMenuItemsAsync(MenuItemBuildContext context)
            => (await this.GetMenuItemsAsync(context)).Where(i => i.IsVisibleTo(context)).ToList();

        protected abstract Task<IReadOnlyList<MenuItemBase>> GetMenuItemsAsync(MenuItemBuildContext menuItemBuildContext);
    }
}
