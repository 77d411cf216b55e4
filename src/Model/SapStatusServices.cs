/*
 * Three SOAP client proxies send status reports back for batches of requests identified by
 * RequestID. Each proxy sits in its own namespace with its own Status_item and enum, so the same
 * type names never collide. Every send is one-way: Invoke posts the document and returns without
 * reading a response. The contract and transaction reports carry a single-member status enum. The
 * draw report carries a free-text Status plus an enum Text.
 */
using System.Web.Services;
using System.Web.Services.Protocols;

namespace crs.model.Integration.Sap.Contract
{
	public class Status_item
	{
		public string RequestID { get; set; }
		public Status_itemStatus Status { get; set; }
	}

	public enum Status_itemStatus
	{
		/// <summary>
		/// XmlSerializer writes an enum by its member name, so this name is the value sent;
		/// renaming it changes the message.
		/// </summary>
		Проведено
	}

	/// <summary>
	/// The binding name and namespace set the SOAP namespace of the request elements.
	/// </summary>
	[WebServiceBinding(Name = "ContractsStatus_OutBinding", Namespace = "urn:crs:sap")]
	public class ContractsStatus_OutService : SoapHttpClientProtocol
	{
		[SoapDocumentMethod(OneWay = true)]
		public void ContractsStatus_Out(Status_item[] items)
		{
			// Invoke finds the SOAP metadata by method name, so this string must match the name of
			// the method that carries the attribute.
			Invoke("ContractsStatus_Out", new object[] { items });
		}
	}
}

namespace crs.model.Integration.Sap.Transaction
{
	public class Status_item
	{
		public string RequestID { get; set; }
		public Status_itemStatus Status { get; set; }
	}

	public enum Status_itemStatus
	{
		Проведено
	}

	[WebServiceBinding(Name = "TransactionsStatus_OutBinding", Namespace = "urn:crs:sap")]
	public class TransactionsStatus_OutService : SoapHttpClientProtocol
	{
		[SoapDocumentMethod(OneWay = true)]
		public void TransactionsStatus_Out(Status_item[] items)
		{
			Invoke("TransactionsStatus_Out", new object[] { items });
		}
	}
}

namespace crs.model.Integration.Sap.Draw
{
	public class Status_item
	{
		public string RequestID { get; set; }
		public string Status { get; set; }
		public Status_itemText Text { get; set; }
	}

	public enum Status_itemText
	{
		/// <summary>
		/// The member name, underscores included, is what XmlSerializer puts on the wire.
		/// </summary>
		Начисления_не_проверены
	}

	[WebServiceBinding(Name = "DrawStatus_OutBinding", Namespace = "urn:crs:sap")]
	public class DrawStatus_OutService : SoapHttpClientProtocol
	{
		[SoapDocumentMethod(OneWay = true)]
		public void DrawStatus_Out(Status_item[] items)
		{
			Invoke("DrawStatus_Out", new object[] { items });
		}
	}
}
