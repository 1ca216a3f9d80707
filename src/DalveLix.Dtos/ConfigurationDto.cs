/*
 * Plain data shapes for delivery settings: weekly closing rules per day and meal, one-off closing
 * dates, a delivery price and minimum order, and the enums for payment mode and order type.
 */
using System;
using System.Collections.Generic;

namespace DalveLix.Dtos
{
    public class ConfigurationDto
    {
        public List<WeeklyClosingDto> WeeklyClosing { get; set; }
        public List<ClosingDayDto> ClosingDays { get; set; }
        public double DeliveryPrice { get; set; }
        public double MinOrder { get; set; }
    }

    public class WeeklyClosingDto
    {
        public int DayOfWeek { get; set; }
        public string Day { get; set; }
        public bool CloseAtLunch { get; set; }
        public bool CloseAtDinner { get; set; }
    }

    public class ClosingDayDto
    {
        public DateTime Date { get; set; }
        public bool CloseAtLunch { get; set; }
        public bool CloseAtDinner { get; set; }
    }

    public enum PaymentMode
    {
        /// <summary>
        /// Na is set to -1, so the members after it count from zero: Cash is 0, Cards 1, PayPal 2,
        /// FoodStamps 3.
        /// </summary>
        Na=-1,
        Cash,
        Cards,
        PayPal,
        FoodStamps
    }

    public enum OrderType
    {
        /// <summary>
        /// Na takes the value 0, so it is what an unset OrderType holds by default.
        /// </summary>
        Na,
        Web,
        Droid,
        Ios,
    }
}
