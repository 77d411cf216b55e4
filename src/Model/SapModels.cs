/*
 * Three row shapes that differ only in SppCode versus Number. Each is keyed on Id alone, so a
 * key-matched upsert replaces the row with the same Id. RequestId and the other columns play no
 * part in matching.
 */
using System;
using LinqToDB.Mapping;

namespace crs.model.Integration.Sap
{
	public class SapTransaction
	{
		[PrimaryKey] public string Id { get; set; }
		public string RequestId { get; set; }
		public string SppCode { get; set; }
		public DateTime? Date { get; set; }
		public decimal? Amount { get; set; }
	}

	public class SapContract
	{
		[PrimaryKey] public string Id { get; set; }
		public string RequestId { get; set; }
		public string Number { get; set; }
		public DateTime? Date { get; set; }
		public decimal? Amount { get; set; }
	}

	public class BwModel
	{
		[PrimaryKey] public string Id { get; set; }
		public string RequestId { get; set; }
		public string SppCode { get; set; }
		public DateTime? Date { get; set; }
		public decimal? Amount { get; set; }
	}
}
