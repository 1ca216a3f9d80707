/*
 * Turns the selected payment mode into a display sentence, with a prompt when no mode has been
 * chosen.
 */
using DalveLix.Dtos;

namespace DalveLix.ModelBinders.BinderModels
{
	public class PaymentDescriptor : IAmOrderDescriptor
	{
		public OrderDescriptorType OrderDescriptorType
		{
			get { return OrderDescriptorType.Payment; }
		}

		public PaymentMode PaymentMode { get; set; }

		public string Description
		{
			get
			{
				// Na is handled here first, so the switch never receives it. Any other mode not
				// listed in the switch falls to its default text.
				if (PaymentMode == PaymentMode.Na)
					return "Seleziona una modalità di pagamento.";
				else
				{
					return string.Format("Pagamento selezionato: {0}", PaymentDescription(PaymentMode));
				}
				
			}
		}

		private string PaymentDescription(PaymentMode mode)
		{
			switch (mode)
			{
				case PaymentMode.Cash:
					return "contanti";
				case PaymentMode.Cards:
					return "carte al ritiro";
				case PaymentMode.PayPal:
					return "PayPal";
				default:
					return "nessuna selezione";
			}
		}
	}
}
