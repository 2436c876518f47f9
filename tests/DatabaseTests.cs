/*
 * Checks the coffee database queries the views rely on, by fetching account, drink list and
 * shopping resources from the core of a started kiosk after rows were inserted. Each test builds
 * its own kiosk through Kitchen, so ids follow insert order every time. Ada is user 1, and
 * Espresso, Tea and Cocoa are drinks 1 to 3. The four price rows are 1 to 4.
 */
using System.Collections.Generic;
using System.Linq;
using IScreen.Extension.Coffee;
using Xunit;

namespace IScreen.Tests
{
    /// <summary>
    /// The rules the wizards rest on, fetched through the core as the views fetch them.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// Ada (deposit 10) paid 20 and 5; Bob (deposit 5) paid nothing. Espresso cost 1.20, now
        /// 1.50; Tea 0.80; Cocoa 1.00 is no longer offered.
        /// </summary>
        private static Kiosk Kitchen(bool bookings)
        {
            Kiosk kiosk = new Kiosk();
            kiosk.Sql("INSERT INTO USERS (FIRST, LAST, DEPOSIT) VALUES (@p0, @p1, @p2)", "Ada", "Lovelace", 10m);
            kiosk.Sql("INSERT INTO USERS (FIRST, LAST, DEPOSIT) VALUES (@p0, @p1, @p2)", "Bob", "Byte", 5m);
            kiosk.Sql("INSERT INTO DRINKS (TYPE) VALUES (@p0)", "Espresso");
            kiosk.Sql("INSERT INTO DRINKS (TYPE) VALUES (@p0)", "Tea");
            kiosk.Sql("INSERT INTO DRINKS (TYPE, ACTIVE) VALUES (@p0, @p1)", "Cocoa", false);
            // Price row 1 carries a STOP time, so Espresso's current price is row 2; bookings
            // point at price rows, not at drinks.
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT, STOP) VALUES (1, @p0, @p1)", 1.20m, "2025-01-01 00:00:00");
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT) VALUES (1, @p0)", 1.50m);
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT) VALUES (2, @p0)", 0.80m);
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT) VALUES (3, @p0)", 1.00m);
            kiosk.Sql("INSERT INTO PAYMENTS (UID, AMOUNT) VALUES (1, @p0)", 20m);
            kiosk.Sql("INSERT INTO PAYMENTS (UID, AMOUNT) VALUES (1, @p0)", 5m);
            if (bookings)
            {
                // Two espressos at the old price, one at the new, one tea: 4.70.
                foreach (int price in new[] { 1, 1, 2, 3 })
                    kiosk.Sql("INSERT INTO BOOKINGS (UID, PID) VALUES (1, @p0)", price);
            }
            // The rows go in before Start, so the form and its extensions open on the filled
            // database.
            return kiosk.Start();
        }

        [Fact]
        public void ABalanceIsPaymentsLessBookingsAtTheirOwnPrices()
        {
            using (Kiosk kiosk = Kitchen(true))
            {
                AccountData account = (AccountData)kiosk.Core.FetchResource("COFFEEDB", "COFFEEDB:QUERY:USERACCOUNT=1");
                // 25 paid less 4.70 booked gives 20.30; the deposit of 10 is reported apart and
                // not added in.
                Assert.Equal(20.30m, account.balance);
                Assert.Equal(10m, account.deposit);
                Assert.Equal(2, account.payments.Count);
                BookingData espresso = account.bookings.First();
                Assert.Equal("Espresso", espresso.product);
                // The three espresso bookings are grouped although they used two price rows: 1.20
                // + 1.20 + 1.50 = 3.90.
                Assert.Equal(3, espresso.count);
                Assert.Equal(3.90m, espresso.value);
            }
        }

        [Fact]
        public void TheDrinkListOffersActiveDrinksAtTheirCurrentPrice()
        {
            using (Kiosk kiosk = Kitchen(false))
            {
                var drinks = (LinkedList<ImageButtonData>)kiosk.Core.FetchResource("COFFEEDB", "COFFEEDB:QUERY:DRINKLIST");
                // These ids are price rows: 2 is Espresso's current price and 3 is Tea's. The
                // stopped row 1 and Cocoa's row 4, an inactive drink, are left out.
                Assert.Equal(new[] { 2, 3 }, drinks.Select(d => d.Id));
                // The caption puts the name and the culture's currency form of the price on two
                // lines split by CR LF.
                Assert.Equal("Espresso\r\n(" + 1.50m.ToString("C") + ")", drinks.First().Text);
            }
        }

        [Fact]
        public void TheShoppingTotalsBalanceTheRegister()
        {
            using (Kiosk kiosk = Kitchen(true))
            {
                kiosk.Sql("INSERT INTO SHOPPINGS (DID, AMOUNT, QUANTITY) VALUES (1, @p0, 3)", 4.50m);
                kiosk.Sql("INSERT INTO SHOPPINGS (DID, AMOUNT, QUANTITY) VALUES (1, @p0, 1)", 2.00m);
                kiosk.Sql("INSERT INTO SHOPPINGS (DID, AMOUNT, QUANTITY) VALUES (2, @p0, 2)", 1.00m);
                ShoppingData totals = (ShoppingData)kiosk.Core.FetchResource("COFFEEDB", "COFFEEDB:QUERY:SHOPPINGLIST");
                Assert.Equal(15m, totals.deposits);
                Assert.Equal(25m, totals.payments);
                Assert.Equal(7.50m, totals.shopping);
                // 32.50 is 15 in deposits plus 25 in payments less 7.50 spent on shopping.
                Assert.Equal(32.50m, totals.register);
                // This sums the users' balances, Ada's 20.30 and Bob's 0, without deposits.
                Assert.Equal(20.30m, totals.balances);
                ShoppingsData espresso = totals.shoppings.First();
                Assert.Equal("Espresso", espresso.product);
                Assert.Equal(4m, espresso.quantity);
                // Both espresso purchases add up: 3 + 1 units for 4.50 + 2.00.
                Assert.Equal(6.50m, espresso.value);
            }
        }

        [Fact]
        public void WithoutBookingsTheBalancesAreThePayments()
        {
            using (Kiosk kiosk = Kitchen(false))
            {
                ShoppingData totals = (ShoppingData)kiosk.Core.FetchResource("COFFEEDB", "COFFEEDB:QUERY:SHOPPINGLIST");
                // With nothing booked, Ada's balance is her 25 in payments and Bob's is 0.
                Assert.Equal(25m, totals.balances);
            }
        }
    }
}
