/*
 * Fetches home data remotely or locally, saves it, and compares two copies asynchronously.
 */
using System.Threading.Tasks;
using DalveLix.Dtos;

namespace DalveLix.Services
{
	public interface IHomeService
    {
        Task<HomeDto> GetRemoteHome();

        Task<HomeDto> GetFastHome();

        Task SaveHomeDto(HomeDto home);

        Task<bool> EqualAsync(HomeDto home, HomeDto home2);
	}
}
