using DalveLix.Dtos;
using System.Threading.Tasks;
using System.Collections.Generic;

namespace DalveLix.Services
{
    public interface IOrderService
    {
        /// <summary>
        /// Return list of strings that represent deliveryTimes
        /// </summary>
        IEnumerable<string> AdmissibleDeliveryTime();

        Task SendOrder(OrderDto order);
    }

    /// <summary>
    /// For types that handle a single order type.
    /// </summary>
    public interface ISpecificOrderType
    {
	    OrderType OrderType { get; }
    }
}
