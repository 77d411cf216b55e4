/*
 * Checks a user name and password against a fixed in-memory list. The static constructor fills the
 * list once per process and swaps in a smaller set when CrsDataHelper reports the test server.
 * Validate fits the WCF validator base class and is also used by CheckPassword. CheckPassword
 * reads Basic credentials from the current HTTP request so that service methods can check them
 * directly.
 */
using System;
using System.Collections.Generic;
using System.IdentityModel.Selectors;
using System.Linq;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Web;
using crs.Helpers;
using NLog;

namespace crslotus
{
	public class CrsUserNamePasswordValidator : UserNamePasswordValidator
	{
		private static readonly ILogger Logger = LogManager.GetCurrentClassLogger();

		#region Constructors and Destructors

		static CrsUserNamePasswordValidator()
		{
			// Passwords is declared further down, but static field initializers always run before
			// the static constructor body, so the list already exists here.
			Passwords.Clear();
			Passwords.Add(Tuple.Create("lotus", "<lotus-password>"));
			Passwords.Add(Tuple.Create("crslotus", "<lotus-password>"));
			Passwords.Add(Tuple.Create("sap", "<sap-password>"));
			Passwords.Add(Tuple.Create("crssap", "<sap-password>"));
			// On the test server only the two entries below remain, and the crs-prefixed names are
			// no longer accepted.
			if (!CrsDataHelper.IsRunningOnMidanoTestServer)
				return;
			Passwords.Clear();
			Passwords.Add(Tuple.Create("sap", "<test-password>"));
			Passwords.Add(Tuple.Create("lotus", "<test-password>"));
		}

		#endregion

		public override void Validate(string userName, string password)
		{
			if (userName == null || password == null)
				throw new FaultException("Username or Password were not set.");

			// User names compare case-insensitively and passwords exactly; e.g. "SAP" with the
			// right password passes, but a password that differs only in case fails.
			if (!Passwords.Any(f => String.Equals(f.Item1, userName, StringComparison.InvariantCultureIgnoreCase) && f.Item2 == password)
			)
				throw new FaultException("Unknown Username or Incorrect Password (u: " + userName + ")");
		}

		public static void CheckPassword()
		{
			try
			{
				// HttpContext.Current is null outside an ASP.NET request, and the resulting
				// exception goes to the catch below.
				string authHeader = HttpContext.Current.Request.Headers[HttpRequestHeader.Authorization.ToString()];
				if (String.IsNullOrWhiteSpace(authHeader))
					throw new FaultException("Username or Password were not set.");

				// This removes "Basic " wherever it appears, not only at the start. The remainder
				// must be valid base64, or Convert throws a FormatException.
				authHeader = authHeader.Replace("Basic ", "");
				var data = Encoding.ASCII.GetString(Convert.FromBase64String(authHeader)).Split(':');
				// A password that contains ':' splits into more than two parts and is rejected;
				// e.g. "u:p:q" gives three parts.
				if (data.Length != 2)
					throw new FaultException("Username or Password were not set.");
				var validator = new CrsUserNamePasswordValidator();
				validator.Validate(data[0], data[1]);
			}
			catch (Exception e)
			{
				// Every error, including the FaultExceptions above, is logged and flushed, then
				// rethrown unchanged.
				Logger.Error(e);
				CrsHelper.FlushLog();
				throw;
			}
		}

		#region Fields

		private static readonly List<Tuple<string /*UserName*/, string /*Password*/ >> Passwords = new List<Tuple<string, string>>();

		#endregion
	}
}
