/*
 * Lists today's delivery times in quarter-hour steps, inside a lunch window from 12:00 to 14:00
 * and a dinner window from 19:00 to 22:00. A window is dropped when a weekly closing for today's
 * weekday, or a closing day for today's date, closes that meal. Only times strictly after the
 * current moment are kept, formatted as hours and minutes. Now is virtual, so a subclass can
 * supply another clock; SendOrder just posts the order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalveLix.Common.Cache;
using DalveLix.Dtos;
using DalveLix.Resources;

namespace DalveLix.Services.Impl
{
    public class OrderService : IOrderService
    {
        private readonly IOrderResource _orderResource;
        private readonly IConfigurationCache _configurationCache;

        public OrderService(IOrderResource orderResource, IConfigurationCache configurationCache)
        {
            _orderResource = orderResource;
            _configurationCache = configurationCache;
        }

        protected virtual DateTime Now
        {
            get { return DateTime.Now; }
        }

        public IEnumerable<string> AdmissibleDeliveryTime()
        {
            var now = Now;
            var configuration = _configurationCache.Configuration;
            // A missing configuration or list counts as no closings. The cast numbers days from
            // Sunday = 0 to Saturday = 6, so the configuration's DayOfWeek must use the same
            // numbering.
            var weeklyClosing = configuration?.WeeklyClosing?.Where(w => w.DayOfWeek == (int)now.DayOfWeek).ToList() ?? new List<WeeklyClosingDto>();
            var closingDays = configuration?.ClosingDays?.Where(c => c.Date.Date == now.Date).ToList() ?? new List<ClosingDayDto>();
            var times = new List<DateTime>();

            // Both ends are included, so lunch gives 9 slots (12:00 to 14:00) and dinner gives 13
            // (19:00 to 22:00).
            if (!weeklyClosing.Any(w => w.CloseAtLunch) && !closingDays.Any(c => c.CloseAtLunch))
                times.AddRange(Quarters(now.Date.AddHours(12), now.Date.AddHours(14)));
            if (!weeklyClosing.Any(w => w.CloseAtDinner) && !closingDays.Any(c => c.CloseAtDinner))
                times.AddRange(Quarters(now.Date.AddHours(19), now.Date.AddHours(22)));

            // Example: at 13:10 the result is 13:15, 13:30, 13:45, 14:00 followed by the dinner
            // slots. At exactly 12:00 the 12:00 slot is excluded, and after 22:00 the list is
            // empty.
            return times.Where(t => t > now).Select(t => t.ToString("HH:mm")).ToList();
        }

        public Task SendOrder(OrderDto order)
        {
            return _orderResource.Post(order);
        }

        private static IEnumerable<DateTime> Quarters(DateTime from, DateTime to)
        {
            for (var time = from; time <= to; time = time.AddMinutes(15))
                yield return time;
        }
    }
}
