/*
 * Resource interfaces. Four of them bind the generic IResource to a specific DTO type; the order
 * resource only posts an order.
 */
using System.Threading.Tasks;
using DalveLix.Dtos;

namespace DalveLix.Resources
{
    public interface IConfigurationResource : IResource<ConfigurationDto>
    {
    }

    public interface IHomeResource : IResource<HomeDto>
    {
    }

    public interface IMenuResource : IResource<MenuDto>
    {
    }

    public interface IMenuVersionResource : IResource<MenuVersionDto>
    {
    }

    public interface IOrderResource
    {
        /// <summary>
        /// The returned task completes when the post finishes, and there is no response body.
        /// </summary>
        Task Post(OrderDto order);
    }
}
