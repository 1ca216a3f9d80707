/*
 * Names five kinds of order-list entries: header, address, time, payment and cart item.
 */
namespace DalveLix.Droid.Adapters
{
    public enum OrderItemType
    {
        Header,
        Address,
        Time,
        Payment,
        CartItem
    }
}
