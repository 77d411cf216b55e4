/*
 * Declares the SAP service contract and the SapSppInfo record that SetSppData receives. Every
 * SapSppInfo member except the two codes is nullable, so a sender can leave it out. An IsDeleted
 * value of true makes SetSppData flag the code as deleted instead of merging it.
 */
using System;
using System.ServiceModel;
using crs.model.Integration.Sap;

namespace crslotus
{
	public class SapSppInfo
	{
		public string SppCode { get; set; }
		public string SppFrozenCode { get; set; }
		public DateTime? SppChangeDate { get; set; }
		public DateTime? FixedAssetsDate { get; set; }
		/// <summary>
		/// Only an explicit true counts as deleted; null and false are both treated as a live
		/// record.
		/// </summary>
		public bool? IsDeleted { get; set; }
		public DateTime? PostingDate { get; set; }
		public double? PostingAmount { get; set; }
	}

	[ServiceContract]
	public interface ISapService
	{
		[OperationContract]
		void SetTransactionData(SapTransaction[] items, DateTime timeFrom, DateTime timeTo);

		[OperationContract]
		void SetContractData(SapContract[] items, DateTime timeFrom, DateTime timeTo);

		[OperationContract]
		int SetSppData(SapSppInfo[] data);
	}
}
