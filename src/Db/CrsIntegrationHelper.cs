/*
 * Stores batches of mapped rows with one MERGE statement per call, builds a per-type temp XML file
 * path, and creates SOAP clients whose endpoint comes from appSettings, keyed by the client
 * class's own name.
 */
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Web.Services.Protocols;
using crs.Helpers;
using LinqToDB;
using NLog;

namespace Crs.Db.Integration.Smb
{
	public static class CrsIntegrationHelper
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Rows are matched on the primary key columns of T, so T needs [PrimaryKey]. A null array
		/// merges an empty source. timeFrom and timeTo only appear in the log line.
		/// </summary>
		public static void InsertOrUpdate<T>(T[] items, DateTime? timeFrom = null, DateTime? timeTo = null) where T : class
		{
			using (var dac = DataContextFactory.CreateCrsContext())
			{
				var count = dac.GetTable<T>()
					.Merge()
					.Using(items.CrsEmptyIfNull())
					.OnTargetKey()
					.InsertWhenNotMatched()
					.UpdateWhenMatched()
					.Merge();
				CrsHelper.WriteEntry(Logger, $"{typeof(T).Name}: {count} rows stored, period {timeFrom} - {timeTo}");
			}
		}

		public static string GetTableFileName<T>()
		{
			return Path.Combine(Path.GetTempPath(), typeof(T).Name + ".xml");
		}

		public static T CreateSoapClient<T>(string userName, string password) where T : SoapHttpClientProtocol, new()
		{
			// For example, ContractsStatus_OutService reads
			// appSettings["ContractsStatus_OutService"]. A missing key leaves Url null.
			return new T { Url = ConfigurationManager.AppSettings[typeof(T).Name], Credentials = new NetworkCredential(userName, password) };
		}
	}
}
