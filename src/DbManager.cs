/*
 * SQLite access for sell promotions. DatabaseEntities owns one open connection and creates the
 * SellPromo and SellPromoItem tables when opened writable. Execute runs SQL with positional
 * parameters, and ExecuteTransaction groups such calls into one committed transaction.
 * SellPromoOperations adds extension methods that expire, activate and deactivate promotions by
 * date and copy each promotion's active flag to its items.
 */
using DbManager.Interfaces;
using DbManager.Models.Sell;
using Microsoft.Data.Sqlite;
using System;

namespace DbManager.Interfaces
{
    public interface IDbSellPromo
    {
    }
}

namespace DbManager.Models.Sell
{
    public static class SellTables
    {
        public const string Create = "CREATE TABLE IF NOT EXISTS SellPromo (Id INTEGER PRIMARY KEY, StartDate, EndDate, IsActive DEFAULT 0, IsExpired DEFAULT 0);CREATE TABLE IF NOT EXISTS SellPromoItem (Id INTEGER PRIMARY KEY, SellPromoId, IsActive DEFAULT 0)";
    }
}

namespace DbManager
{
    public class DbManager : IDbSellPromo
    {
        public static void Instance(out IDbSellPromo dbSellPromo) => dbSellPromo = new DbManager();
    }

    public class DatabaseEntities : IDisposable
    {
        public static string ConnectionString = "Data Source=Database.db";
        private readonly SqliteConnection _connection;
        private SqliteTransaction _transaction;

        public DatabaseEntities(bool readOnly, int commandTimeout)
        {
            // Read-only connections open with Mode=ReadOnly; commandTimeout becomes the
            // connection's default timeout in seconds.
            _connection = new SqliteConnection(ConnectionString + (readOnly ? ";Mode=ReadOnly" : "") + ";Default Timeout=" + commandTimeout);
            _connection.Open();
            // Table creation is skipped on read-only connections, so those need an existing
            // database.
            if (!readOnly)
            {
                Execute(SellTables.Create);
            }
        }

        public void ExecuteTransaction(Action<SqliteTransaction> action)
        {
            // The transaction is kept in a field so Execute calls made inside action attach their
            // commands to it; if action throws, Commit is skipped and disposing the transaction
            // rolls it back.
            using (_transaction = _connection.BeginTransaction())
            {
                action(_transaction);
                _transaction.Commit();
            }
            // Cleared so later Execute calls run outside the finished transaction.
            _transaction = null;
        }

        public object Execute(string sql, params object[] values)
        {
            using (var command = new SqliteCommand(sql, _connection, _transaction))
            {
                // Each value binds to @p plus its index, e.g. values (a, b) become @p0 = a and @p1
                // = b.
                for (var i = 0; i < values.Length; i++)
                {
                    command.Parameters.AddWithValue("@p" + i, values[i]);
                }
                // Returns the first column of the first row, or null when nothing is returned, as
                // for an UPDATE.
                return command.ExecuteScalar();
            }
        }

        public void Dispose() => _connection.Dispose();
    }
}

namespace DbManager.DbOperatons
{
    public static class SellPromoOperations
    {
        public static void CheckExpiredPromo(this DatabaseEntities db, long currentDate) => db.Execute("UPDATE SellPromo SET IsExpired = 1 WHERE EndDate < @p0", currentDate);

        /// <summary>
        /// Only non-expired promotions that have started are switched on; expired ones are left for
        /// CheckPromoToInactive.
        /// </summary>
        public static void CheckPromoToActive(this DatabaseEntities db, long currentDate) => db.Execute("UPDATE SellPromo SET IsActive = 1 WHERE IsExpired = 0 AND StartDate <= @p0", currentDate);

        public static void CheckPromoToInactive(this DatabaseEntities db) => db.Execute("UPDATE SellPromo SET IsActive = 0 WHERE IsExpired = 1");

        /// <summary>
        /// Each item takes IsActive from the promotion whose Id equals its SellPromoId; items with
        /// no matching promotion keep their value.
        /// </summary>
        public static void CheckPromoItem(this DatabaseEntities db) => db.Execute("UPDATE SellPromoItem SET IsActive = p.IsActive FROM SellPromo p WHERE p.Id = SellPromoId");
    }
}
