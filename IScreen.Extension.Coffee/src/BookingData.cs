/*
 * Plain value structs hold account, booking, cleaning, button, payment and shopping records.
 * AccountData holds lists of PaymentData and BookingData, and ShoppingData holds ShoppingsData
 * rows.
 */
using System;
using System.Collections.Generic;

namespace IScreen.Extension.Coffee
{
    public struct AccountData
    {
        public Int32 id;
        public String first;
        public String last;
        public String image;
        public Decimal deposit;
        public Decimal balance;
        /// <summary>
        /// Copying an AccountData copies only the list references, so both copies share the same
        /// payments and bookings lists. A default instance leaves both lists null.
        /// </summary>
        public LinkedList<PaymentData> payments;
        public LinkedList<BookingData> bookings;
    }

    public struct BookingData
    {
        public String product;
        public Int32 count;
        public Decimal value;
    }

    public struct CleaningData
    {
        public Int32 type;
        public DateTime date;
    }

    public struct ImageButtonData
    {
        public Int32 Id;
        public String Text;
        public String Image;
    }

    public struct PaymentData
    {
        public DateTime date;
        public Decimal value;
    }

    public struct ShoppingData
    {
        public Decimal shopping;
        public Decimal register;
        public Decimal payments;
        public Decimal deposits;
        public Decimal balances;
        public LinkedList<ShoppingsData> shoppings;
    }

    public struct ShoppingsData
    {
        public String product;
        /// <summary>
        /// Unlike BookingData.count, quantity is a Decimal, so fractional amounts can be stored.
        /// </summary>
        public Decimal quantity;
        public Decimal value;
    }
}
