/*
 * Fetches home data from a remote resource and keeps a copy in a local JSON store under one fixed
 * key. Reading and saving both go through GetLocallyHomeJson, so a save updates the existing
 * record rather than adding another. A stored entry that fails to deserialize is deleted, so the
 * fast read returns null.
 */
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Domain.Model;
using DalveLix.Dtos;
using DalveLix.Repository;
using DalveLix.Resources;
using Newtonsoft.Json;

namespace DalveLix.Services.Impl
{
    public class HomeService : IHomeService
    {
        private readonly IHomeResource _homeResource;
        private readonly IJsonObjectRepository _jsonRepository;
        private string _homeKey = "HOME";

        public HomeService(IHomeResource homeResource, IJsonObjectRepository jsonRepository)
        {
            _jsonRepository = jsonRepository;
            _homeResource = homeResource;
        }


        /// <summary>
        /// Compares the serialized JSON text on a background thread, so equal values in the same
        /// property order match; two nulls both give "null" and match.
        /// </summary>
        public Task<bool> EqualAsync(HomeDto home, HomeDto home2)
        {
            return Task.Run(() => 
            {
                var msg = JsonConvert.SerializeObject(home);
                var msg2 = JsonConvert.SerializeObject(home2);
                return msg.Equals(msg2);

            });
        }

        public async Task<HomeDto> GetFastHome()
        {
            var locallyCachedHome = await GetLocallyHomeJson();

            if (locallyCachedHome == null)
                return null;

            try
            {
                return locallyCachedHome.DeserializeTo<HomeDto>();
            }
            catch
            {
	            // A record that cannot be deserialized is deleted and null returned, so the next
	            // save creates a fresh record.
	            await _jsonRepository.RemoveAsync(locallyCachedHome.Id);
	            return null;
            }
        }

        public async Task<HomeDto> GetRemoteHome()
        {
            return await _homeResource.Get(1);

        }

        public async Task SaveHomeDto(HomeDto home)
        {
            var locallyCachedHome = await GetLocallyHomeJson() ?? new JsonObjectRepoObj
            {
                                            Key = _homeKey,
                                            CreationDate = System.DateTime.Now
                                        };

            locallyCachedHome.SetJson(home);

            // Id 0 marks the record just created above, not yet stored.
            if (locallyCachedHome.Id == 0)
            {
                _jsonRepository.Add(locallyCachedHome);
            }
            else
            {
                _jsonRepository.Update(locallyCachedHome);
            }
        }

        private async Task<JsonObjectRepoObj> GetLocallyHomeJson()
        {
            // SingleOrDefault gives null when no record has the key and throws if several do.
            return (await _jsonRepository.FilterByKeyAsync(_homeKey)).SingleOrDefault();
        }
    }
}
