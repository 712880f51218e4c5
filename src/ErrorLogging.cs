/*
 * Writes exception reports to a text log kept beside the executing assembly. ErrorReport drives
 * the flow: SetException builds a one-line description through GetExceptionDescription, plus a
 * multi-line body of machine name, stack trace, reflected exception properties and the caller's
 * message. WriteToLogFile then appends both under a timestamp, first rotating an oversized log to
 * a .bak file. Every public entry point swallows its own exceptions, so a failure while logging
 * never reaches the caller; at worst the entry is incomplete or missing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Reflection;
using System.Diagnostics;

using DRAVEVEXGlobalCore;

namespace PellaRio
{

    public class ErrorLogging
    {

        #region ******************** Error Logging ********************

        /// <summary>
        /// Overload for callers that only need the entry written; the description and extra text
        /// are produced and then discarded.
        /// </summary>
        public static void ErrorReport(string strMessage, Exception ex)
        {
            try
            {
                string strDescription = "", strExtraInfo = "";

                ErrorReport(strMessage, ex, out strDescription, out strExtraInfo);
            }
            catch
            {
            }
        }

        public static void ErrorReport(string strMessage, Exception ex, out string strDescription, out string strExtraInfo)
        {
            // Assigned before the try because the catch below returns normally, and C# requires
            // out parameters to be definitely assigned on that path.
            strDescription = "";
            strExtraInfo = "";

            try
            {
                // Passing true puts the machine name at the top of the extra text. If ex is null,
                // SetException leaves both strings empty and the entry is still written with just
                // a timestamp and blank lines.
                SetException(ex, strMessage, true, out strDescription, out strExtraInfo);

                WriteToLogFile(strDescription, strExtraInfo);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Each call appends one entry: the local timestamp, the description, the second argument
        /// (the extra text when called from ErrorReport) and a blank separator line. For an
        /// assembly at bin\X.dll the log is bin\X.log.
        /// </summary>
        public static void WriteToLogFile(string strDescription, string strMessage) 
        {
        	try
        	{
				string strPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
				string strLogName = System.IO.Path.GetFileNameWithoutExtension(System.Reflection.Assembly.GetExecutingAssembly().Location);
				strPath = System.IO.Path.Combine(strPath, strLogName + ".log");
				
				// FileInfo.Length throws when the log doesn't exist yet; this inner catch lets the
				// first write go on and create the file.
				try
				{
					// determine length of log file and rotate if 1MB or larger
					FileInfo fi = new FileInfo(strPath);
					// The test is strictly more than 1,000,000 bytes. Only one older generation
					// survives: the previous .bak is deleted before the current log takes its
					// name, since File.Move fails when the destination exists.
					if (fi.Length > 1000000) 
					{
						string strRotatePath = System.IO.Path.ChangeExtension(strPath, ".bak");
						File.Delete(strRotatePath);
						File.Move(strPath, strRotatePath);
					}
				}
				catch { }
				
				// Opening with append set to true creates the file when rotation has just moved it
				// away or it never existed.
				using (StreamWriter sw = new StreamWriter(strPath, true)) 
				{
					sw.WriteLine(DateTime.Now.ToString());
					sw.WriteLine(strDescription);
					sw.WriteLine(strMessage);
					sw.WriteLine();
				}
        	}
        	catch { }
        }

        /// <summary>
        /// If anything throws, the outputs keep whatever was set so far. strExtraInfo is only
        /// assigned after the whole body is built, so a failure while reading a property loses the
        /// extra text but keeps a description already made.
        /// </summary>
        static void SetException(Exception ex,
            string strMessage,
            bool bMachine,
            out string strDescription,
            out string strExtraInfo)
        {
            strDescription = "";
            strExtraInfo = "";

            try
            {
                string strVersionFormat = "{0}.{1}.{2}.{3}";
                if (null == ex)
                    throw new ArgumentNullException("ex");


                strDescription = GetExceptionDescription(ex, strVersionFormat);

                // Get the stack trace and all the properties.

                StringBuilder msgbld = new StringBuilder();
                if (bMachine)
                    msgbld.Append("Machine Name: " + Environment.MachineName + Environment.NewLine + Environment.NewLine);

                if (null != ex.StackTrace)
                {
                    msgbld.Append("Stack Trace:" + Environment.NewLine);
                    // Splitting on both '\r' and '\n' leaves empty pieces between CRLF pairs; the
                    // length check drops them, and each frame is trimmed of its indentation.
                    foreach (string line in ex.StackTrace.Split('\n', '\r'))
                    {
                        if (null != line && 0 < line.Length)
                            msgbld.AppendFormat("{0}" + Environment.NewLine, line.Trim());
                    }
                    msgbld.Append(Environment.NewLine);
                }

                // These are left out of the property dump because the stack trace is already
                // written above. Inner exceptions pass through the same filter, so only the
                // outermost exception's trace appears.
                Regex r = new Regex("^(StackTrace|Source|TargetSite)$", RegexOptions.IgnoreCase);
                // Walks the InnerException chain from outermost to innermost, writing each
                // exception's non-null public properties as Name=value lines.
                for (; null != ex; ex = ex.InnerException)
                {
                    bool bAppendNewLine = false;

                    foreach (PropertyInfo p in ex.GetType().GetProperties())
                    {
                        if (false == r.Match(p.Name).Success)
                        {
                            object value = p.GetValue(ex, new object[] { });

                            if (null != value)
                            {
                                Int32 hresult = 0;
                                // Any property whose text parses as a 32-bit integer is also shown
                                // in hex, so HResult=255 appears as "HResult=255 (0xFF)".
                                if (Int32.TryParse(value.ToString(), out hresult))
                                {
                                    msgbld.AppendFormat("{0}={1} (0x{1:X})" + Environment.NewLine, p.Name, hresult);
                                }
                                else
                                {
                                    msgbld.AppendFormat("{0}={1}" + Environment.NewLine, p.Name, value);
                                }

                                bAppendNewLine = true;
                            }
                        }
                    }

                    // A blank line separates one exception's properties from the next, but only
                    // when this one wrote something and another exception follows.
                    if (null != ex.InnerException)
                    {
                        if (true == bAppendNewLine)
                            msgbld.Append(Environment.NewLine);
                    }
                }

                msgbld.Append(Environment.NewLine + strMessage + Environment.NewLine);
                strExtraInfo = msgbld.ToString();
            }
            catch
            {
            }
			
        }


        static string GetExceptionDescription(Exception ex, string versionFormat)
        {
            if (null == ex)
                throw new ArgumentNullException("ex");

            if (null == versionFormat || 0== versionFormat.Length)
                throw new ArgumentNullException("versionFormat");

            // we build the description of what happened by printing:

            StringBuilder result = new StringBuilder();

            // 1) exception type

            result.Append(ex.GetType().Name);

            //	* exception error codes when available

            Regex r = new Regex("^(ErrorCode|HResult)$", RegexOptions.IgnoreCase);
            foreach (PropertyInfo p in ex.GetType().GetProperties())
            {
                if (r.Match(p.Name).Success && p.CanRead && 0 == p.GetIndexParameters().Length)
                {
                    object value = p.GetValue(ex, new object[] { });
                    if (null != value)
                    {
                        string s = value.ToString();
                        // Skips values whose ToString returns only their type's full name, which
                        // is what Object.ToString gives when a type doesn't supply its own text.
                        if (s != value.GetType().FullName)
                            result.AppendFormat(" {0}={1}", p.Name, s);
                    }
                }
            }

            //	* method name and source location (filename and line number)

            Regex stackLocation = new Regex(@"at\s+.+\.(?<methodname>[^)]+)\(.*\)\s+in\s+.+\\(?<filename>[^:\\]+):line\s+(?<linenumber>[0-9]+)", RegexOptions.IgnoreCase);

            bool bAppended = false;
            if (null != ex.StackTrace)
            {
                foreach (string line in ex.StackTrace.Split('\n', '\r'))
                {
                    Match match = stackLocation.Match(line);

                    if (match.Success)
                    {
                        result.AppendFormat(" ({0}:{1}:{2})",
                            match.Groups["filename"].Value,
                            match.Groups["methodname"].Value,
                            match.Groups["linenumber"].Value);
                        bAppended = true;
                        break;
                    }
                }
            }

            // Try again without line info

            if (false == bAppended)
            {
                // Without line info, the first frame whose fully qualified method name doesn't
                // start with "System." in any case is used, which skips framework frames, e.g. "
                // (App.Worker.Run)".
                Regex stackLocationNoFile = new Regex("at\\s+(?<methodname>[^(]+)\\(.*\\)", RegexOptions.IgnoreCase);

                if (null != ex.StackTrace)
                {
                    foreach (string line in ex.StackTrace.Split('\n', '\r'))
                    {
                        Match match = stackLocationNoFile.Match(line);

                        if (match.Success && false == match.Groups["methodname"].Value.ToUpper().StartsWith("SYSTEM."))
                        {
                            result.AppendFormat(" ({0})", match.Groups["methodname"].Value);
                            bAppended = true;
                            break;
                        }
                    }
                }
            }

            // 2) version of the root assembly

            Assembly a = Assembly.GetEntryAssembly();
            if (a != null)
            {
                AssemblyName assemblyName = a.GetName();

                if (null != assemblyName && null != assemblyName.Version)
                {
                    string version = string.Format(versionFormat, assemblyName.Version.Major, assemblyName.Version.Minor, assemblyName.Version.Build, assemblyName.Version.Revision);

                    result.AppendFormat(" V{0}", version);
                }
            }

            return result.ToString();
        }


        #endregion

    }
}
