/*
 * User account contract holding the logged-in user and offering credential, Facebook-token and
 * auto-login, logout, password reset, account updates and storing a user picture.
 */
using System.Threading.Tasks;
using DalveLix.Common;
using DalveLix.Repository;
using DalveLix.Dtos;

namespace DalveLix.Services
{
	public interface IUserService
	{

		ClientUserDto LoggedUser
		{
			get;
		    set;
		}

        Task Logout();

		Task<ClientUserDto> TryAutoLogin();

		Task<ClientUserDto> Login(string username, string password, bool rememberMe);

		Task ResetPassword(string email);

		Task UpdateAccountInfo(ClientUserDto user);

        Task<ClientUserDto> LoginWithFacebook(string facebookToken);

        Task SaveUserPic(string userUrl);

	    Task<string> GetUserPicIfExist();
	}
}
