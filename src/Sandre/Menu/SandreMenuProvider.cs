/*
 * Adds the Sandre entries to the application menu: two router links in the second category, one to
 * "/sandre" and one to "/sandre/structure-events", both tagged with the SandreExport permission.
 * They are added only when the execution entity store holds at least one Scenario; otherwise the
 * provider returns an empty list.
 */
namespace FendaVia.Influx.Monitoring.Sandre.Menu
{
	using Microsoft.Extensions.DependencyInjection;
	using LocalizableString = FendaVia.Em2s.LocalizableString;
	using FendaVia.Influx.Client;
	using FendaVia.Influx.Execution;
	using FendaVia.Influx.Security;
	using Lordetro.Em2s.Application.Web.API.Abstractions.Menu;

	public class SandreMenuProvider : MenuProvider
	{
		public SandreMenuProvider(IServiceProvider serviceProvider)
			: base(serviceProvider)
		{ }

		/// <summary>
		/// Builds the list synchronously and wraps it in a completed task. Items come back in the
		/// order they are added: export first, then structure events.
		/// </summary>
		protected override Task<IReadOnlyList<MenuItemBase>> GetMenuItemsAsync(MenuItemBuildContext menuItemBuildContext)
		{
			var menuItems = new List<MenuItemBase>();

			if (this.IsSandreExportMenuAvailable())
			{
				menuItems.Add(this.BuildSandreExportMenuItem(menuItemBuildContext));
				menuItems.Add(this.BuildSandreStructureEventsMenuItem(menuItemBuildContext));
			}

			return Task.FromResult<IReadOnlyList<MenuItemBase>>(menuItems);
		}

		/// <summary>
		/// Resolves the store through the service provider on each call. If IExecutionEntityStore
		/// is not registered, GetRequiredService throws instead of hiding the menu.
		/// </summary>
		private bool IsSandreExportMenuAvailable()
		{
			var executionEntityStore = this.ServiceProvider.GetRequiredService<IExecutionEntityStore>();

			return executionEntityStore.Entities.OfType<Scenario>().Any();
		}

		private MenuItemBase BuildSandreExportMenuItem(MenuItemBuildContext menuItemBuildContext)
		{
			return MenuItemRouterLink.Create(
					localizableLabel: LocalizableString.FromResource(() => MenuResources.SANDRE_EXPORT),
					menuItemBuildContext: menuItemBuildContext,
					menuCategory: MenuCategory.Second)
				.WithRouterLink("/sandre")
				.WithIconCssClass("fa fa-pencil-alt")
				.WithProfilesPermissions(InfluxHierarchicalPermissions.SandreExport);
		}

		private MenuItemBase BuildSandreStructureEventsMenuItem(MenuItemBuildContext menuItemBuildContext)
		{
			return MenuItemRouterLink.Create(
					localizableLabel: LocalizableString.FromResource(() => MenuResources.SANDRE_STRUCTURE_EVENTS),
					menuItemBuildContext: menuItemBuildContext,
					menuCategory: MenuCategory.Second)
				.WithRouterLink("/sandre/structure-events")
				.WithIconCssClass("fa fa-solid fa-list")
				.WithProfilesPermissions(InfluxHierarchicalPermissions.SandreExport);
		}
	}
}
