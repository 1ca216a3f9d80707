/*
 * Menu contract exposing categories and products, lookups by category id or product key, a remote
 * load that sets a cache, a load-complete event, and visited-product history.
 */
using System;
using System.Collections.Generic;
using DalveLix.Domain.Model;
using System.Threading.Tasks;

namespace DalveLix.Services
{
    public interface IMenuService
    {

        IEnumerable<Category> Categories	    { get; }
        IEnumerable<Product> Products { get; }

        event EventHandler MenuLoaded;

        IEnumerable<Product> ProductsForCategory(int categoryId);

	    Product ProductByProductKey(string key);

	    Task LoadRemoteMenuAndSetCache();


	    Task AddVisitedProduct(Product product);

	    Task<List<Product>> GetLastVisitedProducts();
    }
}
