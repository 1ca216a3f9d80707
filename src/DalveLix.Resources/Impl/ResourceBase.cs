/*
 * Generic base for REST resources: each subclass names its endpoint via GetResName and inherits
 * CRUD calls delegated to a Rest<T> helper. Every data call first runs PreCall, which throws
 * NoConnectionException when the device is offline and which subclasses extend, then forwards to
 * the helper and turns an exception thrown synchronously while starting the call into
 * ResourceException.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalveLix.Common;
using DalveLix.Common.Exceptions;
using Plugin.Connectivity.Abstractions;
using RestHelper;

namespace DalveLix.Resources.Impl
{
	public abstract class ResourceBase<T> : IResource<T>
	{
		protected ICommonSettings _settings;
		public IConnectivity _connectivity;
		protected Rest<T> _restHelper;

		protected abstract string GetResName();

		protected ResourceBase(ICommonSettings settings, IConnectivity connectivity)
		{
			_connectivity = connectivity;
			_settings = settings;
			// GetResName is dispatched virtually from the base constructor, so overrides run
			// before the subclass constructor body and must not depend on its fields.
			_restHelper = new Rest<T>(UrlDispenser.CreateResourceUrl(_settings.ApiUrl, GetResName()), 15);

		}

		public void AddBearerToken(string bearerToken)
		{
			_restHelper.AddBearerToken(bearerToken);
		}

		public void AddOrUpdateCustomHeader(string key, string headerValue)
		{
			_restHelper.AddOrUpdateCustomHeader(key, headerValue);
		}

		public Task<bool> Delete(object id)
		{
			PreCall();
			try
			{
				return _restHelper.Delete(id);
			}
			catch
			{
				throw new ResourceException();
			}
		}

		public void FatherParam(object fatherParam)
		{
			_restHelper.FatherParam(fatherParam);
		}

		public Task<IEnumerable<T>> Get()
		{
			PreCall();
			try
			{
				return _restHelper.Get();
			}
			catch
			{
				throw new ResourceException();
			}
		}

		public Task<IEnumerable<T>> Get(Dictionary<string, string> queryParams)
		{
			PreCall();
			try
			{
				return _restHelper.Get(queryParams);
			}
			catch
			{
				throw new ResourceException();
			}
		}

		public Task<T> Get(object id)
		{
			PreCall();
			try
			{
				return _restHelper.Get(id);
			}
			catch
			{
				throw new ResourceException();
			}
		}

		public Task<T> Post(T obj)
		{
			PreCall();
			try
			{
				return _restHelper.Post(obj);
			}
			catch
			{
				throw new ResourceException();
			}
		}

		public Task<T> Put(object id, T obj)
		{
			PreCall();
			try
			{
				return _restHelper.Put(id, obj);
			}
			catch
			{
				throw new ResourceException();
			}
		}

		/// <summary>
		/// Subclasses override this to add headers such as the bearer token, calling the base first
		/// so the offline check still runs first.
		/// </summary>
		protected virtual void PreCall()
		{
			if (!_connectivity.IsConnected)
			{
				throw new NoConnectionException();
			}
		}
	}


}
