using System;
using System.Globalization;
using System.Security;
using System.Text;

namespace SecureClientCore.Logging
{
    /// <summary>
    /// A message for the delivery page: its name, the lines appended to it, a message type (0 for a result,
    /// 1 for an error) and a LogData element the caller fills with the (encrypted) data.
    /// </summary>
    public class CLogEvent
    {
        private readonly string m_name;
        private readonly StringBuilder m_lines = new StringBuilder();
        private readonly DateTime m_created = DateTime.Now;

        public CLogEvent(string name)
        {
            m_name = name;
        }

        public void Append(string line)
        {
            m_lines.Append(SecurityElement.Escape(line ?? string.Empty));
        }

        public override string ToString()
        {
            return "<LogEvent>"
                   + "<Name>" + SecurityElement.Escape(m_name ?? string.Empty) + "</Name>"
                   + "<Time>" + m_created.ToString("o", CultureInfo.InvariantCulture) + "</Time>"
                   + "<MessageType>0</MessageType>"
                   + "<Message>" + m_lines + "</Message>"
                   + "<LogData></LogData>"
                   + "</LogEvent>";
        }
    }
}
