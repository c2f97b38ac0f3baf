using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace CustomLogger
{
    public enum LoggerType
    {
        Buffered
    }

    public interface ILogger
    {
        void Debug(string message);
        void Error(Exception ex);
    }

    /// <summary>
    /// Hands out buffered loggers: their lines are kept in memory and appended to the log file when the process exits.
    /// </summary>
    public class MyLogFactory
    {
        // One buffer per log file, so that the lines of several loggers stay in the order they were logged.
        private static readonly Dictionary<string, StringBuilder> m_buffers = new Dictionary<string, StringBuilder>();

        public static MyLogFactory GetInstance(LoggerType type)
        {
            return new MyLogFactory();
        }

        /// <summary>
        /// Returns a logger for the type, writing to the log file beside the assembly, named after it.
        /// </summary>
        public ILogger GetLogger(Assembly assembly, Type type)
        {
            string file = Path.ChangeExtension(assembly.Location, ".log");
            lock (m_buffers)
            {
                if (!m_buffers.ContainsKey(file))
                {
                    m_buffers.Add(file, new StringBuilder());
                    AppDomain.CurrentDomain.ProcessExit += delegate
                    {
                        lock (m_buffers)
                        {
                            File.AppendAllText(file, m_buffers[file].ToString());
                        }
                    };
                }
                return new BufferedLogger { m_buffer = m_buffers[file], m_name = type.Name };
            }
        }

        private class BufferedLogger : ILogger
        {
            public StringBuilder m_buffer;
            public string m_name;

            public void Debug(string message)
            {
                Write("DEBUG", message);
            }

            public void Error(Exception ex)
            {
                Write("ERROR", ex.ToString());
            }

            private void Write(string level, string message)
            {
                lock (m_buffers)
                {
                    m_buffer.AppendLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + m_name + " " + message);
                }
            }
        }
    }
}
