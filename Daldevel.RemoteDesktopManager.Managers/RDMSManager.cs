using System;
using System.Web;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class RDMSManager
    {
        private static readonly Version minimalSupportedServerFailVersion = new Version(2020, 1, 0, 0);
        private static readonly Version minimalSupportedServerWarningVersion = new Version(2020, 1, 0, 0);

        private const string SOURCE_EMAIL = @"info@company.example";

        /// <summary>
        /// Returns false only for a parsable server version below the fail threshold; a missing or
        /// unparsable version is accepted.
        /// </summary>
        public static bool CheckServerVersion(RDMSConnectionDataSource dataSource)
        {
            if (dataSource == null || String.IsNullOrEmpty(dataSource.ServerVersion))
            {
                return true;
            }

            var serverVer = dataSource.ServerVersion;

            if (!Daldevel.Utils.VersionUtils.IsValid(serverVer))
            {
                return true;
            }

            var ver = new Version(serverVer);

            // The warning is shown before the fail check, so a rejected version always warns
            // first. With both thresholds at 2020.1.0.0, 2019.4.0.0 warns and then fails.
            if (!String.IsNullOrEmpty(serverVer) && ver < minimalSupportedServerWarningVersion)
            {
                Kernel.UIService.ShowWarningMessage(string.Format(MsgResources.DataSourceServerVersionCheckFailled, minimalSupportedServerWarningVersion), false);

                if (ver < minimalSupportedServerFailVersion)
                {
                    return false;
                }
            }

            return true;
        }
        
         /// <summary>
         /// Sends the code as a plain-text email built from the localized message template.
         /// </summary>
         public static bool SendTwoFactorSmsCode(string host, int port, bool emailEnableSSL, string userName, string password, string twoFactorValidationCode, string specificEmail, string fromEmail)
        {
            var plainText = string.Format(MsgResources.YourValidationCodeIsX, twoFactorValidationCode);
            return SendTwoFactorByEmail(host, port, emailEnableSSL, userName, password, specificEmail, plainText, false, fromEmail);
        }

        public static bool SendTwoFactorValidationCode(string host, int port, bool emailEnableSSL, string userName, string password, string twoFactorValidationCode, string specificEmail, string fromEmail, bool isPlainText)
        {
            var htmlTemplate = @"
<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN"" ""http://www.w3.org/TR/html4/strict.dtd"">
<html>
    <body>
        <p>Your validation code is {0}</p>
    </body>
</html>
";

            var plainTextTemplate = "Your validation code is {0}";
            
            // isPlainText picks the template, and the HTML flag passed on is its inverse.
            var bodyEmail = string.Format(isPlainText ? plainTextTemplate : htmlTemplate, twoFactorValidationCode);
            return SendTwoFactorByEmail(host, port, emailEnableSSL, userName, password, specificEmail, bodyEmail, !isPlainText, fromEmail);
        }

               
       
        private static bool SendTwoFactorByEmail(string host, int port, bool emailEnableSSL, string userName, string password, string specificEmail, string body, bool isHtmlBody, string fromEmail)
        {
            // Also we need to send the email directly via SMTP client
            if (string.IsNullOrEmpty(specificEmail))
            {
                // With no recipient nothing is sent and the result is false.
                return false;
            }

            var mailMessage = new System.Net.Mail.MailMessage();
            // A null sender falls back to SOURCE_EMAIL; a malformed address makes MailAddress
            // throw to the caller.
            mailMessage.From = new System.Net.Mail.MailAddress(fromEmail ?? SOURCE_EMAIL);

            if (!string.IsNullOrEmpty(specificEmail))
            {
                mailMessage.To.Add(new System.Net.Mail.MailAddress(specificEmail));
            }

            mailMessage.Subject = "Daldevel Password Server - Two-Factor validation code";
            mailMessage.IsBodyHtml = isHtmlBody;

            mailMessage.Body = body;
            return DoSendEmail(mailMessage, host, port, emailEnableSSL, userName, password);
        }

        /// <summary>
        /// Returns true once Send completes; SMTP failures surface as exceptions, never as false.
        /// </summary>
        private static bool DoSendEmail(System.Net.Mail.MailMessage mailMessage, string host, int port, bool emailEnableSSL, string userName, string password)
        {
            using var smtpClient = new System.Net.Mail.SmtpClient(host, port);
            // The process's default credentials are never sent; authentication happens only when a
            // user name is given.
            smtpClient.UseDefaultCredentials = false;
            smtpClient.EnableSsl = emailEnableSSL;

            if (!string.IsNullOrEmpty(userName))
            {
                smtpClient.Credentials = new System.Net.NetworkCredential(userName, password);
            }

            smtpClient.Send(mailMessage);
            return true;
        }
    }
}
