/*
 * A trace listener that emails trace output. Settings come from a semicolon-separated key=value
 * string with Server, Sender, Recipient and an optional Subject. Write appends text to a buffer,
 * and each WriteLine sends one mail made of the buffer plus the line, then clears the buffer.
 * Close sends whatever is left in the buffer.
 */
using System;
using System.Diagnostics;
using System.Net.Mail;
using System.Security.Permissions;


namespace Galmelia.Diagnostics
{
    public class SmtpTraceListener : TraceListener
    {
        private Interfaces.ISmtpClient m_SmtpClient;
        private string m_Server;
        private string m_Sender;
        private string m_Recipient;
        private string m_Subject;
        private string m_WriteCache;

        /// <summary>
        /// Server, Sender and Recipient are required and raise ArgumentException when missing;
        /// Subject may stay null.
        /// </summary>
        public SmtpTraceListener(string initializationData)
        {
            this.ParseInitializationData(initializationData);
            
            if (string.IsNullOrEmpty(this.m_Server))
            {
                throw new ArgumentException("A value for SMTP provider was not found in the InitializationData");
            }

            if (string.IsNullOrEmpty(this.m_Sender))
            {
                throw new ArgumentException("A value for Sender was not found in the InitializationData");
            }

            if (string.IsNullOrEmpty(this.m_Recipient))
            {
                throw new ArgumentException("A value for Recipient was not found in the InitializationData");
            }
        }

        private void ParseInitializationData(string initializationData)
        {
            string[] parts = initializationData.Split(';');

            foreach (string pair in parts)
            {
                this.ParseInitializationDataPair(pair);
            }
        }

        /// <summary>
        /// Keys are matched ignoring case, and unknown keys are ignored. Only the text between the
        /// first and second '=' is kept, so "Server=a=b" gives "a". A known key without '=' throws
        /// when it reads pairParts[1].
        /// </summary>
        private void ParseInitializationDataPair(string initializationPair)
        {
            string[] pairParts = initializationPair.Split('=');

            if (String.Compare("Server", pairParts[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_Server = pairParts[1];
            }

            if (String.Compare("Sender", pairParts[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_Sender = pairParts[1];
            }

            if (String.Compare("Recipient", pairParts[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_Recipient = pairParts[1];
            }

            if (String.Compare("Subject", pairParts[0], StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.m_Subject = pairParts[1];
            }

            // The client is rebuilt after every pair, so the one left in place uses the Server
            // value known after the last pair.
            this.m_SmtpClient = new SmtpClientWrapper(this.m_Server);
        }

        private void SendMail(string message)
        {
            MailMessage mailMesage = new MailMessage(this.m_Sender, this.m_Recipient, this.m_Subject, message);

            this.m_SmtpClient.Send(mailMesage);
        }

        public override void Write(string message)
        {
            // The buffer starts as null; appending to null yields just the message.
            this.m_WriteCache += message;
        }

        public override void WriteLine(string message)
        {
            // Sends the buffered text followed by this line as one mail, then clears the buffer
            // for the next message.
            this.SendMail(this.m_WriteCache + message);
            this.m_WriteCache = string.Empty;
        }

        public override void Close()
        {
            // Nothing is sent when the buffer is null or empty.
            if (!string.IsNullOrEmpty(this.m_WriteCache))
            {
                this.SendMail(this.m_WriteCache);
            }
            base.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disposing routes through Close, so pending buffered text is mailed.
                this.Close();
            }
        }
    }
}
