// Stand-in for the Kiss framework's logging: LogManager hands out loggers that write to the console.
using System;

namespace Kiss
{
    public interface ILogger
    {
        void Debug(string format, params object[] args);
        void Info(string format, params object[] args);
        void Warn(string format, params object[] args);
        void Error(string format, params object[] args);
    }

    public static class LogManager
    {
        public static ILogger GetLogger<T>()
        {
            return new ConsoleLogger(typeof(T).Name);
        }

        private class ConsoleLogger : ILogger
        {
            private readonly string name;

            public ConsoleLogger(string name)
            {
                this.name = name;
            }

            public void Debug(string format, params object[] args) { Write("DEBUG", format, args); }
            public void Info(string format, params object[] args) { Write("INFO", format, args); }
            public void Warn(string format, params object[] args) { Write("WARN", format, args); }
            public void Error(string format, params object[] args) { Write("ERROR", format, args); }

            private void Write(string level, string format, object[] args)
            {
                // A message without arguments is written as it is, so braces in it need no escaping.
                string text = args == null || args.Length == 0 ? format : string.Format(format, args);
                Console.WriteLine("{0:yyyy-MM-dd HH:mm:ss} {1} [{2}] {3}", DateTime.Now, level, name, text);
            }
        }
    }
}
