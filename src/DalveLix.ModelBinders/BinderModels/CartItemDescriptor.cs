using System.Collections.Generic;
using System.Linq;
using DalveLix.Domain.Model;

namespace DalveLix.ModelBinders.BinderModels
{
	public class CartItemDescriptor : IAmOrderDescriptor
	{
		public OrderDescriptorType OrderDescriptorType
		{
			get { return OrderDescriptorType.CartItem; }
		}

		public IGrouping<string, CartItem> GroupedItems { get; set; }
	}

	/// <summary>
	/// Helper class, used to expose a grouped list because could not group an ObservableCollection
	/// </summary>
	public class Grouped<TKey, TElement> : List<TElement>, IGrouping<TKey, TElement>
	{
		/// <summary>
		/// The Key is settable, so a filled List can be assigned to GroupedItems wherever an
		/// IGrouping is expected.
		/// </summary>
		public TKey Key { get; set; }
	}

}
