/*
 * Supplies the Droid order type through the ISpecificOrderType contract.
 */
using DalveLix.Dtos;
using DalveLix.Services;

namespace DalveLix.Droid.Services
{
    public class DroidOrdertype: ISpecificOrderType
    {
       public OrderType OrderType { get; } = OrderType.Droid;
    }
}
