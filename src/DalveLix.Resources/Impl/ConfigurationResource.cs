/*
 * Binds ResourceBase's CRUD plumbing to ConfigurationDto under the name configuration, which the
 * base constructor joins with the configured API URL to form the endpoint.
 */
using DalveLix.Common;
using DalveLix.Dtos;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.Resources.Impl
{
    public class ConfigurationResource : ResourceBase<ConfigurationDto>, IConfigurationResource
    {
        
        public ConfigurationResource(ICommonSettings settings, IConnectivity connectivity)
            : base(settings, connectivity)
        {
            
        }

        protected override string GetResName()
        {
            return "configuration";
        }
    }

}
