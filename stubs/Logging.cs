// Stand-in for the Dotnet.Commons.Logging library: only the members this component calls. Each
// warning is written as one line, with the logger's name, to standard error.
using System;

namespace Dotnet.Commons.Logging
{
    /// <summary>
    /// A log under one name.
    /// </summary>
    public interface ILog
    {
        /// <summary>
        /// Logs a warning.
        /// </summary>
        void Warn(object message);

        /// <summary>
        /// Logs a warning with the exception that caused it.
        /// </summary>
        void Warn(object message, Exception exception);
    }

    /// <summary>
    /// Hands out logs by name.
    /// </summary>
    public static class LogFactory
    {
        /// <summary>
        /// Returns the log of the given name.
        /// </summary>
        public static ILog GetLogger(string name)
        {
            return new ErrorStreamLog(name);
        }

        /// <summary>
        /// Writes each warning as one line to standard error.
        /// </summary>
        private class ErrorStreamLog : ILog
        {
            private string name;

            public ErrorStreamLog(string name)
            {
                this.name = name;
            }

            public void Warn(object message)
            {
                Console.Error.WriteLine("WARN {0}: {1}", name, Convert.ToString(message).Replace(Environment.NewLine, " "));
            }

            public void Warn(object message, Exception exception)
            {
                Warn(String.Format("{0} ({1}: {2})", message, exception.GetType().Name, exception.Message));
            }
        }
    }
}
