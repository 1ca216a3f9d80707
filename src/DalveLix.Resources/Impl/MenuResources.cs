/*
 * Exposes MenuDto through ResourceBase, using the resource name menu when the base constructor
 * builds its endpoint URL.
 */
using DalveLix.Common;
using DalveLix.Dtos;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.Resources.Impl
{
	public class MenuResources : ResourceBase<MenuDto>, IMenuResource
	{
		public MenuResources(ICommonSettings settings, IConnectivity connectivity) : base(settings, connectivity)
		{

		}

		protected override string GetResName()
		{
			return "menu";
		}
	}
}
