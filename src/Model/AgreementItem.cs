/*
 * Agreement row keyed on Id, so key-matched merges pair rows by Id.
 */
using System;
using LinqToDB.Mapping;

namespace crs.model.Integration.Lotus
{
	public class AgreementItem
	{
		[PrimaryKey] public string Id { get; set; }
		public string Number { get; set; }
		public DateTime? Date { get; set; }
		public decimal? Amount { get; set; }
	}
}
