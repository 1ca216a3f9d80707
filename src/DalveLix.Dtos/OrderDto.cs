/*
 * Describes an order as cart items plus delivery choice, date and time, a note, an address, a
 * payment mode and an order type. Each cart item names a product key and the keys of its chosen
 * variations.
 */
using System;
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class CartItemDto
    {
        public string ProductKey { get; set; }

        public List<string> VariationsKey { get; set; }
    }

    public class OrderDto
    {
        public int Id { get; set; }

        public bool IsHomeDelivery { get; set; }

        public DateTime DeliveryDate { get; set; }

        /// <summary>
        /// Kept as a string, apart from the DateTime in DeliveryDate.
        /// </summary>
        public string DeliveryTime { get; set; }

        public string OrderNote { get; set; }

        public List<CartItemDto> CartItems { get; set; }

        public int AddressId { get; set; }

        public AddressDto Address { get; set; }

        public PaymentMode PaymentMode { get; set; }

        public OrderType OrderType { get; set; }
    }
}
