/*
 * Serves coffee data from an OLE DB database as resources addressed by strings of the form
 * COFFEEDB:QUERY:<name> or COFFEEDB:UPDATE:<action>=<args>. Register opens the connection from the
 * CoffeeDatabaseFile property or the default path and subscribes to core events. Sync events close
 * the connection at StartUpload and reopen it at StopUpload; Release unsubscribes and closes.
 * FetchResource upper-cases the address, strips the prefixes and branches on the rest. Queries
 * return lists or account and shopping summaries built from SQL results, and updates insert one
 * row and return whether exactly one row was written. Caught errors are logged and yield null.
 */
using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Windows.Forms;
using IScreen.Event;

namespace IScreen.Extension.Coffee {
  public class DatabaseExtension : Module, IResourceExtension {

    public static readonly string PROP_DATABASE_FILE = "CoffeeDatabaseFile";
    public static readonly string RESOURCE_TYPE = "COFFEEDB";
    
    /// <summary>
    /// Null before the first Open and after each Close. FetchResource turns away every request
    /// while it is null, for example between StartUpload and StopUpload.
    /// </summary>
    private OleDbConnection connection;
    private ICore core;              // needed for reopening capability after sync
    /// <summary>
    /// Default path. Open replaces it with the CoffeeDatabaseFile core property when that property
    /// is set, and the replacement stays for later reopens.
    /// </summary>
    private string filename = @"CONTENT/COFFEE.ACCDB";

    public DatabaseExtension()
      : base(typeof(DatabaseExtension).Name) {
    }

    /*
     * Method that registers the module.
     */
    public void Register(ICore core) {
      this.core = core;
      // Open logs and swallows its errors, so registration goes on even when the database cannot
      // be opened. Requests are then logged as failures and answered with null.
      Open();
      core.OnEvent += HandleEvent;
    }

    /*
     * Method that connects to the database.
     */
    private void Open() {
      try {
        // The property is read on every Open, so a changed path takes effect at the next reopen
        // after an upload.
        if (core.Properties.ContainsKey(PROP_DATABASE_FILE)) {
          filename = (String) core.Properties[PROP_DATABASE_FILE];
        }
        connection = new OleDbConnection(@"Provider=Microsoft.ACE.OLEDB.12.0; Data Source=" + filename + ";");
        connection.Open();
      }
      catch (Exception e) {
        core.Log.Log(LogSeverity.ERROR, "Could not connect to database.");
        core.Log.Log(LogSeverity.ERROR, e);
      }
    }

    /*
     * Method that disconnects from the database.
     */
    private void Close() {
      if (connection != null) {
        try {
          connection.Close();
        }
        catch (Exception e) {
          core.Log.Log(LogSeverity.ERROR, "Could not close database.");
          core.Log.Log(LogSeverity.ERROR, e);
        }
        // Cleared even when Close threw, so FetchResource stops using the connection either way
        // and the next Open builds a fresh one.
        connection = null;
      }
    }

    /*
     * Method that handles events.
     */
    private void HandleEvent(Object source, ModuleEventArgs args) {
      // Only sync events matter here. Each one is cast to SyncEventArgs, so a Sync event must
      // carry that type.
      if (args != null && args.EventType == EventType.Sync) {
        SyncEventArgs argsSync = (SyncEventArgs) args;
        // StartUpload and StopUpload bracket the span in which no connection exists; other sync
        // types are ignored.
        if (argsSync.SyncType == SyncType.StartUpload) {
          Close();
        }
        if (argsSync.SyncType == SyncType.StopUpload) {
          Open();
        }
      }
    }

    /*
     * Method that unregisters the module.
     */
    public void Release() {
      // Unsubscribes before closing, so a late StopUpload cannot reopen the connection after
      // release.
      core.OnEvent -= HandleEvent;
      Close();
    }

    /*
     * Method that returns the resource type.
     */
    public String GetResourceType() {
      return RESOURCE_TYPE;
    }

    /*
     * Method that fetches a resource.
     */
    public Object FetchResource(String url) {
      // Matching runs on the upper-cased address, so "coffeedb:query:userlist" is served like
      // "COFFEEDB:QUERY:USERLIST". The values parsed from the address are upper-cased too.
      url = url.ToUpper();
      if (url.StartsWith(RESOURCE_TYPE + ":") && connection != null) {
        // Strips the type and its colon: "COFFEEDB:QUERY:USERACCOUNT=7" becomes
        // "QUERY:USERACCOUNT=7", and below it becomes "USERACCOUNT=7".
        url = url.Substring(RESOURCE_TYPE.Length + 1);
        if (url.StartsWith("QUERY:")) {
          url = url.Substring("QUERY:".Length);
          if (url.Equals("USERLIST")) {
            try {
              OleDbCommand selectUsers = connection.CreateCommand();
              // Only active users, ordered by last name. Id holds the USERS ID, the same key that
              // BOOK and PAY insert as UID.
              selectUsers.CommandText = "SELECT ID, FIRST, LAST, IMAGE FROM USERS WHERE ACTIVE=TRUE ORDER BY LAST";
              OleDbDataReader userReader = selectUsers.ExecuteReader();
              LinkedList<ImageButtonData> users = new LinkedList<ImageButtonData>();
              while (userReader.Read()) {
                ImageButtonData userData = new ImageButtonData();
                userData.Id = userReader.GetInt32(0);
                // Button text puts first and last name on two lines; a missing or blank image
                // falls back to user.png.
                userData.Text = userReader.GetString(1) + "\r\n" + userReader.GetString(2);
                if (userReader.IsDBNull(3) || userReader.GetString(3).Trim().Equals("")) {
                  userData.Image = "user.png";
                }
                else {
                  userData.Image = userReader.GetString(3);
                }
                users.AddLast(userData);
              }
              userReader.Close();
              selectUsers.Dispose();
              return users;
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure accessing user list.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          if (url.Equals("DRINKLIST")) {
            try {
              OleDbCommand selectDrinks = connection.CreateCommand();
              // Joins each active drink with its current price, the PRICES row whose STOP is null.
              // Id is the PRICES ID, which BOOK inserts as PID, so each booking refers to the
              // price row that was current when it was made.
              selectDrinks.CommandText = "SELECT PRICES.ID, DRINKS.TYPE, PRICES.AMOUNT, DRINKS.IMAGE FROM DRINKS, PRICES WHERE ((DRINKS.ID=PRICES.DID) AND DRINKS.ACTIVE=TRUE AND (PRICES.STOP IS NULL)) ORDER BY DRINKS.TYPE";
              OleDbDataReader drinkReader = selectDrinks.ExecuteReader();
              LinkedList<ImageButtonData> drinks = new LinkedList<ImageButtonData>();
              while (drinkReader.Read()) {
                ImageButtonData drinkData = new ImageButtonData();
                drinkData.Id = drinkReader.GetInt32(0);
                drinkData.Text = drinkReader.GetString(1) + "\r\n(" + drinkReader.GetDecimal(2).ToString("C") + ")";
                if (drinkReader.IsDBNull(3) || drinkReader.GetString(3).Trim().Equals("")) {
                  drinkData.Image = "drink.png";
                }
                else {
                  drinkData.Image = drinkReader.GetString(3);
                }
                drinks.AddLast(drinkData);
              }
              drinkReader.Close();
              selectDrinks.Dispose();
              return drinks;
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure accessing drink list.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          if (url.Equals("PRODUCTLIST")) {
            try {
              OleDbCommand selectProducts = connection.CreateCommand();
              // Lists every drink, active or not, with the DRINKS ID that SHOP inserts as DID.
              selectProducts.CommandText = "SELECT ID, TYPE, IMAGE FROM DRINKS ORDER BY TYPE";
              OleDbDataReader productReader = selectProducts.ExecuteReader();
              LinkedList<ImageButtonData> drinks = new LinkedList<ImageButtonData>();
              while (productReader.Read()) {
                ImageButtonData drinkData = new ImageButtonData();
                drinkData.Id = productReader.GetInt32(0);
                drinkData.Text = productReader.GetString(1);
                if (productReader.IsDBNull(2) || productReader.GetString(2).Trim().Equals("")) {
                  drinkData.Image = "drink.png";
                }
                else {
                  drinkData.Image = productReader.GetString(2);
                }
                drinks.AddLast(drinkData);
              }
              productReader.Close();
              selectProducts.Dispose();
              return drinks;
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure accessing drink list.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          if (url.Equals("CLEANINGLIST")) {
            try {
              OleDbCommand selectCleanings = connection.CreateCommand();
              // Newest cleaning first; TYPE comes back as the stored number.
              selectCleanings.CommandText = "SELECT TYPE, TIME FROM CLEANINGS ORDER BY TIME DESC";
              OleDbDataReader cleaningReader = selectCleanings.ExecuteReader();
              LinkedList<CleaningData> cleanings = new LinkedList<CleaningData>();
              while (cleaningReader.Read()) {
                CleaningData cleaningData = new CleaningData();
                cleaningData.type = cleaningReader.GetInt32(0);
                cleaningData.date = cleaningReader.GetDateTime(1);
                cleanings.AddLast(cleaningData);
              }
              cleaningReader.Close();
              selectCleanings.Dispose();
              return cleanings;
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure accessing drink list.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          // One user's account, built from three queries run one after another on the same
          // command: the user row, the payments, and the bookings grouped by drink.
          if (url.StartsWith("USERACCOUNT=", StringComparison.OrdinalIgnoreCase)) {
            try {
              // A non-numeric ID throws here and ends in the catch below, so the request yields
              // null.
              int userId = Int32.Parse(url.Substring("USERACCOUNT=".Length));
              OleDbCommand selectUser = connection.CreateCommand();
              selectUser.CommandText = "SELECT FIRST, LAST, IMAGE, DEPOSIT FROM USERS WHERE ID=" + userId;
              OleDbDataReader userReader = selectUser.ExecuteReader();
              // When no user has this ID, null is returned without a log entry.
              if (userReader.Read()) {
                AccountData user = new AccountData();
                user.id = userId;
                user.first = userReader.GetString(0);
                user.last = userReader.GetString(1);
                if (!userReader.IsDBNull(2)) {
                  user.image = userReader.GetString(2);
                }
                else {
                  user.image = null;
                }
                user.deposit = userReader.GetDecimal(3);
                userReader.Close();
                selectUser.CommandText = "SELECT AMOUNT, TIME FROM PAYMENTS WHERE UID=" + userId + " ORDER BY TIME DESC";
                userReader = selectUser.ExecuteReader();
                Decimal paymentSum = 0;
                LinkedList<PaymentData> payments = new LinkedList<PaymentData>();
                while (userReader.Read()) {
                  PaymentData payment = new PaymentData();
                  payment.value = userReader.GetDecimal(0);
                  payment.date = userReader.GetDateTime(1);
                  paymentSum += payment.value;
                  payments.AddLast(payment);
                }
                userReader.Close();
                user.payments = payments;
                // Sums, per drink type, the price linked to each booking and counts the bookings.
                // A user who booked two coffees at 1.20 and one at 1.50 gets one row with 3.90 and
                // count 3.
                selectUser.CommandText = "SELECT DRINKS.TYPE, SUM(PRICES.AMOUNT), COUNT(DRINKS.TYPE) FROM DRINKS, PRICES, BOOKINGS WHERE DRINKS.ID=PRICES.DID AND PRICES.ID=BOOKINGS.PID AND BOOKINGS.UID=" + userId + " GROUP BY DRINKS.TYPE ORDER BY DRINKS.TYPE";
                userReader = selectUser.ExecuteReader();
                Decimal bookingSum = 0;
                LinkedList<BookingData> bookings = new LinkedList<BookingData>();
                while (userReader.Read()) {
                  BookingData booking = new BookingData();
                  booking.product = userReader.GetString(0);
                  booking.value = userReader.GetDecimal(1);
                  booking.count = userReader.GetInt32(2);
                  bookingSum += booking.value;
                  bookings.AddLast(booking);
                }
                userReader.Close();
                user.bookings = bookings;
                selectUser.Dispose();
                // Balance is money paid in minus bookings: payments of 20 and 10 against bookings
                // of 12.50 give 17.50. The deposit is reported separately and is not counted here.
                user.balance = paymentSum - bookingSum;
                return user;
              }
              userReader.Close();
              selectUser.Dispose();
              return null;
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure accessing user account.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          // Totals across all users. A SUM over no rows comes back as DB null, and in that case
          // the matching field is left as ShoppingData sets it.
          if (url.Equals("SHOPPINGLIST", StringComparison.OrdinalIgnoreCase)) {
            try {
              ShoppingData shopping = new ShoppingData();
              OleDbCommand selectQuery = connection.CreateCommand();
              selectQuery.CommandText = "SELECT SUM(AMOUNT) FROM PAYMENTS";
              OleDbDataReader reader = selectQuery.ExecuteReader();
              if (reader.Read() && !reader.IsDBNull(0)) {
                shopping.payments = reader.GetDecimal(0);
              }
              reader.Close();
              selectQuery.CommandText = "SELECT SUM(DEPOSIT) FROM USERS";
              reader = selectQuery.ExecuteReader();
              if (reader.Read() && !reader.IsDBNull(0)) {
                shopping.deposits = reader.GetDecimal(0);
              }
              reader.Close();
              selectQuery.CommandText = "SELECT SUM(AMOUNT) FROM SHOPPINGS";
              reader = selectQuery.ExecuteReader();
              if (reader.Read() && !reader.IsDBNull(0)) {
                shopping.shopping = reader.GetDecimal(0);
              }
              reader.Close();
              selectQuery.CommandText = "SELECT SUM(AMOUNT) FROM PRICES, BOOKINGS WHERE PRICES.ID = BOOKINGS.PID";
              reader = selectQuery.ExecuteReader();
              // Without bookings the balances are the payments.
              shopping.balances = shopping.payments;
              if (reader.Read() && !reader.IsDBNull(0)) {
                shopping.balances -= reader.GetDecimal(0);
              }
              reader.Close();
              // Cash on hand is deposits plus payments minus what was spent on supplies, e.g. 50 +
              // 200 - 120 = 130.
              shopping.register = shopping.deposits + shopping.payments - shopping.shopping;
              shopping.shoppings = new LinkedList<ShoppingsData>();
              // Spending and quantity per drink type across all supply entries, ordered by type.
              selectQuery.CommandText = "SELECT DRINKS.TYPE, SUM(SHOPPINGS.AMOUNT), SUM(SHOPPINGS.QUANTITY) FROM SHOPPINGS, DRINKS WHERE DRINKS.ID = SHOPPINGS.DID GROUP BY DRINKS.TYPE ORDER BY DRINKS.TYPE";
              reader = selectQuery.ExecuteReader();
              while (reader.Read()) {
                ShoppingsData shoppings = new ShoppingsData();
                shoppings.product = reader.GetString(0);
                shoppings.value = reader.GetDecimal(1);
                shoppings.quantity = reader.GetDecimal(2);
                shopping.shoppings.AddLast(shoppings);
              }
              reader.Close();
              selectQuery.Dispose();
              return shopping;
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure accessing shopping list.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
        }
        // After a QUERY address the remaining text no longer starts with UPDATE:, so only update
        // addresses are handled here.
        if (url.StartsWith("UPDATE:")) {
          url = url.Substring("UPDATE:".Length);
          if (url.StartsWith("BOOK=", StringComparison.OrdinalIgnoreCase)) {
            try {
              String currentUrl = url.Substring("BOOK=".Length);
              // Arguments are separated by '&': "BOOK=3&12" books price row 12 for user 3. A
              // missing argument throws and is logged below.
              String[] parts = currentUrl.Split('&');
              int uid = Int32.Parse(parts[0]);
              int pid = Int32.Parse(parts[1]);
              using (OleDbCommand updateCommand = connection.CreateCommand()) {
                updateCommand.CommandText = "INSERT INTO BOOKINGS (UID, PID) VALUES (" + uid + ", " + pid + ")";
                int rows = updateCommand.ExecuteNonQuery();
                // The boxed result is true only when exactly one row was inserted.
                return rows == 1;
              }
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure adding booking.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          if (url.StartsWith("PAY=", StringComparison.OrdinalIgnoreCase)) {
            try {
              String currentUrl = url.Substring("PAY=".Length);
              String[] parts = currentUrl.Split('&');
              int uid = Int32.Parse(parts[0]);
              // "PAY=3&10" records a payment of 10 for user 3.
              decimal amount = decimal.Parse(parts[1]);
              using (OleDbCommand updateCommand = connection.CreateCommand()) {
                updateCommand.CommandText = "INSERT INTO PAYMENTS (UID, AMOUNT) VALUES (" + uid + ", '" + amount + "')";
                int rows = updateCommand.ExecuteNonQuery();
                return rows == 1;
              }
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure adding payment.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          if (url.StartsWith("SHOP=", StringComparison.OrdinalIgnoreCase)) {
            try {
              String currentUrl = url.Substring("SHOP=".Length);
              String[] parts = currentUrl.Split('&');
              int did = Int32.Parse(parts[0]);
              // Arguments come in the order drink, quantity, amount: "SHOP=4&6&9" records 6 units
              // of drink 4 bought for 9.
              decimal quantity = decimal.Parse(parts[1]);
              decimal amount = decimal.Parse(parts[2]);
              using (OleDbCommand updateCommand = connection.CreateCommand()) {
                updateCommand.CommandText = "INSERT INTO SHOPPINGS (DID, AMOUNT, QUANTITY) VALUES (" + did + ", '" + amount + "', '" + quantity + "')";
                int rows = updateCommand.ExecuteNonQuery();
                return rows == 1;
              }
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure adding supply.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
          if (url.StartsWith("CLEAN=", StringComparison.OrdinalIgnoreCase)) {
            try {
              String currentUrl = url.Substring("CLEAN=".Length);
              // "CLEAN=2" inserts a cleaning of type 2; a non-numeric type throws and is logged
              // below.
              int type = Int32.Parse(currentUrl);
              using (OleDbCommand updateCommand = connection.CreateCommand()) {
                updateCommand.CommandText = "INSERT INTO CLEANINGS (TYPE) VALUES (" + type + ")";
                int rows = updateCommand.ExecuteNonQuery();
                return rows == 1;
              }
            }
            catch (Exception e) {
              core.Log.Log(LogSeverity.ERROR, "Failure adding cleaning.");
              core.Log.Log(LogSeverity.ERROR, e);
            }
          }
        }
      }
      // Reached for unknown addresses, for a null connection, or after an exception in any branch.
      // The logged text is the address as far as it had been stripped, e.g. just "USERLIST" after
      // a failed user query.
      core.Log.Log(LogSeverity.ERROR, "Could not fetch resource \"" + url + "\"");
      return null;
    }
  }
}
