/*
 * Exposes MenuVersionDto through ResourceBase; the base constructor reads the name menuversion to
 * build the endpoint URL before this constructor body runs.
 */
using DalveLix.Common;
using DalveLix.Dtos;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.Resources.Impl
{
	public class MenuVersionResources : ResourceBase<MenuVersionDto>, IMenuVersionResource
	{
		public MenuVersionResources(ICommonSettings settings, IConnectivity connectivity) : base(settings, connectivity)
		{

		}

		protected override string GetResName()
		{
			return "menuversion";
		}
	}
}
