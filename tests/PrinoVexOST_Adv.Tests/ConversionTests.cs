/*
 * Runs the converter end to end through its main window. Each test writes source stores into its
 * own temp directory and sets options through the Configure hook. Run then fills the window's
 * source, destination, export type and mode controls and calls BatchOSTManager.StartProcess. The
 * test checks the written stores, exported files, grid rows and CSV reports. A window is reused
 * across runs within one test, so later runs land in numbered output folders. Static MessageClass
 * duplicate flags are flipped and restored, which is why test parallelization is switched off for
 * the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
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
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named
        /// directory and no test sees another's files.
        /// </summary>
        private readonly string directory = Path.Combine(Path.GetTempPath(), "ostsplit-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Sources go directly into directory and results into this subfolder, so listing the
        /// results never picks up the source stores.
        /// </summary>
        private readonly string output;
        /// <summary>
        /// Null until the first Run or a direct assignment, then kept for the rest of the test so a
        /// second Run meets the state the first one left.
        /// </summary>
        private MainForm form;

        public ConversionTests()
        {
            output = Path.Combine(directory, "out");
            Directory.CreateDirectory(output);
        }

        public void Dispose()
        {
            // May still be null when a test never created a window; it is disposed before its
            // output directory is removed.
            form?.Dispose();
            // Recursive, so sources, outputs and report folders all go with it.
            Directory.Delete(directory, true);
        }

        private static Mail NewMail(string subject, string body = "Hello")
        {
            // Every field apart from subject and body is fixed, and the message ID is built from
            // the subject, so two mails with the same subject and body match on every duplicate
            // criterion.
            return new Mail
            {
                Subject = subject, Body = body, SenderName = "Ann Lee", SenderEmailAddress = "ann@example.com",
                To = "bob@example.com", CC = "carl@example.com", InternetMessageID = "<" + subject + "@example.com>",
                SentOn = new DateTime(2024, 5, 17, 9, 30, 0), ReceivedDateTime = new DateTime(2024, 5, 17, 9, 30, 0),
            };
        }

        private static ContactItem NewContact(string first, string email)
        {
            // Subject and FullName are both the first name plus " Stone", which is the text the
            // merge-contacts outputs and duplicate rows show.
            return new ContactItem { Subject = first + " Stone", FirstName = first, LastName = "Stone", FullName = first + " Stone", Email1Address = email };
        }

        // Writes a store with the folders (path, items) and returns its path.
        private string WriteStore(string name, params (string Path, GenericMessageItem[] Items)[] folders)
        {
            // Items are appended to the folder for each path in the given order, and the tests
            // compare subjects in that order.
            var store = new Store();
            foreach (var folder in folders)
                store.GetFolder(folder.Path).Items.AddRange(folder.Items);
            var path = Path.Combine(directory, name);
            // Saved under directory, not output, so the written file is not counted as a result.
            store.Save(path);
            return path;
        }

        /// <summary>
        /// In Join output these paths are prefixed with the source file name, as in "Test.ost\Top
        /// of Outlook data file\Inbox"; Merge keeps only the last segment, such as "Inbox".
        /// </summary>
        private const string Inbox = "Top of Outlook data file\\Inbox";
        private const string Contacts = "Top of Outlook data file\\Contacts";

        // Options a test sets on the main window before its run.
        private Action<MainForm> Configure;

        // Sets the main window as a user would and runs the conversion; later runs of a test use the same window.
        private void Run(string exportType, string mode, params string[] sources)
        {
            if (form == null)
            {
                form = new MainForm();
                form.Show();
            }
            // Several sources go into the one text box, separated by ';'.
            form.m_txtSourcePath.Text = string.Join(";", sources);
            form.m_txtDestinationPath.Text = output;
            // The export type is chosen by item text ("PST", "PDF", "MSG"). Any mode string other
            // than "Merge" or "Merge contacts" selects Join.
            form.m_cmbExportType.SelectedItem = exportType;
            (mode == "Merge" ? form.radioButtonMerge : mode == "Merge contacts" ? form.radioButtonMergecontact : form.radioButtonJoin).Checked = true;
            // Runs after the common settings so a test can override them. Configure is never
            // reset, so it applies to every later Run in the same test.
            Configure?.Invoke(form);
            // The assertions read results as soon as this returns.
            form.m_objBatchOSTManager.StartProcess();
        }

        private static Dictionary<string, List<GenericMessageItem>> Folders(string pst)
        {
            // Keyed by folder path; ToDictionary would throw if two folders had the same path.
            return Store.Load(pst).Folders.ToDictionary(f => f.Path, f => f.Items);
        }

        /// <summary>
        /// Later Join runs in the same window write to "PrinoVex OST Splitter(1)", "(2)" and so on
        /// instead.
        /// </summary>
        private string JoinedPst => Path.Combine(output, "PrinoVex OST Splitter", "SplitOSTFile.pst");

        // A store Test.ost with an item of every type in two folders.
        private string WriteStoreOfEveryType()
        {
            // Seven items over two folders; that 7 is the count the grid shows for the mailbox.
            return WriteStore("Test.ost",
                (Inbox, new GenericMessageItem[] { NewMail("Quarterly report"), new AppointmentItem { Subject = "Meeting" }, new TaskItem { Subject = "Task" }, new NoteItem { Body = "Note" } }),
                (Contacts, new GenericMessageItem[] { NewContact("Bob", "bob@example.com"), new JournalItem { Subject = "Call" },
                    new DistListItem { Subject = "Team", DLName = "Team", Members = { new DistListEntry { Name = "Bob", EmailID = "bob@example.com" } } } }));
        }

        private static void AssertEveryItemType(Dictionary<string, List<GenericMessageItem>> folders)
        {
            // Type names are compared in order, which checks both which items each folder holds
            // and their order.
            Assert.Equal(new[] { "Mail", "AppointmentItem", "TaskItem", "NoteItem" }, folders["Test.ost\\" + Inbox].Select(i => i.GetType().Name));
            Assert.Equal(new[] { "ContactItem", "JournalItem", "DistListItem" }, folders["Test.ost\\" + Contacts].Select(i => i.GetType().Name));
        }

        [Fact]
        public void JoinWritesEveryItemTypeIntoTheSameFolders()
        {
            var source = WriteStoreOfEveryType();

            Run("PST", "Join", source);

            var folders = Folders(JoinedPst);
            AssertEveryItemType(folders);
            Assert.Equal("Quarterly report", folders["Test.ost\\" + Inbox][0].Subject);
            Assert.Equal("bob@example.com", ((DistListItem)folders["Test.ost\\" + Contacts][2]).Members[0].EmailID);
            // Grid columns as the tests read them: 0 is the source file name, 1 the items written,
            // 2 the duplicates removed, 3 the status.
            Assert.Equal("Test.ost", form.m_gridMailboxes.Rows[0].Cells[0].Value);
            Assert.Equal(7, form.m_gridMailboxes.Rows[0].Cells[1].Value);
            Assert.Equal("Completed", form.m_gridMailboxes.Rows[0].Cells[3].Value);
        }

        [Fact]
        public void JoinAfterMergeContactsInTheSameWindowWritesEveryItemTypeAndShowsItsOwnRows()
        {
            var first = WriteStoreOfEveryType();
            // Its single contact duplicates one in the first store.
            var second = WriteStore("Other.pst", (Contacts, new GenericMessageItem[] { NewContact("Bob", "bob@example.com") }));

            Run("PST", "Merge contacts", first, second);
            // Join must not carry over the merge-contacts settings. Its rows list only this run's
            // two sources, and the counts 7 and 1 show that nothing was dropped as a duplicate.
            Run("PST", "Join", first, second);

            // the reports of Merge contacts are in "PrinoVex OST Splitter"
            AssertEveryItemType(Folders(Path.Combine(output, "PrinoVex OST Splitter(1)", "SplitOSTFile.pst")));
            // Cast is needed because DataGridViewRowCollection is not generic.
            var rows = form.m_gridMailboxes.Rows.Cast<DataGridViewRow>();
            Assert.Equal(new object[] { "Test.ost", "Other.pst" }, rows.Select(r => r.Cells[0].Value));
            Assert.Equal(new object[] { 7, 1 }, rows.Select(r => r.Cells[1].Value));
        }

        [Fact]
        public void SplitBySizeGoesOnInNewFiles()
        {
            // Eight bodies of 400 KB each make about 3.2 MB, so a 1 MB split limit needs at least
            // three files.
            var mails = Enumerable.Range(1, 8).Select(i => (GenericMessageItem)NewMail("Mail " + i, new string('x', 400 * 1024))).ToArray();
            var source = WriteStore("Big.ost", (Inbox, mails));
            Configure = f => { f.m_chkSplit.Checked = true; f.m_numSplitSizeMB.Value = 1; };

            Run("PST", "Join", source);

            // Ordering by name length first puts the unsuffixed file first and orders numbered
            // parts correctly. For example, SplitOSTFile(9).pst comes before SplitOSTFile(10).pst,
            // which a plain string sort would reverse.
            var files = Directory.GetFiles(Path.GetDirectoryName(JoinedPst), "*.pst").OrderBy(f => f.Length).ThenBy(f => f).ToList();
            // On failure, the message lists the files that were found.
            Assert.True(files.Count >= 3, string.Join(", ", files));
            Assert.Equal(JoinedPst, files[0]);
            // Subjects read file by file must match the source order, so no mail is lost, repeated
            // or moved across a split.
            Assert.Equal(mails.Select(m => m.Subject), files.SelectMany(f => Folders(f).Values.SelectMany(i => i)).Select(i => i.Subject));
            // After the run, the writer's destination points at the last part; GetFullPath puts
            // both sides into the same form.
            Assert.Equal(Path.GetFullPath(files.Last()), Path.GetFullPath(form.m_objBatchOSTManager.m_objWriterManager.m_strDestPstPath));
        }

        [Fact]
        public void MergeJoinsTheSameFoldersOfAllSourcesIntoTheNamedPst()
        {
            var first = WriteStore("A.ost", (Inbox, new GenericMessageItem[] { NewMail("From A") }), (Contacts, new GenericMessageItem[] { NewContact("Bob", "bob@example.com") }));
            var second = WriteStore("B.ost", (Inbox, new GenericMessageItem[] { NewMail("From B") }));
            // An empty Merged.pst already exists, so the merge writes to Merged(1).pst instead of
            // reusing that name.
            File.WriteAllText(Path.Combine(output, "Merged.pst"), "");
            Configure = f => f.m_txtPstName.Text = "Merged";

            Run("PST", "Merge", first, second);

            var merged = Path.Combine(output, "Merged(1).pst");
            Assert.Equal(merged, form.m_objBatchOSTManager.m_objWriterManager.m_strDestPstPath.Replace('\\', '/'));
            var folders = Folders(merged);
            // Merge drops the source name and the root folder and joins folders by their last
            // name.
            Assert.Equal(new[] { "Inbox", "Contacts" }, folders.Keys);
            // Mails of the same folder from both sources appear in source order.
            Assert.Equal(new[] { "From A", "From B" }, folders["Inbox"].Select(i => i.Subject));
        }

        [Fact]
        public void MergeContactsKeepsOneCopyAndListsTheDuplicate()
        {
            // A mail inside Contacts: merge contacts writes only contacts, so it does not appear
            // in the result.
            var first = WriteStore("A.ost", (Contacts, new GenericMessageItem[] { NewContact("Bob", "bob@example.com"), NewMail("Not a contact") }));
            var second = WriteStore("B.ost", (Contacts, new GenericMessageItem[] { NewContact("Bob", "bob@example.com"), NewContact("Eve", "eve@example.com") }));

            Run("PST", "Merge contacts", first, second);

            // With no name set, merge contacts writes MergedPST.pst straight into the destination.
            var folders = Folders(Path.Combine(output, "MergedPST.pst"));
            Assert.Equal(new[] { "Contacts" }, folders.Keys);
            Assert.Equal(new[] { "Bob Stone", "Eve Stone" }, folders["Contacts"].Select(i => i.Subject));
            // Exactly one duplicate report, holding a header and one row.
            var duplicates = File.ReadAllLines(Directory.GetFiles(output, "DuplicateItems_*.csv").Single());
            Assert.Equal(2, duplicates.Length);
            // The row gives the full source path, then the folder wrapped in backslashes, then the
            // subject. The copy from the second source is the one listed, and the first copy is
            // kept.
            Assert.StartsWith(second + ",\\B.ost\\" + Contacts + "\\,Bob Stone", duplicates[1]);
        }

        [Fact]
        public void RemoveDuplicatesInJoinWritesARepeatedMailOnce()
        {
            var later = NewMail("Twice");
            // Differs from the other two only in its sent time, so it must survive duplicate
            // removal.
            later.SentOn = later.SentOn.AddHours(2);
            var source = WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail("Twice"), NewMail("Twice"), NewMail("Once"), later }));
            Configure = f => f.chkBox_RemoveDuplicates.Checked = true;

            Run("PST", "Join", source);

            // The first of the two identical mails is kept in place; the later-sent one is written
            // as a separate mail.
            Assert.Equal(new[] { "Twice", "Once", "Twice" }, Folders(JoinedPst)["Test.ost\\" + Inbox].Select(i => i.Subject));
            // Three items written and one duplicate removed.
            Assert.Equal(3, form.m_gridMailboxes.Rows[0].Cells[1].Value);
            Assert.Equal(1, form.m_gridMailboxes.Rows[0].Cells[2].Value);
        }

        [Fact]
        public void PdfExportNamesFilesByTheNamingConvention()
        {
            // The body holds a newline and parentheses to test PDF text escaping. Three identical
            // subjects force file-name collisions.
            var source = WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail("Quarterly report", "Line one\nLine (two)"), NewMail("Quarterly report"), NewMail("Quarterly report") }));
            Configure = f => f.m_cmbNamingConvention.SelectedIndex = 6; // YYYYMMDDHHMMSS

            Run("PDF", "Join", source);

            // PDF output goes under output, then the source name without its extension, then the
            // folder path.
            var folder = Path.Combine(output, "Test", "Top of Outlook data file", "Inbox");
            // In ordinal order '(' sorts before '.', so the suffixed names are listed ahead of the
            // plain one.
            Assert.Equal(new[] { "2024_5_17_Quarterly report(1).pdf", "2024_5_17_Quarterly report(2).pdf", "2024_5_17_Quarterly report.pdf" },
                Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal));
            // A single-byte code page maps each byte to one char, so the ASCII PDF markers can be
            // searched as text.
            var pdf = File.ReadAllText(Path.Combine(folder, "2024_5_17_Quarterly report.pdf"), Encoding.GetEncoding(1252));
            Assert.StartsWith("%PDF-1.4", pdf);
            Assert.Contains("/BaseFont /Helvetica", pdf);
            Assert.Contains("/MediaBox [0 0 842 595]", pdf);
            // Each line is drawn with Tj. The newline splits the body into separate lines, and
            // parentheses in the text are escaped with a backslash.
            Assert.Contains("(Subject: Quarterly report) Tj", pdf);
            Assert.Contains("(Line \\(two\\)) Tj", pdf);
            Assert.EndsWith("%%EOF\n", pdf);
        }

        [Fact]
        public void MsgExportWritesMsgFilesWithTheSubject()
        {
            // The note sits between two mails with the same subject; MSG export writes only the
            // mails.
            var source = WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail("Quarterly report"), new NoteItem { Body = "not a mail" }, NewMail("Quarterly report", "Second body") }));

            Run("MSG", "Join", source);

            var files = Directory.GetFiles(Path.Combine(output, "Test", "Top of Outlook data file", "Inbox")).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            Assert.Equal(new[] { "Quarterly report(1).msg", "Quarterly report.msg" }, files.Select(Path.GetFileName));
            // files[1] is "Quarterly report.msg" under ordinal order; only its leading bytes are
            // checked.
            var bytes = File.ReadAllBytes(files[1]);
            Assert.Equal(new byte[] { 0xD0, 0xCF, 0x11, 0xE0 }, bytes.Take(4));
            // The subject is stored as UTF-16 text, so decoding the whole file as Unicode finds
            // it.
            Assert.Contains("Quarterly report", Encoding.Unicode.GetString(bytes));
            // The second mail's body is in the "(1)" file, so the first mail written takes the
            // plain name and the later collision gets the suffix.
            Assert.Contains("Second body", Encoding.Unicode.GetString(File.ReadAllBytes(files[0])));
        }

        [Fact]
        public void ReportsListMailboxesFoldersAndFailedItems()
        {
            // A 307-char subject containing a comma. This mail is counted as failed, and the fail
            // report writes its subject inside double quotes.
            var longSubject = "Hello, " + new string('s', 300);
            var source = WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail("Short"), NewMail(longSubject) }), (Contacts, new GenericMessageItem[0]));
            var other = WriteStore("Other.pst", (Inbox, new GenericMessageItem[] { NewMail("Other") }));
            var broken = Path.Combine(directory, "Broken.ost");
            // Not a readable store: its grid row says Failed and it gets no line in the final
            // report.
            File.WriteAllText(broken, "not a mailbox");

            Run("PDF", "Join", source, broken, other);

            var rows = form.m_gridMailboxes.Rows.Cast<DataGridViewRow>();
            Assert.Equal(new object[] { "Test.ost", "Broken.ost", "Other.pst" }, rows.Select(r => r.Cells[0].Value));
            Assert.Equal(new object[] { "Completed", "Failed", "Completed" }, rows.Select(r => r.Cells[3].Value));
            var reports = Path.Combine(output, "Report");
            // Splitting on '\r' turns the header and two rows into four pieces; the last is
            // whatever follows the final separator.
            var final = File.ReadAllText(Directory.GetFiles(reports, "FinalReport_*.csv").Single()).Split('\r');
            Assert.Equal(4, final.Length);
            Assert.Equal("Source User,Destination User,TotalSuccessCount,Mail Count,Contact Count,Calendar Count,Task Count,Note Count,Jornal Count,Fail Count,", final[0]);
            // For Test.ost, one mail succeeded and one failed (the long subject); the destination
            // is output plus the source name without its extension.
            Assert.Equal(directory + "\\Test.ost," + output + "\\Test,1,1,0,0,0,0,0,1,", final[1]);
            Assert.Equal(directory + "\\Other.pst," + output + "\\Other,1,1,0,0,0,0,0,0,", final[2]);
            // Each mailbox gets a success report named after it, with one row per folder.
            var folders = File.ReadAllText(Directory.GetFiles(Path.Combine(reports, "SuccessReport"), "Test_*.csv").Single()).Split('\r');
            Assert.Equal("\\Test.ost\\" + Inbox + "\\,1,1,0,0,0,0,0,1,", folders[1]);
            // The empty Contacts folder still gets a row of zeros.
            Assert.Equal("\\Test.ost\\" + Contacts + "\\,0,0,0,0,0,0,0,0,", folders[2]);
            var failReport = Directory.GetFiles(Path.Combine(reports, "Fail Report")).Single();
            // The fail report file is also named after the mailbox.
            Assert.StartsWith("Test_", Path.GetFileName(failReport));
            var failed = File.ReadAllText(failReport).Split('\r');
            Assert.Equal("Folder Path,Category Type,Subject,", failed[0]);
            Assert.Equal("\\Test.ost\\" + Inbox + "\\,Mail,\"" + longSubject + "\",", failed[1]);
        }

        /// <summary>
        /// Each index of the naming combo gives one shape. 0 uses the subject, or "NO SUBJECT" when
        /// it is empty. 1 to 5 combine subject, date parts and sender name in different orders and
        /// date layouts. 7 yields a plain counter starting at "1".
        /// </summary>
        [Theory]
        [InlineData(0, "Quarterly report", "Quarterly report")]
        [InlineData(0, "", "NO SUBJECT")]
        [InlineData(1, "Quarterly report", "Quarterly report_17_5_2024")]
        [InlineData(2, "Quarterly report", "Ann Lee_Quarterly report_2024_5_17")]
        [InlineData(3, "Quarterly report", "17_5_2024_Ann Lee_Quarterly report")]
        [InlineData(4, "Quarterly report", "2024_5_17_Ann Lee_Quarterly report")]
        [InlineData(5, "Quarterly report", "5_17_2024_Quarterly report_Ann Lee")]
        [InlineData(7, "Quarterly report", "1")]
        public void NamingConventionsNameTheExportedFile(int convention, string subject, string expected)
        {
            var source = WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail(subject) }));
            Configure = f => f.m_cmbNamingConvention.SelectedIndex = convention;

            Run("PDF", "Join", source);

            var files = Directory.GetFiles(Path.Combine(output, "Test", "Top of Outlook data file", "Inbox"));
            Assert.Equal(new[] { expected + ".pdf" }, files.Select(Path.GetFileName));
        }

        [Fact]
        public void DuplicateCriteriaDecideWhichMailsAreDuplicates()
        {
            // Non-ASCII bodies that share their first word and differ after it. With every
            // criterion on, both mails are kept.
            var source = WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail("Same", "Привет мир"), NewMail("Same", "Привет дом") }));
            Configure = f => f.chkBox_RemoveDuplicates.Checked = true;

            Run("PST", "Join", source);
            Assert.Equal(2, Folders(JoinedPst)["Test.ost\\" + Inbox].Count);

            // Mail_body is static and shared by every window. The finally block restores it so a
            // failed run cannot leave it off for other tests.
            MessageClass.Mail_body = false;
            try
            {
                Run("PST", "Join", source);
            }
            finally
            {
                MessageClass.Mail_body = true;
            }
            // Same window, so this run lands in "(1)"; without the body criterion the two mails
            // count as one.
            Assert.Single(Folders(Path.Combine(output, "PrinoVex OST Splitter(1)", "SplitOSTFile.pst"))["Test.ost\\" + Inbox]);

            // only the subject counts, and the mails have none: no mail is a duplicate
            var criteria = typeof(MessageClass).GetFields().Where(f => f.Name.StartsWith("Mail_") && f.Name != "Mail_Subject").ToList();
            // Reflection switches off every public Mail_ field except Mail_Subject. SetValue with
            // a null target works only because these fields are static.
            criteria.ForEach(f => f.SetValue(null, false));
            try
            {
                // Overwrites Test.ost at the same path with two mails that both have empty
                // subjects.
                Run("PST", "Join", WriteStore("Test.ost", (Inbox, new GenericMessageItem[] { NewMail("", "First"), NewMail("", "Second") })));
            }
            finally
            {
                // Sets each flag back to true, the value the other tests run with.
                criteria.ForEach(f => f.SetValue(null, true));
            }
            // The third run goes to "(2)", and both empty-subject mails are written.
            Assert.Equal(2, Folders(Path.Combine(output, "PrinoVex OST Splitter(2)", "SplitOSTFile.pst"))["Test.ost\\" + Inbox].Count);
        }

        [Fact]
        public void MergeRemovesDuplicatesByFolderThenByMailCriteria()
        {
            var first = WriteStore("A.ost", (Inbox, new GenericMessageItem[] { NewMail("Report") }));
            // The second store holds the same mail twice: once in Inbox and once in Sent.
            var second = WriteStore("B.ost", (Inbox, new GenericMessageItem[] { NewMail("Report") }), ("Top of Outlook data file\\Sent", new GenericMessageItem[] { NewMail("Report") }));
            Configure = f => f.chkBox_RemoveDuplicates.Checked = true;

            Run("PST", "Merge", first, second);

            var folders = Folders(Path.Combine(output, "MergedPST.pst"));
            Assert.Single(folders["Inbox"]);
            // the copy in another folder is no duplicate by the merge key, but by the mail criteria
            Assert.Empty(folders["Sent"]);
            // Only the Inbox duplicate from the second source gets a row. The copy dropped from
            // Sent is not listed.
            var duplicates = File.ReadAllLines(Directory.GetFiles(output, "DuplicateItems_*.csv").Single());
            Assert.Equal(new[] { "Source File,Folder,Subject,Sender", second + ",\\Inbox\\,Report,ann@example.com" }, duplicates);
        }

        [Fact]
        public void MergedPstNamesAreCleanedShortenedAndMadeUnique()
        {
            // No Show or Run here. mergePst is called directly, and it reads the static
            // m_strfoldrPath set on the next lines.
            form = new MainForm();
            form.radioButtonMerge.Checked = true;
            MainForm.m_strfoldrPath = output;
            var writerManager = form.m_objBatchOSTManager.m_objWriterManager;

            // The '/' in the name is replaced with '_'.
            form.m_strnwPSTUsername = "Q1/Q2";
            writerManager.mergePst();
            Assert.Equal(output + "\\Q1_Q2.pst", writerManager.m_strDestPstPath);

            // With Q1_Q2.pst and Q1_Q2(1).pst both present, the next free counter is 2.
            File.WriteAllText(Path.Combine(output, "Q1_Q2.pst"), "");
            File.WriteAllText(Path.Combine(output, "Q1_Q2(1).pst"), "");
            writerManager.mergePst();
            Assert.Equal(Path.Combine(output, "Q1_Q2(2).pst"), writerManager.m_strDestPstPath);
            Assert.Equal("Q1_Q2(2).pst", writerManager.m_strDestPstName);

            // A 300-char name is shortened so the folder and stem together come to 240 chars. For
            // example, a 40-char folder leaves a 200-char name ahead of ".pst".
            form.m_strnwPSTUsername = new string('n', 300);
            writerManager.mergePst();
            Assert.Equal(output + "\\" + new string('n', 240 - output.Length) + ".pst", writerManager.m_strDestPstPath);
        }

        [Fact]
        public void GetWriterReportsAFailureAfterASuccess()
        {
            form = new MainForm();
            var writerManager = form.m_objBatchOSTManager.m_objWriterManager;

            // The same manager gives true for "pdf" and then false for "eml", so a success does
            // not carry over into the next result.
            Assert.True(writerManager.GetWriter("pdf", "Test.ost", output, "SUBJECT", 0));
            Assert.False(writerManager.GetWriter("eml", "Test.ost", output, "SUBJECT", 0));
        }

        [Fact]
        public void LongPathsGoToACounterInTheBrasatroFolder()
        {
            form = new MainForm();
            var writerManager = form.m_objBatchOSTManager.m_objWriterManager;

            // A short folder path returns the subject unchanged.
            Assert.Equal("Quarterly report", writerManager.CheckIfFilePathIsLong(output + "\\Inbox\\", output, "Quarterly report"));

            // This folder alone is more than 260 chars long.
            var longFolder = output + "\\" + new string('f', 260) + "\\";
            // A path that is too long returns a counter instead of the subject and creates a
            // BRASATRO folder under the destination.
            Assert.Equal("1", writerManager.CheckIfFilePathIsLong(longFolder, output, "Quarterly report"));
            Assert.True(Directory.Exists(Path.Combine(output, "BRASATRO")));
            File.WriteAllText(Path.Combine(output, "BRASATRO", "1.pdf"), "");
            // Once 1.pdf exists in BRASATRO, the next counter is 2, so the counter follows the
            // files already there.
            Assert.Equal("2", writerManager.CheckIfFilePathIsLong(longFolder, output, "Quarterly report"));
        }
    }
}
