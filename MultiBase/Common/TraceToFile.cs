using System;
using System.IO;

namespace MultiBase.Common
{
	/// <summary>
	/// Appends time-stamped lines to the trace file mCatalog\mFileName.
	/// </summary>
	public class TraceToFile
	{
		public string mCatalog;
		public string mFileName;

		public void write(string text)
		{
			File.AppendAllText(Path.Combine(mCatalog, mFileName), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + text + Environment.NewLine);
		}

		public void write(string text, Exception ex)
		{
			write(text + ": " + ex);
		}

		/// <summary>
		/// The messages of ex and of its inner exceptions, one a line.
		/// </summary>
		public static string GetMessageText(Exception ex)
		{
			string text = ex.Message;
			for (Exception inner = ex.InnerException; inner != null; inner = inner.InnerException)
			{
				text += Environment.NewLine + inner.Message;
			}
			return text;
		}
	}
}
