/*
 * Wraps NLog calls, serializes any object to XML text, and turns a null sequence into an empty
 * one. InsertOrUpdate uses that last step so its merge source is never null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NLog;

namespace crs.Helpers
{
	public static class CrsHelper
	{
		public static void WriteEntry(ILogger logger, string message)
		{
			logger.Info(message);
		}

		public static void WriteException(ILogger logger, Exception exception)
		{
			logger.Error(exception);
		}

		public static void FlushLog()
		{
			LogManager.Flush();
		}

		public static string Dump(object obj)
		{
			using (var writer = new StringWriter())
			{
				// Serializes by the runtime type, so derived members are included. A null obj
				// throws at GetType.
				new XmlSerializer(obj.GetType()).Serialize(writer, obj);
				return writer.ToString();
			}
		}

		public static IEnumerable<T> CrsEmptyIfNull<T>(this IEnumerable<T> source)
		{
			return source ?? Enumerable.Empty<T>();
		}
	}
}
