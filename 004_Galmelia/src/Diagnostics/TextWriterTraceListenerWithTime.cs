using System;
using System.Diagnostics;

namespace Galmelia.Diagnostics
{
    /// <summary>
    /// A class that overrides the standard library behavior for the TextWriterTraceListener class
    /// and allows for prepending the timestamp on a text trace message
    /// </summary>
    public class TextWriterTraceListenerWithTime : TextWriterTraceListener
    {
        /// <summary>
        /// This field holds the text that is appended to every line written with WriteLine
        /// </summary>
        private string m_Other = null;

        /// <summary>
        /// Starts true so the very first Write or WriteLine is prefixed with a timestamp; Write
        /// clears it and WriteLine sets it again, so only line starts get one.
        /// </summary>
        private bool newLine = true;

        public TextWriterTraceListenerWithTime(string fileName)
            : base(fileName)
        {
            newLine = true;
        }

        /// <summary>
        /// This method prepends the timestamp on a message given to the Write method
        /// </summary>
        /// 
        private void WriteDateTimeToOutput()
        {
            Writer.Write(FormatDateTimeString());
            // Cleared here, before the base class writes the indent through Write, so that a line
            // gets one timestamp.
            newLine = false;
            
        }

        /// <summary>
        /// Text appended to every WriteLine message but never to Write; null adds nothing, since
        /// string concatenation treats null as empty.
        /// </summary>
        public string Other
        {
            get { return m_Other; }
            set { m_Other = value; }
        }
        /// <summary>
        /// This method overrides the standard Write method in the TextWriterTraceListener class.
        /// It examines if the cached flag is set to true at the moment that it is called and in such
        /// cases prepends the timestamp on the message to write
        /// </summary>
        /// <param name="message"></param>
        public override void Write(string message)
        {
            // if we have to prefix with date and time, call the respective method
            if (newLine)
            {
                WriteDateTimeToOutput();
            }

            
            // write the actual message 
            base.Write(message);

            // clear the flag
            newLine = false;
        }

        /// <summary>
        /// This method overrides the base class behavior
        /// and sets the newLine flag to true
        /// so that the WriteLine functionality doesn't come into conflict with the
        /// Write functionality
        /// </summary>
        /// <param name="message"></param>
        public override void WriteLine(string message)
        {
            // A WriteLine that follows a Write on the same line gets no second timestamp, because
            // Write already cleared the flag.
            if(newLine)
            {
                WriteDateTimeToOutput();
            }

            // Other goes after the message and before the line break, so it ends the line rather
            // than starting the next one.
            base.WriteLine(message + m_Other);
            newLine = true;
        }

        /// <summary>
        /// This method generates the prepend to the message that will
        /// be subsequently written to the log file. All lines will be prepended with 
        /// the local system time
        /// </summary>
        /// <returns></returns>

        private string FormatDateTimeString()
        {
            // Local time with no offset, so lines logged either side of a clock change can sort
            // out of order.
            string output = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            // Two spaces separate the stamp from the text, e.g. "2000-01-31 13:05:09  message".
            output = output + "  ";

            return output;
        }
    }
}
