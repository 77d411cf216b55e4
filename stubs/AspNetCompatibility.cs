// Stand-in for WCF's ASP.NET compatibility mode, which Mono's WCF lacks: a service behavior that sets
// HttpContext.Current to the request's context for each operation call and clears it afterwards.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Web;

namespace crslotus.Stubs
{
	public class AspNetCompatibilityBehavior : BehaviorExtensionElement, IServiceBehavior, ICallContextInitializer
	{
		public override Type BehaviorType => typeof(AspNetCompatibilityBehavior);

		protected override object CreateBehavior()
		{
			return this;
		}

		public void AddBindingParameters(ServiceDescription description, ServiceHostBase host, Collection<ServiceEndpoint> endpoints, BindingParameterCollection parameters)
		{
		}

		/// <summary>
		/// This checks nothing, whereas WCF's compatibility mode validates each service's
		/// AspNetCompatibilityRequirements attribute.
		/// </summary>
		public void Validate(ServiceDescription description, ServiceHostBase host)
		{
		}

		public void ApplyDispatchBehavior(ServiceDescription description, ServiceHostBase host)
		{
			foreach (ChannelDispatcher channel in host.ChannelDispatchers)
				foreach (var endpoint in channel.Endpoints)
					foreach (var operation in endpoint.DispatchRuntime.Operations)
						operation.CallContextInitializers.Add(this);
		}

		public object BeforeInvoke(InstanceContext instanceContext, IClientChannel channel, Message message)
		{
			HttpContext.Current = (HttpContext)Read(Read(OperationContext.Current.RequestContext, "Context"), "Source");
			return null;
		}

		public void AfterInvoke(object state)
		{
			HttpContext.Current = null;
		}

		private static object Read(object obj, string name)
		{
			return obj.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(obj, null);
		}
	}
}
