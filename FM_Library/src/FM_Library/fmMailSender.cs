/*
 * Sends one email over SMTP using the settings in MailConfigClass, which are loaded again on every
 * call. sendMail returns null on success or an error text. A configuration failure is logged and
 * returned before any message is built. A send failure logs the sender, recipient and subject,
 * then passes the exception to fmServer.OnError.
 */
namespace FM_Library
{
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Mail;

    [Serializable]
    public class fmMailSender
    {
        /// <summary>
        /// Attach holds file paths, and each is opened as an Attachment before the message is
        /// built. An empty list sends no attachments, and a null list throws inside the try, so it
        /// is reported as an error text.
        /// </summary>
        public string sendMail(string eMailTo, string Subj, string mailBody, List<string> Attach)
        {
            string result = null;

            // загружаем конфигурацию
            MailConfigClass mcc = new MailConfigClass();
            string mailConfigStatus = mcc.load();
            if(mailConfigStatus != null)
            {
                fmServer.AddToLog("Ошибка загрузки конфигурации!\n" + mailConfigStatus);
                return "Ошибка загрузки конфигурации!\n" + mailConfigStatus;
            }

            try
            {
                List<Attachment> attaches = new List<Attachment>();
                for(int i = 0; i < Attach.Count; i++)
                {
                    attaches.Add(new Attachment(Attach[i]));
                }
                MailMessage msg = new MailMessage(mcc.fromAddress, eMailTo, Subj, mailBody);
                // Replies go to the same configured sender address used as From.
                msg.ReplyTo = new MailAddress(mcc.fromAddress);
                foreach(Attachment at in attaches)
                {
                    msg.Attachments.Add(at);
                }

                SmtpClient smtp = new SmtpClient(mcc.smtpServer, mcc.smtpPort);
                // The login and password come from the loaded config and are used for
                // authentication on every send.
                smtp.Credentials = new NetworkCredential(mcc.smtpLogin, mcc.smtpPass);
                smtp.Send(msg);
            }
            catch(Exception exp)
            {
                fmServer.AddToLog(string.Format("from: {0}, to: {1}, subject: {2}", mcc.fromAddress, eMailTo, Subj));
                fmServer.OnError(exp);
                result = exp.Message;
            }

            return result;
        }
        
        public fmMailSender()
        {
        }
    }
}
