/*
 * Sends mail over SMTP. SetSmtp builds the client, SetAttachment collects attachments into a list,
 * and SetMessage builds a new message from them and sends it at once, while Send sends the stored
 * message again. SetSmtp has to run before either send, since both use Smtp. Both send methods
 * return an empty string on success and the exception text on failure.
 */
using System;
using System.Net;
using System.Net.Mail;
using System.Text;


namespace NorlaLio
{

    public class MailClass
    {

        public SmtpClient Smtp;
        public MailMessage Msg;

        public void SetSmtp(string pstrHost, int piPort, bool pbUseSSL, string pstrUsername, string pstrPassword)
        {


            Smtp = new SmtpClient(pstrHost, piPort);
            Smtp.EnableSsl = pbUseSSL;

            // An empty or null user name sends without credentials.
            if (!string.IsNullOrEmpty(pstrUsername))
            {
                Smtp.Credentials = new NetworkCredential(pstrUsername, pstrPassword);
            }

            else
            {
                Smtp.Credentials = null;
            }
            



        }

        /// <summary>
        /// Creates the list when given null and returns it, so the caller must keep the returned
        /// list to collect more files.
        /// </summary>
        public static System.Collections.Generic.List<System.Net.Mail.Attachment> SetAttachment(System.Collections.Generic.List<System.Net.Mail.Attachment> pAttachments, string pstrFile)
        {
            if (pAttachments == null)
            {
                pAttachments = new System.Collections.Generic.List<System.Net.Mail.Attachment>();
            }

            pAttachments.Add(new Attachment(pstrFile));
            return pAttachments;
        }


        

        public string SetMessage(string pstrSubject, string pstrBody, string pstrMailTo, string pstrMailFrom, 
            bool pbHTML, System.Collections.Generic.List<System.Net.Mail.Attachment> pAttachments)
        {

            string sExceptionMessage = string.Empty;
            System.Text.Encoding bodyEncoding = System.Text.Encoding.GetEncoding("iso-8859-1");

            try
            {

                // The message built last time is released with its attachment files (Mono's
                // MailMessage.Dispose leaves those open).
                if (Msg != null)
                {
                    Msg.Attachments.Dispose();
                    Msg.Dispose();
                }
                Msg = new MailMessage();

                Msg.Body = pstrBody.ToString();
                Msg.BodyEncoding = bodyEncoding;
                Msg.IsBodyHtml = pbHTML;
                Msg.Body = pstrBody;
                Msg.Subject = pstrSubject;
                Msg.From = new System.Net.Mail.MailAddress(pstrMailFrom);
                Msg.To.Add(new System.Net.Mail.MailAddress(pstrMailTo));

                // The attachments become part of Msg, and the next SetMessage disposes them, so
                // the same Attachment objects can't be sent again in a later message.
                if (pAttachments != null)
                {
                    foreach (System.Net.Mail.Attachment attachment in pAttachments)
                    {
                        Msg.Attachments.Add(attachment);
                    }    
                }

                Smtp.Send(Msg);

            }
            catch (Exception ex)
            {
                sExceptionMessage = "Error in SendMail function - Details : " + ex.ToString();
            }


            return sExceptionMessage;

        }

        /// <summary>
        /// Sends the message that SetMessage built last, so SetMessage must have run first.
        /// </summary>
        public string Send()
        {

            string sExceptionMessage = string.Empty;

            try
            {

                Smtp.Send(Msg);

            }
            catch (Exception ex)
            {
                sExceptionMessage = "Error in SendMail function - Details : " + ex.ToString();
            }


            return sExceptionMessage;

        }

    }
}
