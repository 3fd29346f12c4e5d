/*
 * Adapts SmtpClient to the ISmtpClient interface, creating one client for the given server at
 * construction and passing each Send call straight to it.
 */
using System.Net.Mail;


namespace Galmelia.Diagnostics
{
    public class SmtpClientWrapper : Interfaces.ISmtpClient
    {
        private string m_Server;
        private SmtpClient m_SmtpClient;

        public SmtpClientWrapper (string server)
        {
            this.m_Server = server;
            this.m_SmtpClient = new SmtpClient(server);
        }

        public void Send(MailMessage message)
        {
            this.m_SmtpClient.Send(message);
        }
    }
}
