/*
 * Outcome codes a Facebook login callback reports alongside the user.
 */
namespace DalveLix.Services.Facebook.Model
{
    public enum FacebookResult
    { 
        Na,
        Done,
        Canceled,
        Error,
        ServerError
    }

  
}
