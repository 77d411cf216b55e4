/*
 * Buffers event-log rows in a process-wide concurrent queue. LogEvent does no database work, so
 * entries stay in memory until FlushDbLog writes them to the database on one connection. It also
 * tells whether the machine name matches a configured server name, ignoring case.
 */
using System;
using System.Collections.Concurrent;
using System.Configuration;
using System.Security.Principal;
using Crs.Db;
using LinqToDB;

namespace crs.Helpers
{
	public static class CrsDataHelper
	{
		private static readonly ConcurrentQueue<CRS_event_log> Events = new ConcurrentQueue<CRS_event_log>();

		public static bool IsRunningOnMidanoTestServer =>
			String.Equals(ConfigurationManager.AppSettings["MidanoTestServer"], Environment.MachineName, StringComparison.OrdinalIgnoreCase);

		public static void LogEvent(WindowsIdentity identity, CeresModule module, string source, string message)
		{
			Events.Enqueue(new CRS_event_log { time = DateTime.Now, userName = identity.Name, module = module, source = source, message = message });
		}

		public static void FlushDbLog()
		{
			using (var dac = DataContextFactory.CreateCrsContext())
			{
				// Drains the queue until it is empty, inserting one row per dequeued item. Events
				// enqueued by other threads during the loop may be written in the same flush.
				while (Events.TryDequeue(out var item))
					dac.Insert(item);
			}
		}
	}
}
