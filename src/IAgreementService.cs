/*
 * WCF contract that exposes only SetData; Test and Test2 on the implementing class are not part of
 * it.
 */
using System;
using System.ServiceModel;
using crs.model.Integration.Lotus;

namespace crslotus
{
	[ServiceContract]
	public interface IAgreementService
	{
		[OperationContract]
		void SetData(AgreementItem[] items, DateTime timeFrom, DateTime timeTo);
	}
}
