// Stand-in for the maker's logging library Torritix.Asimov.Logger, which can't be had here:
// the calls the framework makes, each line written to standard error.
using System;
using System.Reflection;

namespace Torritix.Asimov.Logger
{
    /// <summary>
    /// Writes log lines of one logger.
    /// </summary>
    public interface ILog
    {
        void Info(string message);

        void Warn(string message);

        void Warn(string message, Exception exception);

        void Error(string message, Exception exception);
    }

    /// <summary>
    /// Gives the logger of a type.
    /// </summary>
    public static class LogManager
    {
        public static ILog GetLogger(Type type)
        {
            return new StandardErrorLog(type.ToString());
        }

        public static ILog GetLogger(Assembly assembly, Type type)
        {
            return new StandardErrorLog(assembly.GetName().Name + ": " + type);
        }

        private sealed class StandardErrorLog : ILog
        {
            private readonly string _Name;

            public StandardErrorLog(string name)
            {
                _Name = name;
            }

            public void Info(string message)
            {
                Write("INFO", message, null);
            }

            public void Warn(string message)
            {
                Write("WARN", message, null);
            }

            public void Warn(string message, Exception exception)
            {
                Write("WARN", message, exception);
            }

            public void Error(string message, Exception exception)
            {
                Write("ERROR", message, exception);
            }

            private void Write(string level, string message, Exception exception)
            {
                Console.Error.WriteLine(exception == null
                    ? $"{DateTime.Now:HH:mm:ss.fff} {level} [{_Name}] {message}"
                    : $"{DateTime.Now:HH:mm:ss.fff} {level} [{_Name}] {message}: {exception}");
            }
        }
    }
}
