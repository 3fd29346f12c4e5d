/*
 * Puts sending a System.Net.Mail MailMessage behind one Send method, so callers can use any
 * implementation of it.
 */
using System.Net.Mail;

namespace Galmelia.Diagnostics.Interfaces
{
    public interface ISmtpClient
    {
        void Send(MailMessage message);
    }
}
