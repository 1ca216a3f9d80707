/*
 * Checks order rules on the container that TestApp builds. One test fills a cart through the
 * binders and expects the order binder to accept or refuse address and time choices, raising the
 * matching warnings. The other gives OrderService a fixed clock and a closing configuration, then
 * checks the quarter-hour delivery slots it offers. Like every class marked with the "Api"
 * collection, it runs one class after another in xUnit, not in parallel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Common.Cache;
using DalveLix.Dtos;
using DalveLix.ModelBinders.Binders;
using DalveLix.Services.Impl;
using Xunit;

namespace DalveLix.Tests
{
    [Collection("Api")]
    public class CartOrderTests
    {
        /// <summary>
        /// OrderService with a fixed clock and a fixed configuration. Lunch is closed on the
        /// weekday numbered 1, one closing day is shut for both meals and another only at lunch, so
        /// the slots depend only on the DateTime given.
        /// </summary>
        private class ClockedOrderService : OrderService
        {
            private readonly DateTime _now;

            public ClockedOrderService(DateTime now) : base(null, new ConfigurationCache
            {
                Configuration = new ConfigurationDto
                {
                    WeeklyClosing = new List<WeeklyClosingDto> { new WeeklyClosingDto { DayOfWeek = 1, CloseAtLunch = true } },
                    ClosingDays = new List<ClosingDayDto>
                    {
                        new ClosingDayDto { Date = new DateTime(2024, 12, 25), CloseAtLunch = true, CloseAtDinner = true },
                        new ClosingDayDto { Date = new DateTime(2025, 1, 8), CloseAtLunch = true }
                    }
                }
            })
            {
                _now = now;
            }

            protected override DateTime Now => _now;
        }

        /// <summary>
        /// Adds a margherita with mozzarella and a drink before InitDescriptors, so the descriptors
        /// are built from a non-empty cart. 20:30 is preselected so that only the address decides
        /// the first validation.
        /// </summary>
        private static async Task<OrderBinder> StartOrderAsync()
        {
            await TestApp.Resolve<HomeBinder>().InitHomeNoCache();
            var order = TestApp.Resolve<OrderBinder>();
            TestApp.AddToCart("pizza-margherita", "mozzarella");
            TestApp.AddToCart("coca-cola");
            await order.InitDescriptors();
            order.SelectedDeliveryTime = "20:30";
            return order;
        }

        [Fact]
        public async Task Order_ValidatesMinimumOrderForDeliveryTakeAwayAndTime()
        {
            var app = new TestApp();
            var order = await StartOrderAsync();

            // Exactly two groups, in this order: the order data, then the cart recap.
            Assert.Equal(new[] { "Completa i dati dell'ordine", "Riepilogo carrello" }, order.OrderDescriptors.Select(g => g.Key));
            order.SelectedAddress = new AddressDto { Id = 1, Street = "Via Roma 1", Ring = "Rossi" };
            // A home address fails on the delivery minimum and raises the first expected warning;
            // take-away has no minimum and passes.
            Assert.False(await order.ValidateOrderInfo());
            order.SelectedAddress = new AddressDto().AsTakeAway();
            Assert.True(await order.ValidateOrderInfo());
            Assert.Equal("Verrai a ritirare il tuo ordine in negozio.", order.OrderRecapDto.Address);
            order.SelectedDeliveryTime = null;
            Assert.False(await order.ValidateOrderInfo());

            // Warnings titled "Attenzione" are left out, so only the two validation failures
            // remain, in the order they were raised. The {15.0:0.00} format follows the culture
            // the tests run under.
            var warnings = app.Shown.Where(s => s.Item1 == "Warning" && s.Item2 != "Attenzione");
            Assert.Equal(new[]
            {
                ("Warning", $"Ordine Minimo per consegna a domicilio: {15.0:0.00}€", "Aggiungi un prodotto al carrello oppure vieni a ritirarlo in negozio"),
                ("Warning", "Completa Dati Ordine", "Seleziona un orario di consegna.")
            }, warnings);
        }

        [Fact]
        public void DeliveryTimes_FollowClosingsAndTheClockInQuarters()
        {
            // Builds a new service for each clock value, so no state carries over between cases.
            string[] Times(DateTime now) => new ClockedOrderService(now).AdmissibleDeliveryTime().ToArray();

            // At 10:00 on an open weekday, lunch gives 12:00 to 14:00 (9 slots) and dinner 19:00
            // to 22:00 (13 slots), 22 in all. The ninth and tenth slots are therefore 14:00 and
            // 19:00.
            var tuesday = Times(new DateTime(2025, 1, 7, 10, 0, 0));
            Assert.Equal(22, tuesday.Length);
            Assert.Equal(new[] { "12:00", "12:15" }, tuesday.Take(2));
            Assert.Equal(new[] { "14:00", "19:00" }, tuesday.Skip(8).Take(2));
            Assert.Equal("22:00", tuesday.Last());
            // On the weekday numbered 1 lunch is closed, so the first slot is 19:00; a lunch-only
            // closing day keeps just the 13 dinner slots.
            Assert.Equal("19:00", Times(new DateTime(2025, 1, 6, 10, 0, 0)).First());
            Assert.Equal(13, Times(new DateTime(2025, 1, 8, 10, 0, 0)).Length);
            Assert.Empty(Times(new DateTime(2024, 12, 25, 10, 0, 0)));
            // Past slots are dropped: at 20:10 the list starts at 20:15, and at exactly 13:00 it
            // starts at 13:15, so the current quarter itself is excluded.
            Assert.Equal(new[] { "20:15", "20:30" }, Times(new DateTime(2025, 1, 7, 20, 10, 0)).Take(2));
            Assert.Equal("13:15", Times(new DateTime(2025, 1, 7, 13, 0, 0)).First());
        }
    }
}
