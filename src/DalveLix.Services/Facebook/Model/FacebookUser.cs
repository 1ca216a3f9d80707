/*
 * Immutable holder of a Facebook user's identity, token and profile fields, all set once in the
 * constructor.
 */
namespace DalveLix.Services.Facebook.Model
{
    public class FacebookUser
    {
        public FacebookUser(string id, string token, string firstName, string lastName, string email, string imageUrl)
        {
            Id = id;
            Token = token;
            FirstName = firstName;
            LastName = lastName;
            Email = email;
            // The constructor's imageUrl argument is exposed as Picture.
            Picture = imageUrl;
        }

        public string Id { get; }
        public string Token { get;  }
        public string FirstName { get; }
        public string LastName { get; }
        public string Email { get; }
        public string Picture { get; }
    }
}
