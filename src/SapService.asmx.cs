/*
 * Receives SAP transaction, contract and SPP data. SetTransactionData and SetContractData log and
 * check credentials, store the items, and then report one status for each distinct request id back
 * to SAP. The report goes through a callback that sends batches of 100 and only logs its own
 * errors. Off the test server SetContractData writes to the database; on the test server it writes
 * a file instead. SetSppData does no credential check and merges directly into the SPP table.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Text;
using Crs.Db;
using Crs.Db.Integration.Smb;
using crs.Helpers;
using crs.model.Integration.Sap;
using Contract = crs.model.Integration.Sap.Contract;
using Transaction = crs.model.Integration.Sap.Transaction;
using LinqToDB;
using NLog;

namespace crslotus
{
	public class SapService : ISapService
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		public void SetTransactionData(SapTransaction[] items, DateTime timeFrom, DateTime timeTo)
		{
			try
			{
				CrsHelper.WriteEntry(Logger, "Enter SetTransactionData, Items count: " + items.CrsEmptyIfNull().Count());
				CrsDataHelper.LogEvent(
					WindowsIdentity.GetCurrent(),
					CeresModule.SapTransactionServiceAppId,
					"Веб-служба интеграции САПФИР",
					$@"Получение данных по проводкам, {items.CrsEmptyIfNull().Count()} шт."
				);
				CrsUserNamePasswordValidator.CheckPassword();
				CrsIntegrationHelper.InsertOrUpdate(items, timeFrom, timeTo);
				// Each distinct request id gets one status item. A callback failure is logged
				// inside the callback and does not fail this call.
				CallbackTransactionsStatus_OutService(items
					.CrsEmptyIfNull()
					.Select(f => f.RequestId)
					.Distinct()
					.Select(f => new Transaction.Status_item { RequestID = f, Status = Transaction.Status_itemStatus.Проведено }).ToArray());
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

		public void SetContractData(SapContract[] items, DateTime timeFrom, DateTime timeTo)
		{
			try
			{
				CrsHelper.WriteEntry(Logger, "Enter SetContractData, Items count: " + items.CrsEmptyIfNull().Count());
				// This is logged under the same application id as SetTransactionData; only the
				// message text differs.
				CrsDataHelper.LogEvent(
					WindowsIdentity.GetCurrent(),
					CeresModule.SapTransactionServiceAppId,
					"Веб-служба интеграции САПФИР",
					$@"Получение данных по договорам САПФИР, {items.CrsEmptyIfNull().Count()} шт."
				);
				CrsUserNamePasswordValidator.CheckPassword();

				CrsHelper.WriteEntry(Logger, "Before call SetContractDataProc");
				// On the test server the payload goes only to a file and the database is left
				// untouched, yet the callback below still sends the same status for every request.
				if (CrsDataHelper.IsRunningOnMidanoTestServer)
				{
					File.WriteAllText(CrsIntegrationHelper.GetTableFileName<SapContract>(), CrsHelper.Dump(items), Encoding.UTF8);
				}
				else
				{
					CrsIntegrationHelper.InsertOrUpdate(items, timeFrom, timeTo);
				}

				CallbackContractsStatus_OutService(items
					.CrsEmptyIfNull()
					.Select(f => f.RequestId)
					.Distinct()
					.Select(f => new Contract.Status_item { RequestID = f, Status = Contract.Status_itemStatus.Проведено })
					.ToArray());

				CrsHelper.WriteEntry(Logger, "After call SetContractDataProc");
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

		private static void CallbackTransactionsStatus_OutService(Transaction.Status_item[] items)
		{
			try
			{
				var soap = CrsIntegrationHelper.CreateSoapClient<Transaction.TransactionsStatus_OutService>("C_H_CER_LND", "<sap-callback-password>");
				CrsHelper.WriteEntry(Logger, soap.Url);
				// Statuses go out in chunks of up to 100; e.g. 250 items make calls of 100, 100
				// and 50. Any error is logged and not rethrown.
				foreach (var buffer in items.Buffer(100))
				{
					soap.TransactionsStatus_Out(buffer.ToArray());
				}
			}
			catch (Exception e)
			{
				CrsHelper.WriteException(Logger, e);
			}
			finally
			{
				CrsHelper.FlushLog();
			}
		}

		private static void CallbackContractsStatus_OutService(Contract.Status_item[] items)
		{
			try
			{
				var soap = CrsIntegrationHelper.CreateSoapClient<Contract.ContractsStatus_OutService>("C_H_CER_LND", "<sap-callback-password>");
				CrsHelper.WriteEntry(Logger, soap.Url);
				// Same batching as the transaction callback. A failure partway through leaves the
				// earlier chunks sent.
				foreach (var buffer in items.Buffer(100))
				{
					soap.ContractsStatus_Out(buffer.ToArray());
				}
			}
			catch (Exception e)
			{
				CrsHelper.WriteException(Logger, e);
			}
			finally
			{
				CrsHelper.FlushLog();
			}
		}

		/// <summary>
		/// The return value is the row count from the merge plus the number of rows flagged as
		/// deleted. A null data array throws and is rethrown from the catch.
		/// </summary>
		public int SetSppData(SapSppInfo[] data)
		{
			try
			{
				using (var dac = DataContextFactory.CreateCrsContext())
				{
					int count = 0;

					// Only records not flagged as deleted become merge sources, so isDeleted is
					// false in all of them. Columns that SAP does not supply get fixed defaults so
					// that inserted rows are fully populated.
					var records = data
						.Where(f => f.IsDeleted != true)
						.Select(f =>
							new CRS_sap_spp
							{
								uidSpp = f.SppCode,
								locality = null,
								timeCreation = DateTime.Now,
								timeEditing = DateTime.Now,
								uidSmbGtm = null,
								WellName = null,
								creatorName = null,
								editorName = null,
								uidSmbLocality = null,
								DepositName = null,
								DzoCode = null,
								ClusterName = null,
								ManualClusterName = null,
								ManualDepositName = null,
								ManualWellName = null,
								ParsedClusterName = null,
								ParsedDepositName = null,
								ParsedWellName = null,
								SppName = null,
								dn7SubType = 0,
								dn7Type = 0,
								manualSmbWell = false,
								maxTransactionDate = null,
								minTransactionDate = null,
								notCostSpp = false,
								mtoTzrDrilling = 0,
								mtoTzrOsvoenie = 0,
								dateExcludeFromNzs = null,
								designSolution = null,
								sapWellType = null,

								uSppId = f.SppFrozenCode,
								fixedAssetsDate = f.FixedAssetsDate,
								postingAmount = (decimal?)f.PostingAmount,
								postingDate = f.PostingDate,
								sapChangeDate = f.SppChangeDate,
								isDeleted = f.IsDeleted == true
							}).ToArray();
					// Rows are matched on the table's primary key. New codes are inserted with
					// every field above. Matched rows update only the six SAP-supplied columns,
					// which leaves the manual, parsed and name columns and timeEditing as they
					// were. A matched row that was deleted earlier comes back with isDeleted
					// false.
					count += dac.CRS_sap_spp
						.Merge()
						.Using(records)
						.OnTargetKey()
						.InsertWhenNotMatched()
						.UpdateWhenMatched((t, s) => new CRS_sap_spp
						{
							uSppId = s.uSppId,
							fixedAssetsDate = s.fixedAssetsDate,
							postingAmount = s.postingAmount,
							postingDate = s.postingDate,
							sapChangeDate = s.sapChangeDate,
							isDeleted = s.isDeleted,
						})
						.Merge();

					// Deleted codes are flagged, never removed, and codes not in the table are
					// ignored; e.g. three deleted codes of which two exist add 2. This step runs
					// after the merge, so a code sent both live and deleted ends up flagged.
					var delIds = data.Where(f => f.IsDeleted == true).Select(f => f.SppCode).ToArray();
					count += dac.CRS_sap_spp.Where(f => delIds.Contains(f.uidSpp)).Set(f => f.isDeleted, true).Update();

					return count;
				}
			}
			catch (Exception exc)
			{
				// Errors are logged and rethrown, but unlike the other methods this one does not
				// flush the log.
				Logger.Error(exc);
				throw;
			}
		}
	}
}
