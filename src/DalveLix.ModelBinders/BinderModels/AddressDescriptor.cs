/*
 * Holds the address chosen for an order and turns it into display text. UpdateAddress replaces the
 * selection, and DeliveryAddressDescription reads it again on every access.
 */
using DalveLix.Dtos;

namespace DalveLix.ModelBinders.BinderModels
{
	public class AddressDescriptor : IAmOrderDescriptor
	{
		public OrderDescriptorType OrderDescriptorType
		{
			get { return OrderDescriptorType.Address; }
		}

		public AddressDto SelectedAddress { get; private set; }

		/// <summary>
		/// Delivery address or pick up description
		/// </summary>
		public string DeliveryAddressDescription
		{
			get
			{
				// With no address selected, a prompt is returned. An Id of -1 yields a fixed
				// message instead of the street.
				if (SelectedAddress != null)
					return SelectedAddress.Id == -1
						? "Verrai a prendere il tuo ordine al Gusto Rapido"
						: SelectedAddress.Street;
				return "Seleziona modalità di spedizione.";
			}
		}

		public void UpdateAddress(AddressDto address)
		{
			SelectedAddress = address;
		}
	}
}
