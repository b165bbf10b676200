using System;
using System.IO;

namespace BelmeRix
{
    /// <summary>
    /// Static class to log operations in the global assemblies
    /// </summary>
    public static class ClientLogger
    {
        /// <summary>
        /// Relative, so the file lands in the current working directory; File.AppendAllText creates
        /// it on the first write.
        /// </summary>
        static readonly String Path = "LogClient.txt";
        private const String LineBreaker = "\r\n\r======================================================================================= \r\n\r";

        /// <summary>
        /// Logs errors to the log file
        /// </summary>
        /// <param name="myMessage">The message to log</param>
        /// <param name="e">The exception to log</param>
        public static void LogError(String myMessage, Exception e)
        {
            String logMessageFormat = "{0}: {1} \r\n\r {2}: {3}\r\n\r {4}{5}";

            // e must not be null. LineBreaker ends each entry so that appended entries stay apart.
            String logMessage = String.Format(logMessageFormat,
                DateTime.Now,
                myMessage,
                e.GetType().ToString(),
                e.Message,
                e.StackTrace,LineBreaker);

            File.AppendAllText(Path, logMessage);

        }


        public static void LogWebError(String myMessage, Exception e)
        {
            String logMessageFormat = "{0}: {1} \r\n\r {2}: {3}\r\n\r {4}{5}";

            String logMessage = String.Format(logMessageFormat,
                DateTime.Now,
                myMessage,
                e.GetType().ToString(),
                e.Message,
                e.StackTrace, LineBreaker);

            // File.AppendAllText creates no folders, so this throws unless c:\temp already exists.
            File.AppendAllText("c:\\temp\\" + Path, logMessage);            
        }
    }
}
