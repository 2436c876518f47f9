/*
 * Walks the booking, payment, shopping, cleaning and backup wizards by clicking buttons by their
 * captions, then checks the rows read back through Kiosk.Sql and the labels the views show.
 * Kitchen returns a kiosk that is not yet started, so a test can change properties before Start
 * builds the form from them. Money and Type follow the current culture, so captions and typed
 * amounts match the views.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using IScreen.Extension.Coffee;
using IScreen.Extension.Keyboard;
using Xunit;

namespace IScreen.Tests
{
    /// <summary>
    /// The wizards from the program's start, on users, drinks and prices the tests insert.
    /// </summary>
    public class WizardTests
    {
        /// <summary>
        /// Ada (deposit 10), Espresso at 1.50 (after 1.20 stopped), Tea at 0.80.
        /// </summary>
        private static Kiosk Kitchen()
        {
            Kiosk kiosk = new Kiosk();
            kiosk.Sql("INSERT INTO USERS (FIRST, LAST, DEPOSIT) VALUES (@p0, @p1, @p2)", "Ada", "Lovelace", 10m);
            kiosk.Sql("INSERT INTO DRINKS (TYPE) VALUES (@p0)", "Espresso");
            kiosk.Sql("INSERT INTO DRINKS (TYPE) VALUES (@p0)", "Tea");
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT, STOP) VALUES (1, @p0, @p1)", 1.20m, "2025-01-01 00:00:00");
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT) VALUES (1, @p0)", 1.50m);
            kiosk.Sql("INSERT INTO PRICES (DID, AMOUNT) VALUES (2, @p0)", 0.80m);
            return kiosk;
        }

        private static string Money(decimal value)
        {
            return value.ToString("C");
        }

        private static void Type(Kiosk kiosk, string number)
        {
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            // Each '.' becomes the culture's decimal key; an empty number presses only ENTER,
            // which is how the tests send an empty entry.
            foreach (char key in number)
                kiosk.Press(key == '.' ? separator : key.ToString());
            kiosk.Press(KeyboardExtension.ENTER);
        }

        private static long Count(Kiosk kiosk, string table)
        {
            // SQLite gives COUNT(*) as a 64-bit integer, hence the cast to long.
            return (long)kiosk.Sql("SELECT COUNT(*) FROM " + table);
        }

        [Fact]
        public void BookingADrinkAddsARowAndLowersTheBalance()
        {
            using (Kiosk kiosk = Kitchen().Start())
            {
                kiosk.Press("Booking");
                kiosk.Press("Ada\r\nLovelace");
                // The user button's caption uses CR LF, while this heading label uses LF alone.
                Assert.NotNull(kiosk.Find<Label>("Ada\nLovelace"));
                Assert.NotNull(kiosk.Find<Label>("Balance: " + Money(0m)));
                Assert.NotNull(kiosk.Find<Label>("Deposit: " + Money(10m)));
                // Kept so the test can check below that the booking rebuilt the account rows.
                Label heading = kiosk.Find<Label>("Type");
                kiosk.Press("Espresso\r\n(" + Money(1.50m) + ")");
                // The refreshed account disposes the rows it replaces.
                Assert.True(heading.IsDisposed);
                Assert.Equal(1L, Count(kiosk, "BOOKINGS"));
                // PID 2 is Espresso's current price row, because row 1 has a STOP time.
                Assert.Equal(2L, kiosk.Sql("SELECT PID FROM BOOKINGS WHERE UID = 1"));
                Assert.NotNull(kiosk.Find<Label>("Drink booked ..."));
                // With no payments, one 1.50 booking leaves the balance at -1.50.
                Assert.NotNull(kiosk.Find<Label>("Balance: " + Money(-1.50m)));
            }
        }

        [Fact]
        public void PaymentsAddTheTypedAmountAndRefuseAnEmptyOne()
        {
            using (Kiosk kiosk = Kitchen().Start())
            {
                kiosk.Press("Payments");
                kiosk.Press("Ada\r\nLovelace");
                Type(kiosk, "2.50");
                Assert.Equal(2.50m, (decimal)kiosk.Sql("SELECT AMOUNT FROM PAYMENTS WHERE UID = 1"));
                Assert.NotNull(kiosk.Find<Label>("Payment added ..."));
                Assert.NotNull(kiosk.Find<Label>("Balance: " + Money(2.50m)));

                // An empty amount is refused, and no second row is written.
                Type(kiosk, "");
                Assert.NotNull(kiosk.Find<Label>("Payment failed ..."));
                Assert.Equal(1L, Count(kiosk, "PAYMENTS"));
            }
        }

        [Fact]
        public void ShoppingAddsQuantityAndAmountAndRefusesABadQuantity()
        {
            using (Kiosk kiosk = Kitchen().Start())
            {
                kiosk.Press("Shopping");
                kiosk.Press("Espresso");
                // The wizard takes the quantity first, then the amount.
                Type(kiosk, "3");
                Type(kiosk, "4.50");
                Assert.Equal(3m, (decimal)kiosk.Sql("SELECT QUANTITY FROM SHOPPINGS WHERE DID = 1"));
                Assert.Equal(4.50m, (decimal)kiosk.Sql("SELECT AMOUNT FROM SHOPPINGS WHERE DID = 1"));
                Assert.NotNull(kiosk.Find<Label>("Shopping added ..."));
                Assert.NotNull(kiosk.Find<Label>("Shopping: " + Money(4.50m)));

                kiosk.Press("Tea");
                // An empty quantity is refused, so Tea gets no row.
                Type(kiosk, "");
                Assert.NotNull(kiosk.Find<Label>("Invalid quantity. Select quantity ..."));
                Assert.Equal(1L, Count(kiosk, "SHOPPINGS"));
            }
        }

        [Fact]
        public void FullCleaningAddsARowAndShowsInTheList()
        {
            using (Kiosk kiosk = Kitchen().Start())
            {
                kiosk.Press("Cleaning");
                kiosk.Press("Full Cleaning");
                // Full Cleaning is stored as TYPE 1, read back as a 64-bit integer.
                Assert.Equal(1L, kiosk.Sql("SELECT TYPE FROM CLEANINGS"));
                Assert.NotNull(kiosk.Find<Label>("Cleaning added ..."));
                Assert.NotNull(kiosk.Find<Label>("Full"));
            }
        }
    
        /// <summary>
        /// Pumps until a label with the text shows, for at most 20 s.
        /// </summary>
        private static Label WaitFor(Kiosk kiosk, string text)
        {
            // 100 rounds of 200 ms give the 20 s limit; a label that never shows gives null.
            for (int i = 0; i < 100 && kiosk.Find<Label>(text) == null; i++)
                kiosk.Pump(200);
            return kiosk.Find<Label>(text);
        }

        [Fact]
        public void BackupCopiesTheContentIgnoresTheMenuAndReopensTheDatabase()
        {
            using (Kiosk kiosk = Kitchen())
            {
                // Set before Start, since Kiosk.Start builds the form from the properties.
                kiosk.Properties[BackupExtension.PROP_TIME_SPAN] = 0;
                kiosk.Start();
                kiosk.Press("Cleaning");
                // During the backup, the menu press opens no cleaning wizard.
                Assert.Null(kiosk.Find<Label>("Select type ..."));
                Assert.NotNull(WaitFor(kiosk, "Backup successful."));
                foreach (string file in Directory.GetFiles(kiosk.Content))
                    Assert.True(File.Exists(kiosk.Backup + Path.GetFileName(file)), file);
                kiosk.Press("Booking");
                // Ada's button shows, so the booking view reads the database again after the
                // backup.
                Assert.NotNull(kiosk.Find<Button>("Ada\r\nLovelace"));
            }
        }

        [Fact]
        public void BackupIntoAMissingFolderReportsNoFilesCopied()
        {
            using (Kiosk kiosk = new Kiosk())
            {
                // Only the empty target folder is removed and the content stays, so the failure
                // comes from the missing target.
                Directory.Delete(kiosk.Backup);
                kiosk.Properties[BackupExtension.PROP_TIME_SPAN] = 0;
                kiosk.Start();
                Assert.NotNull(WaitFor(kiosk, "Backup failed, 0 files copied."));
            }
        }
    }
}
