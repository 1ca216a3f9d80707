/*
 * Declares a typed REST client contract: chainable setters that configure later requests and
 * return the concrete client, then asynchronous get, create, update and delete calls on one
 * resource of T.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RestHelper
{
    public interface IRest<T>
    {
        Rest<T> FatherParam(object fatherParam);

        Rest<T> AddBearerToken(string bearerToken);

        Rest<T> AddOrUpdateCustomHeader(string key, string headerValue);

        Task<IEnumerable<T>> Get();

        Task<T> Get(object id);

        Task<IEnumerable<T>> Get(Dictionary<string, string> queryParams);

        Task<T> Post(T obj);

        Task<T> Put(object id, T obj);

        Task<bool> Delete(object id);
    }
}
