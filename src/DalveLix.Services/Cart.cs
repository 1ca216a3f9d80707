/*
 * Declares cart storage that exposes a key and offers paired synchronous and asynchronous ways to
 * save and reload cart items.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalveLix.Domain.Model;

namespace DalveLix.Services
{
    public interface ICartService
    {
        string CartKey { get; }

        void SaveCartItems(IList<CartItem> cartItems);

        Task SaveCartItemsAsync(IList<CartItem> cartItems);


        List<CartItem> GetSavedCart();

        Task<List<CartItem>> GetSavedCartAsync();
    }
}
