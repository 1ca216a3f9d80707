/*
 * Holds three in-memory caches: the loaded configuration, the user's address list and an
 * application token. MvbApp registers each as a singleton, so every consumer resolving an
 * interface shares one instance.
 */
using System.Collections.Generic;
using DalveLix.Dtos;

namespace DalveLix.Common.Cache
{
    public interface IConfigurationCache
    {
        ConfigurationDto Configuration { get; set; }
        bool Loaded { get; }
    }

    public interface IUserCache
    {
        IList<AddressDto> Addresses { get; set; }
    }

    public interface IApplicationCache
    {
        string Token { get; set; }
    }

    public class ConfigurationCache : IConfigurationCache
    {
        public ConfigurationDto Configuration { get; set; }

        public bool Loaded
        {
            // Derived rather than stored, so assigning null to Configuration makes the cache count
            // as not loaded again.
            get { return Configuration != null; }
        }
    }

    public class UserCache : IUserCache
    {
        /// <summary>
        /// Starts as an empty list, so readers can enumerate it before any addresses are assigned.
        /// </summary>
        public IList<AddressDto> Addresses { get; set; } = new List<AddressDto>();
    }

    public class ApplicationCache : IApplicationCache
    {
        public string Token { get; set; }
    }
}
