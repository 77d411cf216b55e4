/*
 * Receives agreement records from the Lotus side and stores them. SetData logs an event, checks
 * the Basic credentials on the HTTP request, then passes the items and the time window to the
 * integration helper. Test and Test2 run only the credential check and return a value once it
 * passes.
 */
using System;
using System.Security.Principal;
using System.Threading.Tasks;
using crs.model.Integration.Lotus;
using Crs.Db;
using crs.Helpers;
using Crs.Db.Integration.Smb;
using crs.model.Integration.Sap;
using crs.model.Integration.Sap.Contract;
using NLog;

namespace crslotus
{
	public class AgreementService : IAgreementService
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		public void SetData(AgreementItem[] items, DateTime timeFrom, DateTime timeTo)
		{
			// The event is logged before the credential check, so rejected calls still leave an
			// event. A null items array fails on items.Length and is rethrown through the catch.
			try
			{
				CrsDataHelper.LogEvent(
					WindowsIdentity.GetCurrent(),
					CeresModule.AgreementServiceAppId,
					"Веб-служба интеграции СЭД",
					$@"Получение данных по договорам СЭД Lotus, {items.Length} шт.");
				CrsUserNamePasswordValidator.CheckPassword();

				CrsIntegrationHelper.InsertOrUpdate(items, timeFrom, timeTo);
			}
			catch (Exception exc)
			{
				Logger.Error(exc);
				throw;
			}
			finally
			{
				// Both logs are flushed on success and on failure, after any error has been
				// written.
				CrsHelper.FlushLog();
				CrsDataHelper.FlushDbLog();
			}
		}

		public string Test(int anyNum)
		{
			CrsUserNamePasswordValidator.CheckPassword();

			return "You pass " + anyNum;
		}

		public Task<string> Test2()
		{
			CrsUserNamePasswordValidator.CheckPassword();

			return Task.FromResult(DateTime.Now.ToLongTimeString());
		}
	}
}
