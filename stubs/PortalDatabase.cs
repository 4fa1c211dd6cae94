// The SQL Server stand-in's database: the tables of src/Database/Portal.sql held in memory, and
// the same stored procedures, with the same rules, written in C#.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Stubs
{
    /// <summary>
    /// An error the stand-in answers with, as SQL Server would: its number and message.
    /// </summary>
    public sealed class SqlError : Exception
    {
        public SqlError(int number, string message) : base(message)
        {
            Number = number;
        }

        public int Number { get; }
    }

    /// <summary>
    /// The columns and rows of a procedure's result set.
    /// </summary>
    public sealed record ResultSet((string Name, SqlType Type)[] Columns, List<object[]> Rows);

    /// <summary>
    /// The tables, empty at first, and the stored procedures that run over them.
    /// </summary>
    public sealed class PortalDatabase
    {
        internal static readonly SqlType INT = new SqlType(0x26, 4);
        internal static readonly SqlType BIT = new SqlType(0x68, 1);
        internal static readonly SqlType DATETIME = new SqlType(0x6F, 8);
        internal static readonly SqlType NVARCHAR = new SqlType(0xE7, 2 * Table.NVARCHAR_LENGTH);

        /// <summary>
        /// NULL first, and strings without regard to case, as the database's collation orders them.
        /// </summary>
        private static readonly Comparer<object> SQL_ORDER = Comparer<object>.Create((a, b) =>
            a == null || b == null ? (a == null ? 0 : 1) - (b == null ? 0 : 1)
            : a is string text ? string.Compare(text, (string)b, StringComparison.InvariantCultureIgnoreCase)
            : ((IComparable)a).CompareTo(b));

        private readonly Table _users = new Table("Users", "UserId",
            ("UserId", INT, true),
            ("FirstName", NVARCHAR, true),
            ("MiddleName", NVARCHAR, false),
            ("LastName", NVARCHAR, true),
            ("NickName", NVARCHAR, true),
            ("DisplayName", NVARCHAR, false),
            ("Mobile", NVARCHAR, false),
            ("IsAdmin", BIT, false),
            ("WorkingLocation", NVARCHAR, false),
            ("DOB", DATETIME, false),
            ("OfficeNumber", NVARCHAR, false),
            ("OfficeNumberExt", NVARCHAR, false),
            ("DirectNumber", NVARCHAR, false),
            ("Email", NVARCHAR, true),
            ("EmpId", NVARCHAR, true),
            ("RoleId", INT, true),
            ("GroupId", INT, false),
            ("ReportingToId", INT, false),
            ("Team", NVARCHAR, false),
            ("DateOfJoin", DATETIME, false),
            ("IsActive", BIT, false),
            ("IsBlocked", BIT, false),
            ("IsApproved", BIT, false),
            ("Password", NVARCHAR, true));

        private readonly Table _accessControl = new Table("AccessControl", "AccessId",
            ("AccessId", INT, true),
            ("ModuleName", NVARCHAR, true),
            ("RolesId", INT, true),
            ("ViewRights", NVARCHAR, false),
            ("EditRights", NVARCHAR, false),
            ("AddRights", NVARCHAR, false),
            ("DeleteRights", NVARCHAR, false),
            ("ActionClone", BIT, false),
            ("ActionExport", BIT, false),
            ("ActionArchive", BIT, false));

        /// <summary>
        /// No key: there is at most one configuration.
        /// </summary>
        private readonly Table _passwordConfiguration = new Table("PasswordConfiguration", null,
            ("PasswordLength", INT, false),
            ("FirstLetter", NVARCHAR, false),
            ("PasswordContain", NVARCHAR, false),
            ("MaxAttempt", INT, false),
            ("PasswordAgeDays", INT, false),
            ("ExpiryNotifyDays", INT, false));

        private readonly Dictionary<string, Procedure> _procedures;

        public PortalDatabase()
        {
            _procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase)
            {
                ["UsersInsert"] = InsertInto(_users, "@UserId"),
                ["UsersUpdate"] = UpdateOf(_users, "@UserId"),
                ["UsersDelete"] = new Procedure(new[] { "@UserID" }, args =>
                {
                    _users.Rows.RemoveAll(_users.WithKey(args["@UserID"]).Contains);
                    return null;
                }),
                ["UsersGetByID"] = new Procedure(new[] { "@UserId" }, args => _users.Select(_users.WithKey(args["@UserId"]))),
                ["UsersGetDisplayList"] = new Procedure(
                    new[] { "@PageIndex", "@PageSize", "@SortField", "@Order", "@TotalRecords" },
                    UsersGetDisplayList,
                    new Dictionary<string, object> { ["@PageSize"] = 10 }),
                ["AccessControlInsert"] = InsertInto(_accessControl, "@AccessId"),
                ["AccessControlUpdate"] = UpdateOf(_accessControl, "@AccessId"),
                ["AccessControlGetByID"] = new Procedure(new[] { "@acID" }, args => _accessControl.Select(_accessControl.WithKey(args["@acID"]))),
                ["AccessControlGetList"] = new Procedure(new string[0], args => _accessControl.Select(_accessControl.Rows.OrderBy(r => r["AccessId"]))),
                ["PasswordConfigurationInsert"] = new Procedure(Parameters("@OutResult", _passwordConfiguration, "@CreatedBy"), args =>
                {
                    args["@OutResult"] = _passwordConfiguration.Rows.Count == 0;
                    if ((bool)args["@OutResult"])
                    {
                        _passwordConfiguration.Insert(args);
                    }
                    return null;
                }),
                ["PasswordConfigurationUpdate"] = new Procedure(Parameters("@OutResult", _passwordConfiguration, "@ModifiedBy"), args =>
                {
                    args["@OutResult"] = _passwordConfiguration.Update(_passwordConfiguration.Rows, args) > 0;
                    return null;
                }),
                ["PasswordConfigurationGetDetails"] = new Procedure(new string[0], args => _passwordConfiguration.Select(_passwordConfiguration.Rows)),
            };
        }

        /// <summary>
        /// Runs a procedure. Like SQL Server it refuses an unknown procedure, a parameter it does
        /// not declare and a missing one without a default; names match whatever their case.
        /// Output parameters are left in args.
        /// </summary>
        public ResultSet Call(string name, Dictionary<string, object> args)
        {
            if (!_procedures.TryGetValue(name, out Procedure procedure))
            {
                throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
            }
            foreach (string parameter in args.Keys)
            {
                if (!procedure.Parameters.Contains(parameter, StringComparer.OrdinalIgnoreCase))
                {
                    throw new SqlError(8145, $"{parameter} is not a parameter for procedure {name}.");
                }
            }
            foreach (string parameter in procedure.Parameters.Where(p => !args.ContainsKey(p)))
            {
                args[parameter] = procedure.Defaults?.GetValueOrDefault(parameter)
                    ?? throw new SqlError(201, $"Procedure or function '{name}' expects parameter '{parameter}', which was not supplied.");
            }
            lock (_procedures)
            {
                return procedure.Body(args);
            }
        }

        /// <summary>
        /// The total in @TotalRecords, and page @PageIndex (from 1) of @PageSize users sorted by the
        /// column @SortField names (else UserId), ascending when @Order is 1, descending when 0,
        /// ties by UserId; every column but Password.
        /// </summary>
        private ResultSet UsersGetDisplayList(Dictionary<string, object> args)
        {
            int pageSize = Convert.ToInt32(args["@PageSize"]);
            int offset = (Convert.ToInt32(args["@PageIndex"]) - 1) * pageSize;
            if (offset < 0)
            {
                throw new SqlError(10742, "The offset specified in a OFFSET clause may not be negative.");
            }
            if (pageSize <= 0)
            {
                throw new SqlError(10744, "The number of rows provided for a FETCH clause must be greater then zero.");
            }
            args["@TotalRecords"] = _users.Rows.Count;
            string sortField = _users.Columns.Select(c => c.Name)
                .FirstOrDefault(c => c != "Password" && c.Equals(args["@SortField"] as string, StringComparison.OrdinalIgnoreCase)) ?? "UserId";
            var sorted = args["@Order"] switch
            {
                true => _users.Rows.OrderBy(r => r[sortField], SQL_ORDER),
                false => _users.Rows.OrderByDescending(r => r[sortField], SQL_ORDER),
                _ => _users.Rows.OrderBy(r => 0),
            };
            return _users.Select(sorted.ThenBy(r => r["UserId"]).Skip(offset).Take(pageSize), "Password");
        }

        /// <summary>
        /// Insert: a row of the fields and the creator; its new identity comes back in the key.
        /// </summary>
        private static Procedure InsertInto(Table table, string key) =>
            new Procedure(Parameters(key, table, "@CreatedBy"), args =>
            {
                args[key] = table.Insert(args);
                return null;
            });

        /// <summary>
        /// Update: the row with the key's id; the key comes back unchanged, or 0 when no row has it.
        /// </summary>
        private static Procedure UpdateOf(Table table, string key) =>
            new Procedure(Parameters(key, table, "@ModifiedBy"), args =>
            {
                if (table.Update(table.WithKey(args[key]), args) == 0)
                {
                    args[key] = 0;
                }
                return null;
            });

        /// <summary>
        /// The parameters of an insert or update: the key, the table's fields, the creator or modifier.
        /// </summary>
        private static string[] Parameters(string key, Table table, string audit) =>
            table.Fields.Select(f => "@" + f).Prepend(key).Append(audit).ToArray();

        private sealed record Procedure(
            string[] Parameters,
            Func<Dictionary<string, object>, ResultSet> Body,
            Dictionary<string, object> Defaults = null);
    }

    /// <summary>
    /// An in-memory table: its columns, then the audit columns that every table ends with; its rows
    /// by column name; the identity of its key.
    /// </summary>
    internal sealed class Table
    {
        public const int NVARCHAR_LENGTH = 256;
        private static readonly (string Name, SqlType Type, bool NotNull)[] AUDIT =
        {
            ("CreatedBy", PortalDatabase.INT, false),
            ("CreatedDate", PortalDatabase.DATETIME, false),
            ("ModifiedBy", PortalDatabase.INT, false),
            ("ModifiedDate", PortalDatabase.DATETIME, false),
        };

        private readonly string _name;
        private readonly string _key;
        private int _identity;

        public Table(string name, string key, params (string Name, SqlType Type, bool NotNull)[] columns)
        {
            _name = name;
            _key = key;
            Columns = columns.Concat(AUDIT).ToArray();
            Fields = columns.Select(c => c.Name).Where(c => c != key).ToArray();
        }

        public (string Name, SqlType Type, bool NotNull)[] Columns { get; }

        public List<Dictionary<string, object>> Rows { get; } = new List<Dictionary<string, object>>();

        /// <summary>
        /// The columns that insert and update take from their parameters: all but the key and the
        /// audit columns.
        /// </summary>
        public string[] Fields { get; }

        public IEnumerable<Dictionary<string, object>> WithKey(object key) =>
            Rows.Where(r => key != null && Convert.ToInt64(r[_key]) == Convert.ToInt64(key)).ToList();

        /// <summary>
        /// Adds a row of the fields and the creator, CreatedDate now; returns the new identity.
        /// </summary>
        public int Insert(Dictionary<string, object> args)
        {
            var row = Columns.ToDictionary(c => c.Name, c => (object)null, StringComparer.OrdinalIgnoreCase);
            foreach (var (column, value) in Values(args, "INSERT", "CreatedBy", "CreatedDate"))
            {
                row[column] = value;
            }
            if (_key != null)
            {
                row[_key] = ++_identity;
            }
            Rows.Add(row);
            return _identity;
        }

        /// <summary>
        /// Sets the fields and the modifier of the given rows, ModifiedDate now; returns how many.
        /// </summary>
        public int Update(IEnumerable<Dictionary<string, object>> rows, Dictionary<string, object> args)
        {
            var matched = rows.ToList();
            var values = matched.Count == 0 ? null : Values(args, "UPDATE", "ModifiedBy", "ModifiedDate");
            foreach (var row in matched)
            {
                foreach (var (column, value) in values)
                {
                    row[column] = value;
                }
            }
            return matched.Count;
        }

        public ResultSet Select(IEnumerable<Dictionary<string, object>> rows, string except = null)
        {
            var columns = Columns.Where(c => c.Name != except).ToArray();
            return new ResultSet(
                columns.Select(c => (c.Name, c.Type)).ToArray(),
                rows.Select(r => columns.Select(c => r[c.Name]).ToArray()).ToList());
        }

        /// <summary>
        /// The values the statement writes, each in its column's type (strings cut to the declared
        /// length, as a parameter is), refusing NULL in a NOT NULL column as SQL Server does.
        /// </summary>
        private Dictionary<string, object> Values(Dictionary<string, object> args, string statement, string auditBy, string auditDate)
        {
            var values = new Dictionary<string, object> { [auditDate] = DateTime.Now };
            foreach (var column in Columns.Where(c => c.Name == auditBy || Fields.Contains(c.Name)))
            {
                object value = args["@" + column.Name] switch
                {
                    null => null,
                    string text => text.Length > NVARCHAR_LENGTH ? text.Substring(0, NVARCHAR_LENGTH) : text,
                    var other when column.Type == PortalDatabase.INT => Convert.ToInt32(other),
                    var other => other,
                };
                if (value == null && column.NotNull)
                {
                    throw new SqlError(515, $"Cannot insert the value NULL into column '{column.Name}', table 'Portal.dbo.{_name}'; column does not allow nulls. {statement} fails.");
                }
                values[column.Name] = value;
            }
            return values;
        }
    }
}
