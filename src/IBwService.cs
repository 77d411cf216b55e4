/*
 * WCF contract with the single DrawDataUpload operation that BwService implements.
 */
using System.ServiceModel;
using crs.model.Integration.Sap;

namespace crslotus
{
	[ServiceContract]
	public interface IBwService
	{
		[OperationContract]
		void DrawDataUpload(BwModel[] items);
	}
}
