/*
 * Keeps the menu of categories and products and a short list of recently visited products. The
 * remote menu version is checked on every load, and the full menu is downloaded again only when
 * that version differs from the one saved in quick settings. Otherwise the JSON copy cached in the
 * local store is used. After each load the Categories and Products lists are replaced and
 * MenuLoaded is raised, and these properties stay null until the first load completes.
 * GetJsonObject and SaveJsonObject share the JSON rows, which are keyed by MenuKey and
 * LastVisitedKey.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Cloner;
using DalveLix.Common;
using DalveLix.Domain.Model;
using DalveLix.Dtos;
using DalveLix.Repository;
using DalveLix.Resources;
using Mvb.Core.Base;

namespace DalveLix.Services.Impl
{
    public class MenuService : IMenuService
    {
        private const string MenuKey = "MENU";
        private const string LastVisitedKey = "LAST_VISITED";
        private const int LastVisitedCount = 5;
        private readonly IMenuResource _menuResource;
        private readonly IMenuVersionResource _menuVersionResource;
        private readonly IQuickRepository _quickRepository;
        private readonly IJsonObjectRepository _jsonRepository;

        public MenuService(IMenuResource menuResource, IMenuVersionResource menuVersionResource,
            IQuickRepository quickRepository, IJsonObjectRepository jsonRepository)
        {
            _menuResource = menuResource;
            _menuVersionResource = menuVersionResource;
            _quickRepository = quickRepository;
            _jsonRepository = jsonRepository;
        }

        public IEnumerable<Category> Categories { get; private set; }

        public IEnumerable<Product> Products { get; private set; }

        public event EventHandler MenuLoaded;

        public IEnumerable<Product> ProductsForCategory(int categoryId)
        {
            // Before the first load Products is null, so Where throws ArgumentNullException here,
            // while ProductByProductKey returns null instead.
            return Products.Where(p => p.ProductDto.CategoryId == categoryId);
        }

        public Product ProductByProductKey(string key)
        {
            return Products?.FirstOrDefault(p => p.ProductDto.Key == key);
        }

        public async Task LoadRemoteMenuAndSetCache()
        {
            // The version is fetched remotely even when the cache turns out to be valid, so every
            // load needs the version resource to answer.
            var version = (await _menuVersionResource.Get(1)).Version.ToString();
            var savedVersion = (await _quickRepository.GetAsync(QuickSettingsType.MenuVersion))?.Value;
            var cachedMenu = await GetJsonObject(MenuKey);
            // On a first run savedVersion is null, so it never matches and the menu is downloaded.
            // A cached menu that deserializes to null also leads to a download.
            var menu = savedVersion == version ? cachedMenu.DeserializeTo<MenuDto>() : null;

            if (menu == null)
            {
                menu = await _menuResource.Get(1);
                // The same row object from GetJsonObject is passed in, so an existing cache row is
                // updated rather than added a second time.
                SaveJsonObject(cachedMenu, menu);
                await _quickRepository.AddOrUpdateAsync(QuickSettingsType.MenuVersion, version);
                // The cart is cleared only when a different version was saved before, not on the
                // very first download.
                if (savedVersion != null && savedVersion != version)
                    MvbBase.Send(this, CommonMessage.ClearCart);
            }

            Categories = menu.Categories.Select(c => c.Map<Category>()).ToList();
            Products = menu.Products.Select(p => new Product(p)).ToList();
            MenuLoaded?.Invoke(this, EventArgs.Empty);
        }

        public async Task AddVisitedProduct(Product product)
        {
            var lastVisited = await GetJsonObject(LastVisitedKey);
            // Example: with stored keys [A,B,C,D,E], visiting C gives [C,A,B,D,E]. Visiting a new
            // F then gives [F,C,A,B,D,E], and Take(5) drops E. Removing the key before inserting
            // it keeps each key in the list once.
            var keys = lastVisited.DeserializeTo<List<string>>() ?? new List<string>();
            keys.Remove(product.ProductDto.Key);
            keys.Insert(0, product.ProductDto.Key);
            SaveJsonObject(lastVisited, keys.Take(LastVisitedCount));
        }

        public async Task<List<Product>> GetLastVisitedProducts()
        {
            var keys = (await GetJsonObject(LastVisitedKey)).DeserializeTo<List<string>>() ?? new List<string>();
            // Keys whose product is missing from the current menu, or any key when no menu is
            // loaded yet, are left out of the result but stay in storage.
            return keys.Select(ProductByProductKey).Where(p => p != null).ToList();
        }

        private async Task<JsonObjectRepoObj> GetJsonObject(string key)
        {
            // SingleOrDefault throws if more than one row has the key. A missing row gives an
            // unsaved object, which SaveJsonObject later recognises by its Id of 0.
            return (await _jsonRepository.FilterByKeyAsync(key)).SingleOrDefault()
                   ?? new JsonObjectRepoObj { Key = key, CreationDate = DateTime.Now };
        }

        private void SaveJsonObject(JsonObjectRepoObj jsonObject, object value)
        {
            jsonObject.SetJson(value);
            // An Id of 0 marks an object that was never stored, so it is added; any other Id is
            // updated in place.
            if (jsonObject.Id == 0)
                _jsonRepository.Add(jsonObject);
            else
                _jsonRepository.Update(jsonObject);
        }
    }
}
