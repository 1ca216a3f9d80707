/*
 * Stores the cart as one JSON record under the key CART in the JSON object repository. Reads and
 * writes are serialized by a single lock. Each async method runs its synchronous counterpart on
 * the thread pool, so both forms share the lock and the same record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Domain.Model;
using DalveLix.Repository;

namespace DalveLix.Services.Impl
{
    public class CartService : ICartService
    {
        private readonly IJsonObjectRepository _jsonRepository;
        private readonly object _locker = new object();

        public CartService(IJsonObjectRepository jsonRepository)
        {
            _jsonRepository = jsonRepository;
        }

        public string CartKey
        {
            get { return "CART"; }
        }

        public void SaveCartItems(IList<CartItem> cartItems)
        {
            lock (_locker)
            {
                // SingleOrDefault throws if the repository holds more than one record under the
                // key, so the code expects exactly one cart record or none.
                var savedCart = _jsonRepository.FilterByKey(CartKey).SingleOrDefault()
                                ?? new JsonObjectRepoObj { Key = CartKey, CreationDate = DateTime.Now };
                // A snapshot of the list is serialized, so later changes to the caller's list are
                // not stored.
                savedCart.SetJson(cartItems.ToList());
                // An Id of 0 means the record was just created and is not stored yet, so it is
                // added; an existing record is updated in place.
                if (savedCart.Id == 0)
                    _jsonRepository.Add(savedCart);
                else
                    _jsonRepository.Update(savedCart);
            }
        }

        public Task SaveCartItemsAsync(IList<CartItem> cartItems)
        {
            return Task.Run(() => SaveCartItems(cartItems));
        }

        public List<CartItem> GetSavedCart()
        {
            lock (_locker)
            {
                // When no record exists, an empty list is returned instead of null.
                return _jsonRepository.FilterByKey(CartKey).SingleOrDefault()?.DeserializeTo<List<CartItem>>() ?? new List<CartItem>();
            }
        }

        public Task<List<CartItem>> GetSavedCartAsync()
        {
            return Task.Run(() => GetSavedCart());
        }
    }
}
