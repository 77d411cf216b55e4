/*
 * Holds the database layer: an enum naming the modules that write event-log entries, a linq2db
 * connection bound to the configuration entry named "Crs", a factory that opens one such
 * connection per call, and two mapped row classes. Callers get a connection from CreateCrsContext
 * and dispose it when done. Event-log rows are added with a plain insert, while classes marked
 * with [PrimaryKey] can be upserted by key.
 */
using System;
using LinqToDB;
using LinqToDB.Data;
using LinqToDB.Mapping;

namespace Crs.Db
{
	/// <summary>
	/// Members take the values 0, 1 and 2 in declaration order, so inserting or reordering members
	/// changes which number each name has.
	/// </summary>
	public enum CeresModule
	{
		AgreementServiceAppId,
		SapBwServiceAppId,
		SapTransactionServiceAppId
	}

	public class CrsDataContext : DataConnection
	{
		/// <summary>
		/// The string names a connection configuration entry, not a literal connection string, so
		/// the connection settings come from configuration.
		/// </summary>
		public CrsDataContext() : base("Crs")
		{
		}

		/// <summary>
		/// Each read returns a new query root over the table. No rows are loaded until the query is
		/// enumerated.
		/// </summary>
		public ITable<CRS_sap_spp> CRS_sap_spp => this.GetTable<CRS_sap_spp>();
	}

	public static class DataContextFactory
	{
		/// <summary>
		/// Returns a new, separately owned connection every time, so the caller must dispose it, as
		/// the using blocks elsewhere do.
		/// </summary>
		public static CrsDataContext CreateCrsContext()
		{
			return new CrsDataContext();
		}
	}

	/// <summary>
	/// Has no key attribute, so it suits the plain inserts done by FlushDbLog but not a key-matched
	/// merge.
	/// </summary>
	public class CRS_event_log
	{
		public DateTime time { get; set; }
		public string userName { get; set; }
		public CeresModule module { get; set; }
		public string source { get; set; }
		public string message { get; set; }
	}

	public class CRS_sap_spp
	{
		/// <summary>
		/// The sole key column, so a merge matched with OnTargetKey pairs rows by uidSpp alone.
		/// </summary>
		[PrimaryKey] public string uidSpp { get; set; }
		public string locality { get; set; }
		public DateTime timeCreation { get; set; }
		public DateTime timeEditing { get; set; }
		public string uidSmbGtm { get; set; }
		public string WellName { get; set; }
		public string creatorName { get; set; }
		public string editorName { get; set; }
		public string uidSmbLocality { get; set; }
		public string DepositName { get; set; }
		public string DzoCode { get; set; }
		public string ClusterName { get; set; }
		public string ManualClusterName { get; set; }
		public string ManualDepositName { get; set; }
		public string ManualWellName { get; set; }
		public string ParsedClusterName { get; set; }
		public string ParsedDepositName { get; set; }
		public string ParsedWellName { get; set; }
		public string SppName { get; set; }
		public int dn7SubType { get; set; }
		public int dn7Type { get; set; }
		public bool manualSmbWell { get; set; }
		public DateTime? maxTransactionDate { get; set; }
		public DateTime? minTransactionDate { get; set; }
		public bool notCostSpp { get; set; }
		public int mtoTzrDrilling { get; set; }
		public int mtoTzrOsvoenie { get; set; }
		public DateTime? dateExcludeFromNzs { get; set; }
		public string designSolution { get; set; }
		public string sapWellType { get; set; }
		public string uSppId { get; set; }
		public DateTime? fixedAssetsDate { get; set; }
		public decimal? postingAmount { get; set; }
		public DateTime? postingDate { get; set; }
		public DateTime? sapChangeDate { get; set; }
		public bool isDeleted { get; set; }
	}
}
