/*
 * Exposes menu categories for binding. InitForCategories copies the menu service's categories into
 * Categories when some are present. Otherwise it waits for the MenuLoaded event and retries when
 * that event fires.
 */
using System;
using System.Linq;
using DalveLix.Domain.Model;
using DalveLix.Services;
using Mvb.Core.Components;

namespace DalveLix.ModelBinders.Binders
{
    public class CategoriesBinder : ModelBinderBase
    {
        private readonly IMenuService _menuService;
        private MvbCollection<Category> _categories;

        public CategoriesBinder(IMenuService menuService, INotification notification)
            : base (notification)
        {
            _menuService = menuService;
            Categories = new MvbCollection<Category>();
            InitBinder();
        }

        public void InitForCategories()
        {
            // Unhooked first so that repeated calls, and the retry from OnMenuLoaded itself, leave
            // at most one handler attached from this method.
            _menuService.MenuLoaded -= OnMenuLoaded;

            // A null list and an empty list both count as not loaded yet.
            if (_menuService.Categories != null && _menuService.Categories.Any())
            {
                Categories.Reset(_menuService.Categories);
                return;
            }

            _menuService.MenuLoaded += OnMenuLoaded;

        }

        private void OnMenuLoaded(object sender, EventArgs e)
        {
            InitForCategories();
        }

        public MvbCollection<Category> Categories
        {
            get { return _categories; }
            set { SetProperty(ref _categories, value); }
        }
    }
}
