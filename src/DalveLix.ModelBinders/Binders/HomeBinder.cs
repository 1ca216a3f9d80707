/*
 * Builds the home page content. InitHomeNoCache runs auto-login, the configuration load, the
 * remote menu load and the remote home fetch together. It then reads the last visited products and
 * rebuilds HomeDescriptors as a header entry, one entry per product group and an optional
 * last-visited entry. A NoConnectionException subscribes a retry to connectivity changes, which
 * reruns the whole init once the device is connected. Product visits sent by ProductDetailBinder
 * refresh only the last-visited entry and raise LastVisitedUpdated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Common.Cache;
using DalveLix.Common.Exceptions;
using DalveLix.Dtos;
using DalveLix.Domain.Model;
using DalveLix.ModelBinders.BinderModels;
using DalveLix.Resources;
using DalveLix.Services;
using Mvb.Core.Components;
using Mvb.Core.Components.BinderActions;
using Plugin.Connectivity.Abstractions;

namespace DalveLix.ModelBinders.Binders
{
	/// <summary>
	///     Home binder 
	/// </summary>
	public class HomeBinder : ModelBinderBase
	{
		private readonly IConfigurationCache _configurationCache;
		private readonly IOrderService _orderService;
		private readonly IConfigurationResource _configurationResource;
		private readonly IConnectivity _connectivity;
		private readonly IHomeService _homeService;
		private readonly IMenuService _menuService;
		private readonly IUserService _userService;
		/// <summary>
		/// Shared by ResetDescriptors and UpdateLastVisited. It stays null until the first load
		/// completes.
		/// </summary>
		private List<Product> _lastVisited { get; set; }

		public HomeBinder(IHomeService homeService, IMenuService menuService,
			IConnectivity connectivity, IConfigurationResource
			configurationResource, INotification notification,
			IConfigurationCache configurationCache,
			IOrderService orderService, IUserService userService)
			: base(notification)
		{
			_connectivity = connectivity;
			_menuService = menuService;
			_homeService = homeService;
			_userService = userService;
			_configurationResource = configurationResource;
			_configurationCache = configurationCache;
			_orderService = orderService;

			HomeDescriptors = new MvbCollection<HomeDescriptor>();
			LastVisitedUpdated = new MvbActions<bool>();
			// Each visit message triggers UpdateLastVisited, so the last-visited entry stays
			// current without reloading the whole home.
			Subscribe<ProductDetailBinder>(this, MvbApp.MessageHandler.ProductVisited, obj => UpdateLastVisited());

			InitBinder();
		}

		/// <summary>
		///     Init home without checking cache avaibility
		/// </summary>
		public async Task InitHomeNoCache()
		{
			IsBusy = true;
			try
			{
				// Detaching first means a successful run leaves no retry handler attached, whether
				// or not this run was itself a retry.
				_connectivity.ConnectivityChanged -= RetryOnConnectionBackAsync;
				//login
				var login = _userService.TryAutoLogin();

				//load configuration
				var config = LoadConfigurationAsync();
				//menu
				var loadremoteMenu = _menuService.LoadRemoteMenuAndSetCache();
				//home from remote
				var remoteHomeTask = _homeService.GetRemoteHome();
				// The four loads run concurrently, and awaiting rethrows a failure from any of
				// them into the catches below. The configuration task completes even when its load
				// fails, because LoadConfigurationAsync handles that fault itself.
				await Task.WhenAll(login, config, loadremoteMenu, remoteHomeTask);

				// Loaded before ResetDescriptors, which reads it to decide whether to add the
				// last-visited entry.
				_lastVisited = await _menuService.GetLastVisitedProducts();

				// remoteHomeTask has already completed at this point, so Result does not block.
				ResetDescriptors(remoteHomeTask.Result);
				// Checked only after a successful load. An empty set of times produces a warning
				// but still lets the home show.
				if (!_orderService.AdmissibleDeliveryTime().Any())
				{
					Notificator.Warning("Attenzione", "Nessun orario disponibile per oggi.");
				}
			}
			catch (NoConnectionException)
			{
				//wait for connectivity and retry
				Notificator.Error("Connessione Assente!", "Aspetto una connessione internet..");
				_connectivity.ConnectivityChanged -= RetryOnConnectionBackAsync;
				// Removing before adding keeps a single subscription even when this catch runs
				// again after a failed retry.
				_connectivity.ConnectivityChanged += RetryOnConnectionBackAsync;
			}
			catch (DalveLixBaseException ex)
			{
				Notificator.Error("Errore!", ex.GuiMessage);
			}
			catch (AggregateException)
			{
				Notificator.Error("Errore", "Si è verificato un errore imprevisto.");
			}
			finally
			{
				IsBusy = false;
			}
		}

		/// <summary>
		///     Get configuration
		/// </summary>
		private Task LoadConfigurationAsync()
		{
			// The continuation turns a faulted configuration load into a notification, so the
			// returned task does not fault. On success the result is stored in the shared
			// configuration cache.
			return _configurationResource.Get(1).ContinueWith(c =>
			{
				if (c.IsFaulted)
				{
					Notificator.Error("Errore", "Si è verificato un errore imprevisto.");
				}
				else
				{
					_configurationCache.Configuration = c.Result;
				}
			});
		}

		/// <summary>
		///     Retry when connection is back
		/// </summary>
		private async void RetryOnConnectionBackAsync(object sender, ConnectivityChangedEventArgs e)
		{
			// Change events also fire on disconnect. Those are ignored, so the handler stays
			// attached until a connection exists.
			if (!_connectivity.IsConnected)
				return;

			//detach event: a retry that fails again attaches it anew
			_connectivity.ConnectivityChanged -= RetryOnConnectionBackAsync;

			await InitHomeNoCache();
		}

		private void ResetDescriptors(HomeDto home)
		{
			var descriptors = new List<HomeDescriptor>();
			// The header entry always comes first, followed by one entry per group in the order
			// returned. For example, two groups plus some visited products give four entries.
			descriptors.Add(new HomeDescriptor
			{
				IsHeaderDescriptor = true,
				HeaderUrl = home.HeaderUrl,
				Text = home.Title

			});
			descriptors.AddRange(home.GroupReadyProducts.Select(s => new HomeDescriptor { GroupReadyProducts = s }));

			// Appended only when there is at least one visited product, so when present it is
			// always the last entry.
			if (_lastVisited != null && _lastVisited.Any())
				descriptors.Add(new HomeDescriptor
				{
					GroupReadyProducts = new GroupReadyProductDto
					{
						Name = "Ultimi prodotti visitati",
						ReadyProducts = _lastVisited.Select(s => new ReadyProductDto
						{
							Name = s.ProductDto.Name,
							ProductKey = s.ProductDto.Key,
							ThumbnailUrl = s.ProductDto.ThumbnailUrl
						}).ToList()
					},
					IsLastVisited = true
				});

			HomeDescriptors.Reset(descriptors);
		}

		private async void UpdateLastVisited()
		{
			_lastVisited = await _menuService.GetLastVisitedProducts();

			// SingleOrDefault expects at most one last-visited entry. ResetDescriptors creates at
			// most one, and the branch below adds one only when none exists.
			var lastVisitedDescriptor = HomeDescriptors.SingleOrDefault(sd => sd.IsLastVisited);
			if (lastVisitedDescriptor == null)
			{
				// The new entry goes to the end of the current list, and true tells listeners that
				// an entry was added.
				HomeDescriptors.Add(new HomeDescriptor
				{
					GroupReadyProducts = new GroupReadyProductDto
					{
						Name = "Ultimi prodotti visitati",
						ReadyProducts = _lastVisited.Select(s => new ReadyProductDto
						{
							Name = s.ProductDto.Name,
							ProductKey = s.ProductDto.Key,
							ThumbnailUrl = s.ProductDto.ThumbnailUrl
						}).ToList()
					},
					IsLastVisited = true
				});
				LastVisitedUpdated.Invoke(true);
			}
			else
			{
				// The existing entry keeps its position and only its product list is replaced.
				// False tells listeners it was updated in place.
				lastVisitedDescriptor.GroupReadyProducts.ReadyProducts = _lastVisited.Select(s => new ReadyProductDto
				{
					Name = s.ProductDto.Name,
					ProductKey = s.ProductDto.Key,
					ThumbnailUrl = s.ProductDto.ThumbnailUrl
				}).ToList();
				LastVisitedUpdated.Invoke(false);
			}

		}

		#region internal properties

		public MvbActions<bool> LastVisitedUpdated;

		private MvbCollection<HomeDescriptor> _homeDescriptors;

		/// <summary>
		///     Home descriptors collection
		///     [contains every to show into home page]
		/// </summary>
		public MvbCollection<HomeDescriptor> HomeDescriptors
		{
			get { return _homeDescriptors; }
			set { SetProperty(ref _homeDescriptors, value); }
		}

		#endregion
	}
}
