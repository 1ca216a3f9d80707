/*
 * Lets order descriptors of different kinds share one list, each reporting its fixed kind through
 * OrderDescriptorType.
 */
namespace DalveLix.ModelBinders.BinderModels
{
	public interface IAmOrderDescriptor
	{
		/// <summary>
		/// Descriptor type
		/// </summary>
		OrderDescriptorType OrderDescriptorType { get; }
	}

	public enum OrderDescriptorType
	{
		Na = 0,
		Payment = 1,
		DeliveryTime= 2,
		Address = 3,
		CartItem= 4
	}
}
