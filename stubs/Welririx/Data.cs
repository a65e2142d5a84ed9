// Stand-in for the maker's data layer (Welririx.Core.Data): the provider over the SQLite
// database file named by the "DatabaseFile" setting, named transactions, query criteria and
// paged result sets.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace Welririx.Core.Data
{
	public enum ComparisonOperator { Equals, Like, LessThanOrEquals, IsNotEqualToNULL }
	public enum Concatinator { And, Or }
	public enum OrderByDirection { Ascending, Descending }
	public enum DataType { Type_Integer, Type_String, Type_Decimal, Type_Date }

	/// <summary>One criterion or ordering on a product's "Table.Column" (or a whole table).</summary>
	public class IDOperativeByCommonID
	{
		public IDOperativeByCommonID(string product, string commonId) { Product = product; CommonID = commonId; }
		public IDOperativeByCommonID(string product, string commonId, ComparisonOperator op, object value) : this(product, commonId) { Operator = op; Value = value; IsCriterion = true; }
		public IDOperativeByCommonID(string product, string commonId, OrderByDirection order) : this(product, commonId) { Order = order; IsOrder = true; }

		public string Product { get; private set; }
		public string CommonID { get; private set; }
		public ComparisonOperator Operator { get; private set; }
		public object Value { get; private set; }
		public OrderByDirection Order { get; private set; }
		public bool IsCriterion { get; private set; }
		public bool IsOrder { get; private set; }
		public string Column { get { int i = CommonID.IndexOf('.'); return i < 0 ? null : CommonID.Substring(i + 1); } }
	}

	public class IDOpNestCollection
	{
		public IDOpNestCollection(DBOperativeCollection inner, Concatinator within, Concatinator outer) { Inner = inner; Within = within; Outer = outer; }
		public DBOperativeCollection Inner { get; private set; }
		public Concatinator Within { get; private set; }
		public Concatinator Outer { get; private set; }
	}

	public class DBOperativeCollection : List<object>
	{
		public void Add(IDOperativeByCommonID op) { base.Add(op); }
		public void Add(IDOpNestCollection nest) { base.Add(nest); }

		/// <summary>The criteria joined with the concatenator, as SQL with parameters.</summary>
		public string ToSql(Concatinator join, List<object> args)
		{
			var parts = new List<string>();
			foreach (object o in this)
			{
				var op = o as IDOperativeByCommonID;
				var nest = o as IDOpNestCollection;
				if (op != null && op.IsCriterion)
				{
					string col = "\"" + op.Column.Replace("\"", "") + "\"";
					switch (op.Operator)
					{
						case ComparisonOperator.IsNotEqualToNULL: parts.Add(col + " IS NOT NULL"); continue;
						case ComparisonOperator.Like: parts.Add(col + " LIKE @p" + args.Count); break;
						case ComparisonOperator.LessThanOrEquals: parts.Add(col + " <= @p" + args.Count); break;
						default: parts.Add(col + " = @p" + args.Count); break;
					}
					args.Add(op.Value);
				}
				else if (nest != null)
				{
					string inner = nest.Inner.ToSql(nest.Within, args);
					if (inner.Length > 0) parts.Add("(" + inner + ")");
				}
			}
			return string.Join(join == Concatinator.And ? " AND " : " OR ", parts);
		}

		public string Table
		{
			get { return this.OfType<IDOperativeByCommonID>().Select(o => o.CommonID.Split('.')[0]).FirstOrDefault(); }
		}
	}

	/// <summary>
	/// Connections to the SQLite file of the "DatabaseFile" setting; a missing file is made from
	/// schema.sql then sample.sql in the "DataScripts" folder. Commands take their values as
	/// parameters @p0, @p1, … A named transaction holds one connection for the thread until it
	/// is committed or rolled back.
	/// </summary>
	public class DataProvider
	{
		public static readonly DataProvider Instance = new DataProvider();
		private static readonly object m_CreateLock = new object();

		[ThreadStatic] private static SqliteTransaction t_Transaction;
		[ThreadStatic] private static string t_TransactionName;

		public static string ResolvePath(string setting)
		{
			string value = ServerApplication.GetSetting(setting) ?? "";
			if (value.StartsWith("~/")) value = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, value.Substring(2));
			return value;
		}

		public static void EnsureDatabase()
		{
			string file = ResolvePath("DatabaseFile");
			lock (m_CreateLock)
			{
				if (File.Exists(file)) return;
				string scripts = ResolvePath("DataScripts");
				string temp = file + ".new";
				if (File.Exists(temp)) File.Delete(temp);
				using (var con = new SqliteConnection("Data Source=" + temp))
				{
					con.Open();
					foreach (string script in new[] { "schema.sql", "sample.sql" })
						using (var cmd = new SqliteCommand(File.ReadAllText(Path.Combine(scripts, script)), con))
							cmd.ExecuteNonQuery();
				}
				SqliteConnection.ClearAllPools();
				File.Move(temp, file);
			}
		}

		private SqliteConnection Open()
		{
			EnsureDatabase();
			var con = new SqliteConnection("Data Source=" + ResolvePath("DatabaseFile"));
			con.Open();
			return con;
		}

		private T Run<T>(string sql, object[] args, Func<SqliteCommand, T> body)
		{
			SqliteConnection con = t_Transaction != null ? t_Transaction.Connection : Open();
			try
			{
				using (var cmd = new SqliteCommand(sql, con))
				{
					if (t_Transaction != null) cmd.Transaction = t_Transaction;
					for (int i = 0; i < args.Length; i++)
						cmd.Parameters.AddWithValue("@p" + i, ToDb(args[i]));
					return body(cmd);
				}
			}
			finally
			{
				if (t_Transaction == null) con.Dispose();
			}
		}

		private static object ToDb(object value)
		{
			if (value == null) return DBNull.Value;
			if (value is bool) return (bool)value ? 1 : 0;
			if (value is decimal) return (double)(decimal)value;
			if (value is Enum) return value.ToString();
			return value;
		}

		public DataTable Query(string sql, params object[] args)
		{
			return Run(sql, args, cmd =>
			{
				var raw = new DataTable();
				using (var reader = cmd.ExecuteReader()) raw.Load(reader);
				return Typed(raw);
			});
		}

		/// <summary>The table with integers as int (keys) and computed numbers as decimal (money).</summary>
		private static DataTable Typed(DataTable raw)
		{
			var table = new DataTable();
			foreach (DataColumn c in raw.Columns)
				table.Columns.Add(c.ColumnName, c.DataType == typeof(long) ? typeof(int) : c.DataType == typeof(double) ? typeof(decimal) : c.DataType);
			foreach (DataRow r in raw.Rows)
				table.Rows.Add(r.ItemArray.Select((v, i) => v is DBNull ? v : raw.Columns[i].DataType == typeof(double) ? (object)Math.Round(Convert.ToDecimal(v), 4)
					: raw.Columns[i].DataType == typeof(long) ? Convert.ToInt32(v) : v).ToArray());
			return table;
		}

		public int Execute(string sql, params object[] args)
		{
			return Run(sql, args, cmd => cmd.ExecuteNonQuery());
		}

		public object Scalar(string sql, params object[] args)
		{
			return Run(sql, args, cmd => cmd.ExecuteScalar());
		}

		/// <summary>Runs an INSERT and answers the new row's key.</summary>
		public int Insert(string sql, params object[] args)
		{
			return Run(sql, args, cmd =>
			{
				cmd.ExecuteNonQuery();
				cmd.CommandText = "SELECT last_insert_rowid()";
				cmd.Parameters.Clear();
				return Convert.ToInt32(cmd.ExecuteScalar());
			});
		}

		public int GetInt(object value)
		{
			return value == null || value is DBNull ? 0 : Convert.ToInt32(value);
		}

		public decimal GetDecimal(object value)
		{
			return value == null || value is DBNull ? 0m : Math.Round(Convert.ToDecimal(value), 2);
		}

		public bool InTransaction { get { return t_Transaction != null; } }

		public Result BeginTransaction(string name)
		{
			if (t_Transaction != null) return Result.Success;
			t_Transaction = Open().BeginTransaction();
			t_TransactionName = name;
			return Result.Success;
		}

		public Result CommitTransaction(string name)
		{
			if (t_Transaction == null || t_TransactionName != name) return Result.Success;
			var con = t_Transaction.Connection;
			t_Transaction.Commit();
			End(con);
			return Result.Success;
		}

		public Result RollBackTransaction(string name)
		{
			if (t_Transaction == null) return Result.Success;
			var con = t_Transaction.Connection;
			t_Transaction.Rollback();
			End(con);
			return Result.Success;
		}

		private static void End(SqliteConnection con)
		{
			t_Transaction.Dispose();
			t_Transaction = null;
			t_TransactionName = null;
			con.Dispose();
		}

		/// <summary>Runs the body in a transaction of its own, or in the one already open.</summary>
		public Result InTransactionDo(string name, Func<Result> body)
		{
			if (InTransaction) return body();
			BeginTransaction(name);
			try
			{
				Result r = body();
				if (r.IsSuccess) CommitTransaction(name); else RollBackTransaction(name);
				return r;
			}
			catch
			{
				RollBackTransaction(name);
				throw;
			}
		}
	}
}

namespace Welririx.Core.Data.Paging
{
	/// <summary>A table of a paged result set.</summary>
	public class DataTablePager
	{
		public DataTablePager(DataTable table) { Table = table; AutoPage = true; }
		public DataTable Table { get; private set; }
		public bool AutoPage { get; set; }
		public DataRowCollection Rows { get { return Table.Rows; } }
	}

	public class DataSetPager
	{
		public DataSetPager(params DataTable[] tables) { Tables = tables.Select(t => new DataTablePager(t)).ToList(); }
		public List<DataTablePager> Tables { get; private set; }
	}
}
