// Part of the stand-in writer plug-in PAW.dll: writes each mail as an Outlook .msg file with MsgKit.
using System;
using System.IO;
using System.Linq;
using CDT.SysMessagingItems;
using CDT.Writer.SysWriterCommon;
using MsgKit;

namespace PAW
{
    public class MSGWriter : WriterBase
    {
        public MSGWriter(CreateWriterParams p_objParams)
        {
        }

        public override void AddFolder(Folder p_objFolder)
        {
        }

        public override void AddItem(Folder p_objFolder, CreateParams p_objCreateParams)
        {
            Export(p_objCreateParams.objGenericMsgItem, () =>
            {
                Mail l_objMail = (Mail)p_objCreateParams.objGenericMsgItem;
                Directory.CreateDirectory(p_objCreateParams.DestinationFolderPath);
                using (Email l_objEmail = new Email(new Sender(l_objMail.SenderEmailAddress ?? "", l_objMail.SenderName ?? ""), l_objMail.Subject ?? ""))
                {
                    foreach (string l_strAddress in Split(l_objMail.To))
                        l_objEmail.Recipients.AddTo(l_strAddress);
                    foreach (string l_strAddress in Split(l_objMail.CC))
                        l_objEmail.Recipients.AddCc(l_strAddress);
                    foreach (string l_strAddress in Split(l_objMail.BCC))
                        l_objEmail.Recipients.AddBcc(l_strAddress);
                    l_objEmail.BodyText = l_objMail.Body;
                    l_objEmail.BodyHtml = l_objMail.HTMLBody;
                    l_objEmail.SentOn = l_objMail.SentOn;
                    l_objEmail.Save(p_objCreateParams.DestinationFolderPath + p_objCreateParams.DestinationFileNameWithoutExtension + ".msg");
                }
            });
        }

        private static string[] Split(string p_strAddresses)
        {
            return (p_strAddresses ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(s => s.Trim()).ToArray();
        }
    }
}
