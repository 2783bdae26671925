// Stand-in for the maker's CDT.MessagingHelper library: writes a mail as an EML (RFC 822) file.
using System.IO;
using System.Text;
using CDT.SysMessagingItems;

namespace CDT.MessagingHelper
{
    public class MailManipulator
    {
        public void convertEmailItemToEml(ref Mail p_objMail, string p_strSourcePath, string p_strEmlPath)
        {
            StringBuilder l_objEml = new StringBuilder();
            l_objEml.Append("From: " + p_objMail.SenderName + " <" + p_objMail.SenderEmailAddress + ">\r\n");
            l_objEml.Append("To: " + p_objMail.To + "\r\n");
            if (!string.IsNullOrEmpty(p_objMail.CC))
                l_objEml.Append("Cc: " + p_objMail.CC + "\r\n");
            l_objEml.Append("Subject: " + p_objMail.Subject + "\r\n");
            l_objEml.Append("Date: " + p_objMail.SentOn.ToString("r") + "\r\n");
            if (!string.IsNullOrEmpty(p_objMail.InternetMessageID))
                l_objEml.Append("Message-ID: " + p_objMail.InternetMessageID + "\r\n");
            l_objEml.Append("MIME-Version: 1.0\r\nContent-Type: text/plain; charset=utf-8\r\n\r\n");
            l_objEml.Append(p_objMail.Body);
            File.WriteAllText(p_strEmlPath, l_objEml.ToString(), new UTF8Encoding(false));
        }
    }
}
