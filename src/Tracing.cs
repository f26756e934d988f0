using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace TallyConsoleApplication
{
    /// <summary>
    /// A list whose Add method accepts the caller's member name and line number.
    /// </summary>
    /// <typeparam name="T">The item type.</typeparam>
    public class TracedList<T> : List<T>
    {
        /// <summary>
        /// Adds an item to the list.
        /// </summary>
        /// <param name="item">The item to add.</param>
        /// <param name="callerName">The calling member name.</param>
        /// <param name="lineNumber">The calling line number.</param>
        public void Add(T item, [CallerMemberName] string callerName = "", [CallerLineNumber] int lineNumber = 0)
        {
            // The caller name and line number are accepted only so call sites compile; they are
            // not stored, and the item is added as a plain List add.
            base.Add(item);
        }

        /// <summary>
        /// A constructor.
        /// </summary>
        public TracedList()
        {
        }
    }

    /// <summary>
    /// Base class of an trace object to debug and display exceptions.
    /// </summary>
    public abstract class Trace
    {
        /// <summary>
        /// Write an exception to the exception dump file.
        /// </summary>
        /// <param name="exception">The exception object.</param>
        /// <param name="fnc">The function from which the exception is caught.</param>
        /// <param name="line">The line number at which the exception is caught.</param>
        public static void WriteException(Exception exception, string fnc, string line)
        {
            WriteException(exception, false, false, fnc, line, "");
        }
        /// <summary>
        /// Write an exception to the exception dump file.
        /// </summary>
        /// <param name="exception">The exception object.</param>
        /// <param name="fnc">The function from which the exception is caught.</param>
        /// <param name="line">The line number at which the exception is caught.</param>
        /// <param name="progress">The progress value at which the exception is caught.</param>
        public static void WriteException(Exception exception, string fnc, string line, string progress)
        {
            WriteException(exception, false, false, fnc, line, progress);
        }

        /// <summary>
        /// This debug function writes the exception location to the trace log (if open).  If the
        /// exception parameter is non-null, then the exception dump file is updated.
        /// </summary>
        /// <param name="exception">The caught exception.</param>
        /// <param name="doBreakpoint"></param>
        /// <param name="showDialog"></param>
        /// <param name="fnc"></param>
        /// <param name="line"></param>
        /// <param name="progress"></param>
        public static void WriteException(Exception exception, bool doBreakpoint = false, bool showDialog = false, string fnc = "", string line = "", string progress = "")
        {
            // Only the local copy is cleared; nothing else happens for a breakpoint request.
            if (doBreakpoint)
            {
                doBreakpoint = false;
            }

            if (showDialog)
            {
                // The dialog is shown outside the lock so a modal dialog does not keep other
                // threads from logging.
                Program.ShowExceptionDialog("", exception);
            }

            // The lock serializes writes to the append-mode dump file so entries from several
            // threads do not interleave.
            lock (lockObject)
            {
                if (exception != null)
                {
                    System.Diagnostics.Trace.WriteLine("Exception caught in " + exception.Source + fnc + " " + line + ":" + progress);
                    System.Diagnostics.Trace.WriteLine("Reason: " + exception.Message);
                    System.Diagnostics.Trace.WriteLine(exception.StackTrace);
                }
                else
                {
                    System.Diagnostics.Trace.WriteLine("Location: " + fnc + "-" + line + ": progress:" + progress + " ");
                }

                FileInfo dumpFile;
                String dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                // The dump file sits beside the executing assembly, so the process needs write
                // access to its install folder.
                string dumpFileName = dir + "\\dump.dbg";
                dumpFile = new FileInfo(dumpFileName);
                try
                {
                    StreamWriter sw = new StreamWriter(dumpFileName, true);
                    sw.WriteLine("======================================================>");
                    sw.WriteLine("[" + DateTime.Now.ToString() + "]");
                    sw.WriteLine("Build: " + Build.BUILD_DATE + " (" + Build.BUILD_NUMBER + ")");
                    if (!string.IsNullOrEmpty(fnc))
                    {
                        sw.WriteLine("Location: [" + fnc + "]-[" + line + "]: progress:[" + progress + "] ");
                    }
                    sw.WriteLine();
                    if (exception != null)
                    {
                        if (exception.InnerException != null)
                        {
                            sw.WriteLine("Inner exception:" + exception.InnerException.Message);
                        }
                        sw.WriteLine("Exception reason: " + exception.Message);
                        sw.WriteLine("Source: " + exception.Source);
                        if (exception.TargetSite != null)
                        {
                            sw.WriteLine("Target: " + exception.TargetSite.Name);
                            sw.WriteLine("Target parameters (" + exception.TargetSite.GetParameters().Length + " parameters found):");
                            foreach (ParameterInfo pi in exception.TargetSite.GetParameters())
                                sw.WriteLine("     " + pi.ToString());
                        }
                        // The closing separator is written only when a stack trace exists.
                        if (exception.StackTrace != null)
                        {
                            sw.WriteLine("Stack trace:");
                            sw.WriteLine();
                            sw.WriteLine(exception.StackTrace);
                            sw.WriteLine("======================================================>");
                            sw.WriteLine();
                        }
                        else
                        {
                            sw.WriteLine("Null Stack trace:");
                        }

                        sw.Close();
                    }
                    else
                    {
                        sw.WriteLine("Null exception handler");
                        sw.Close();
                    }

                }
                catch (Exception ex)
                {
                    // A failed dump write is reported to the trace output instead of being thrown
                    // back to the handler that called this.
                    LogError("Unable to write to the exception dump file.  Reason: " + ex.Message + " caused at " + ex.StackTrace);
                }
            }
        }

        private static object lockObject = new object();
        #region trace wrappers
        // Wrappers for regular trace statement outputs for system logging. 

        /// <summary>
        /// This method is an error logging method that writes the message to the trace output.
        /// </summary>
        /// <param name="s"></param>
        public static void LogError(string s)
        {
            _WriteLine(s);
        }
        /// <summary>
        /// Disabled error logging method; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void LogError3(string s)
        {
        }

        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void TraceEvent(string s)
        {
        }
        /// <summary>
        /// For writing trace events using the _WriteLine call.
        /// </summary>
        /// <param name="s"></param>
        public static void TraceEvent2(string s)
        {
            _WriteLine(s);
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void TraceEvent3(string s)
        {
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void TraceEvent4(string s)
        {
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void TraceEvent5(string s)
        {
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void TraceExecution(string s)
        {
        }
        /// <summary>
        /// For writing trace events using the _WriteLine call.
        /// </summary>
        /// <param name="s">Writes a message followed by a carriage return.</param>
        public static void Write(string s)
        {
            _WriteLine(s);
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void Write1(string s)
        {
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void WriteLine2(string s)
        {
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void Write2(string s)
        {
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void Write3(string s)
        {
        }
        /// <summary>
        /// For writing trace events using the _WriteLine call.
        /// </summary>
        /// <param name="s"></param>
        public static void Write4(string s)
        {
            _WriteLine(s);
        }
        /// <summary>
        /// Disabled trace event output; the message is ignored.
        /// </summary>
        /// <param name="s"></param>
        public static void WriteLine1(string s)
        {
        }

        /// <summary>
        /// For writing trace events using the WriteLine call.  This global method adds a timestamp every time
        /// it is used.  It is useful for tracking high-speed events.
        /// </summary>
        /// <param name="s"></param>
        private static void _WriteLine(string s)
        {
            try
            {
                // The timestamp keeps ten-thousandths of a second, for example [14:03:07.1234].
                System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("[HH:mm:ss.ffff]") + " " + s);
            }
            catch (Exception ex)
            {
                ex.ToString();
                // A trace failure is swallowed so that logging never throws into the caller.
                Utils.Breakpoint();
            }
        }
        /// <summary>
        /// For writing data bytes received by serial ports.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="write"></param>
        public static void WriteBytes(byte[] array, bool write = false)
        {
            bool debug = false;
            // The local flag is false, so this overload never writes anything, whatever is passed
            // in.
            if (debug && write) WriteBytes("", array);
        }
        /// <summary>
        /// For writing data bytes received by serial ports.
        /// </summary>
        /// <param name="prefixString"></param>
        /// <param name="array"></param>
        public static void WriteBytes(string prefixString, byte[] array)
        {
            String str = prefixString;
            char[] charArray = Encoding.ASCII.GetChars(array);
            for (int j = 0; j < charArray.Length; j++)
            {
                // Control characters below 32 are shown as two-digit hex in angle brackets, so a
                // carriage return becomes <0D>; bytes above 127 come through ASCII decoding as
                // '?'.
                if (charArray[j] < 32)
                {
                    str += "<" + String.Format("{0:X2}", (int)charArray[j]) + ">";
                }
                else
                {
                    str += charArray[j].ToString();
                }
            }
            System.Diagnostics.Trace.WriteLine(DateTime.Now.ToString("[HH:mm:ss.ffff]") + " " + str);
        }
        #endregion
    }
}
