using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using CDT.Reader;
using CDT.SysMessagingItems;
using RalvoVik;
using RalvoVik.Classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrinoVexOST_Adv.Tests
{
    // Runs conversions as the program joins them: MainForm, its BatchOSTManager and WriterManager,
    // on stores written in the stand-in store format.
    public class ConversionTests : IDisposable
    {
        private readonly string directory = Path.Combine(Path.GetTempPath(), "ostsplit-" + Guid.NewGuid().ToString("N"));
        private readonly string output;
        private MainForm form;

        public ConversionTests()
        {
            output = Path.Combine(directory, "out");
            log4net.Config.BasicConfigurator.Configure();
            Directory.CreateDirectory(output);
        }

        public void Dispose()
        {
            form?.Dispose();
            Directory.Delete(directory, true);
        }

        private static Mail NewMail(string subject, string body = "Hello")
        {
            return new Mail
            {
                Subject = subject, Body = body, SenderName = "Ann Lee", SenderEmailAddress = "ann@example.com",
                To = "bob@example.com", CC = "carl@example.com", InternetMessageID = "<" + subject + "@example.com>",
                SentOn = new DateTime(2024, 5, 17, 9, 30, 0), ReceivedDateTime = new DateTime(2024, 5, 17, 9, 30, 0),
            };
        }

        private static ContactItem NewContact(string first, string email)
        {
            return new ContactItem { Subject = first + " Stone", FirstName = first, LastName = "Stone", FullName = first + " Stone", Email1Address = email };
        }

        // Writes a store with the folders (path, items) and returns its path.
        private string WriteStore(string name, params (string Path, GenericMessageItem[] Items)[] folders)
        {
            var store = new Store();
            foreach (var folder in folders)
                store.GetFolder(folder.Path).Items.AddRange(folder.Items);
            var path = Path.Combine(directory, name);
            store.Save(path);
            return path;
        }

        private static string Inbox = "Top of Outlook data file\\Inbox";
        private static string Contacts = "Top of Outlook data file\\Contacts";

        // Sets the main window as a user would and runs the conversion.
        private void Run(string exportType, string mode, params string[] sources)
        {
            form = new MainForm();
            form.Show();
            form.m_txtSourcePath.Text = string.Join(";", sources);
            form.m_txtDestinationPath.Text = output;
            form.m_cmbExportType.SelectedItem = exportType;
            (mode == "Merge" ? form.radioButtonMerge : mode == "Merge contacts" ? form.radioButtonMergecontact : form.radioButtonJoin).Checked = true;
            Configure?.Invoke(form);
            form.m_objBatchOSTManager.StartProcess();
        }

        private Action<MainForm> Configure;

        private static Dictionary<string, List<GenericMessageItem>> Folders(string pst)
        {
            return Store.Load(pst).Folders.ToDictionary(f => f.Path, f => f.Items);
        }

        private string JoinedPst => Path.Combine(output, "PrinoVex OST Splitter", "SplitOSTFile.pst");

        [Fact]
        public void JoinWritesEveryItemTypeIntoTheSameFolders()
        {
            var source = WriteStore("Test.ost",
                (Inbox, new GenericMessageItem[] { NewMail("Quarterly report"), new AppointmentItem { Subject = "Meeting" }, new TaskItem { Subject = "Task" }, new NoteItem { Body = "Note" } }),
                (Contacts, new GenericMessageItem[] { NewContact("Bob", "bob@example.com"), new JournalItem { Subject = "Call" },
                    new DistListItem { Subject = "Team", DLName = "Team", Members = { new DistListEntry { Name = "Bob", EmailID = "bob@example.com" } } } }));

            Run("PST", "Join", source);

            var folders = Folders(JoinedPst);
            Assert.Equal(new[] { "Mail", "AppointmentItem", "TaskItem", "NoteItem" }, folders["Test.ost\\" + Inbox].Select(i => i.GetType().Name));
            Assert.Equal(new[] { "ContactItem", "JournalItem", "DistListItem" }, folders["Test.ost\\" + Contacts].Select(i => i.GetType().Name));
            Assert.Equal("Quarterly report", folders["Test.ost\\" + Inbox][0].Subject);
            Assert.Equal("bob@example.com", ((DistListItem)folders["Test.ost\\" + Contacts][2]).Members[0].EmailID);
            Assert.Equal("Test.ost", form.m_gridMailboxes.Rows[0].Cells[0].Value);
            Assert.Equal(7, form.m_gridMailboxes.Rows[0].Cells[1].Value);
            Assert.Equal("Completed", form.m_gridMailboxes.Rows[0].Cells[3].Value);
        }

        [Fact]
        public void SplitBySizeGoesOnInNewFiles()
        {
            var mails = Enumerable.Range(1, 8).Select(i => (GenericMessageItem)NewMail("Mail " + i, new string('x', 400 * 1024))).ToArray();
            var source = WriteStore("Big.ost", (Inbox, mails));
            Configure = f => { f.m_chkSplit.Checked = true; f.m_numSplitSizeMB.Value = 1; };

            Run("PST", "Join", source);

            var files = Directory.GetFiles(Path.GetDirectoryName(JoinedPst), "*.pst").OrderBy(f => f.Length).ThenBy(f => f).ToList();
            Assert.True(files.Count >= 3, string.Join(", ", files));
            Assert.Equal(JoinedPst, files[0]);
            Assert.Equal(mails.Select(m => m.Subject), files.SelectMany(f => Folders(f).Values.SelectMany(i => i)).Select(i => i.Subject));
            Assert.Equal(Path.GetFullPath(files.Last()), Path.GetFullPath(form.m_objBatchOSTManager.m_objWriterManager.m_strDestPstPath));
        }
    }
}
