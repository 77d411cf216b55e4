/*
 * Accepts SAP BW draw records, stores them and reports a status back to SAP. DrawDataUpload logs
 * an entry and an event, then checks credentials. On the test server it also dumps the payload to
 * a file. It then inserts or updates the rows and sends one status item for each distinct request
 * id through CallbackDrawStatus_OutService. That callback logs its own errors and does not rethrow
 * them, so the upload still succeeds when it fails.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using Crs.Db;
using crs.Helpers;
using Crs.Db.Integration.Smb;
using crs.model.Integration.Sap;
using crs.model.Integration.Sap.Draw;
using NLog;

namespace crslotus
{
	public class BwService : IBwService
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		public void DrawDataUpload(BwModel[] items)
		{
			try
			{
				CrsHelper.WriteEntry(Logger, "Enter SetContractData, Items count: " + items.CrsEmptyIfNull().Count());
				CrsDataHelper.LogEvent(
					WindowsIdentity.GetCurrent(),
					CeresModule.SapBwServiceAppId,
					"Веб-служба интеграции с SAP BW",
					$@"Получение данных по договорам SAP BW, {items.CrsEmptyIfNull().Count()} шт."
				);
				CrsUserNamePasswordValidator.CheckPassword();

				CrsHelper.WriteEntry(Logger, "Before call SetContractDataProc");
				// The file dump is added on the test server, but the database write below still
				// runs there, unlike in SapService.SetContractData.
				if (CrsDataHelper.IsRunningOnMidanoTestServer)
				{
					File.WriteAllText(CrsIntegrationHelper.GetTableFileName<BwModel>(), CrsHelper.Dump(items), Encoding.UTF8);
				}

				CrsIntegrationHelper.InsertOrUpdate(items);
				// Repeated request ids collapse to one status item each; e.g. 250 rows spread over
				// 3 request ids send 3 items.
				CallbackDrawStatus_OutService(
					items
						.CrsEmptyIfNull()
						.Select(f => f.RequestId)
						.Distinct()
						.Select(f => new Status_item { RequestID = f, Text = Status_itemText.Начисления_не_проверены, Status = "OK" })
						.ToArray());
			}
			catch (Exception e)
			{
				CrsHelper.WriteException(Logger, e);
				throw;
			}
			finally
			{
				CrsHelper.FlushLog();
			}
		}

		private static void CallbackDrawStatus_OutService(Status_item[] items)
		{
			try
			{
				var soap = CrsIntegrationHelper.CreateSoapClient<DrawStatus_OutService>("C_H_CER_LND", "<sap-callback-password>");
				CrsHelper.WriteEntry(Logger, soap.Url);
				// Items go out in chunks of up to 100 per SOAP call; e.g. 230 items make calls of
				// 100, 100 and 30.
				foreach (var buffer in items.Buffer(100))
				{
					soap.DrawStatus_Out(buffer.ToArray());
				}
			}
			catch (Exception e)
			{
				// The error is logged and swallowed, so a failed callback never fails the upload
				// that called it, and chunks already sent stay sent.
				CrsHelper.WriteException(Logger, e);
			}
			finally
			{
				CrsHelper.FlushLog();
			}
		}
	}
}
