// Stand-in for SQL Server and its client: SQLite runs the SQL on X.db for database=X, and a
// dependency polls its query.
global using SqlDataReader = Microsoft.Data.Sqlite.SqliteDataReader;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Data.Sqlite;

namespace System.Data.SqlClient
{
	public delegate void OnChangeEventHandler(object sender, SqlNotificationEventArgs e);

	public record SqlNotificationEventArgs(string Source, string Type, string Info);

	public class SqlConnection : SqliteConnection
	{
		public SqlConnection(string connectionString)
			: base(Regex.Replace(connectionString, "^.*database=([^;]*).*$", "Data Source=$1.db", RegexOptions.IgnoreCase))
		{
		}
	}

	public class SqlCommand : SqliteCommand
	{
		internal SqlDependency m_Dependency;

		public SqlCommand(string commandText, SqlConnection connection)
			: base(commandText.Replace("dbo.", "main."), connection)
		{
		}

		public override SqliteDataReader ExecuteReader(CommandBehavior behavior)
		{
			m_Dependency?.Watch(CommandText);
			return base.ExecuteReader(behavior);
		}
	}

	public class SqlDependency
	{
		private static SqliteConnection m_Listener;

		public event OnChangeEventHandler OnChange;

		public SqlDependency(SqlCommand command)
		{
			command.m_Dependency = this;
		}

		public static void Start(string connectionString)
		{
			m_Listener = new SqlConnection(connectionString);
			m_Listener.Open();
		}

		/// <summary>
		/// Unlike SQL Server, which pushes the notification, this stub reruns the query every
		/// second and compares the rows; Info comes only from the row count, so any change that
		/// keeps the count is reported as Update.
		/// </summary>
		internal void Watch(string query)
		{
			List<string> recorded = Rows(query);
			new Thread(() =>
			{
				List<string> now;
				do
				{
					Thread.Sleep(1000);
					now = Rows(query);
				}
				while (now.SequenceEqual(recorded));
				string info = now.Count > recorded.Count ? "Insert" : now.Count < recorded.Count ? "Delete" : "Update";
				OnChange?.Invoke(this, new SqlNotificationEventArgs("Data", "Change", info));
			}) { IsBackground = true }.Start();
		}

		private static List<string> Rows(string query)
		{
			List<string> rows = new List<string>();
			using SqliteDataReader reader = new SqliteCommand(query, m_Listener).ExecuteReader();
			while (reader.Read())
			{
				rows.Add(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(reader.GetValue)));
			}
			return rows;
		}
	}
}
