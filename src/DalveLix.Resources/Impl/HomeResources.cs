/*
 * Exposes HomeDto through ResourceBase, using the resource name main when the base constructor
 * builds its endpoint URL.
 */
using DalveLix.Common;
using DalveLix.Dtos;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.Resources.Impl
{
	public class HomeResources : ResourceBase<HomeDto>, IHomeResource
	{
		public HomeResources(ICommonSettings settings, IConnectivity connectivity) : base(settings, connectivity)
		{

		}

		protected override string GetResName()
		{
			return "main";
		}
	}
}
