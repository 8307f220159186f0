/*
 * Prints a query's rows once, then reports any query notification SQL Server sends for that
 * result. The dependency is bound to the command and the listener started before the reader runs,
 * and Main blocks on Enter so a change can arrive.
 */
using System;
using System.Data.SqlClient;

namespace Dependency
{
	internal class SqlDependencyDemo
	{
		[STAThread]
		private static void Main(string[] args)
		{
			using SqlConnection cnn = new SqlConnection("server=.;integrated security=sspi;database=AdventureWorks");
			SqlCommand cmd = new SqlCommand("Select job_id, job_desc from dbo.newjobs", cnn);

			try
			{
				// Binding happens before execution because the notification subscription is
				// registered when this command runs.
				SqlDependency dep = new SqlDependency(cmd);
				dep.OnChange += new OnChangeEventHandler(MyOnChanged);

				SqlDependency.Start(cnn.ConnectionString);

				cnn.Open();
				Console.WriteLine("before executereader");
				using SqlDataReader dr = cmd.ExecuteReader();

				while (dr.Read())
				{
					Console.WriteLine(dr[0]);
				}

				Console.WriteLine("Press Enter to continue");
				Console.ReadLine();
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
				Console.WriteLine(e.StackTrace);
			}
		}

		private static void MyOnChanged(object caller, SqlNotificationEventArgs e)
		{
			Console.WriteLine("hit my on changed");
			Console.WriteLine("Source " + e.Source);
			Console.WriteLine("Type " + e.Type);
			Console.WriteLine("Info " + e.Info);

			Console.WriteLine(caller.GetType());
		}
	}
}
