/*
 * Defines the contract for typed remote resources: list, fetch, create, update and delete items of
 * T, plus per-instance header settings; IUserResource adds account operations on ClientUserDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalveLix.Dtos;

namespace DalveLix.Resources
{
	public interface IResource<T>
	{
		void AddBearerToken(string bearerToken);
		void AddOrUpdateCustomHeader(string key, string headerValue);
		Task<bool> Delete(object id);
		void FatherParam(object fatherParam);

		Task<IEnumerable<T>> Get();
		Task<IEnumerable<T>> Get(Dictionary<string, string> queryParams);
		
		Task<T> Get(object id);
		Task<T> Post(T obj);
		Task<T> Put(object id, T obj);
	}

    /// <summary>
    /// Account-specific calls layered on top of the generic ClientUserDto resource.
    /// </summary>
    public interface IUserResource : IResource<ClientUserDto>
    {
        Task<ClientUserDto> Login(string username, string password);
        Task<string> GetToken(string username, string password);
        Task Register(ClientUserDto newUser);
        Task ResetPassword(string email);
        Task<ClientUserDto> LoginWithFacebook(string token, string tempPsw);
    }


}
