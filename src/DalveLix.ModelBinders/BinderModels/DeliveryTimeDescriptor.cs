/*
 * Holds the delivery time chosen for an order as a string, set only through UpdateTime, and
 * formats it for display each time the description is read.
 */
namespace DalveLix.ModelBinders.BinderModels
{
	public class DeliveryTimeDescriptor : IAmOrderDescriptor
	{
		public OrderDescriptorType OrderDescriptorType
		{
			get { return OrderDescriptorType.DeliveryTime; }
		}

		public bool NoTimeAvailable { get; set; }
		public string SelectedDeliveryTime { get; private set; }

		/// <summary>
		/// Delivery or pick up time
		/// </summary>
		public string DeliveryTimeDescription
		{
			get
			{
				// A null or empty time, for example after UpdateTime(null), gives the no-time
				// message. NoTimeAvailable is not consulted here.
				return string.IsNullOrEmpty(SelectedDeliveryTime) ? "Nessun orario disponibile.. torna domani!" : string.Format("Orario selezionato: {0}", SelectedDeliveryTime);
			}
		}

		public void UpdateTime(string time)
		{
			SelectedDeliveryTime = time;
		}
	}
}
