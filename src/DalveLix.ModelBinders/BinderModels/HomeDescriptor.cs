using DalveLix.Dtos;

namespace DalveLix.ModelBinders.BinderModels
{
	/// <summary>
	/// Descriptor used to build home page
	/// </summary>
	public class HomeDescriptor
	{
		public string HeaderUrl { get; set; }

		public string Text { get; set; }
		
		public bool IsHeaderDescriptor { get; set; }

		public bool IsLastVisited { get; set; }

		/// <summary>
		/// Grouped ready products
		/// </summary>
		public GroupReadyProductDto GroupReadyProducts { get; set; }
	}
}
