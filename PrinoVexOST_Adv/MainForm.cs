/*
 * Builds the main window entirely in code, placing each label, input and optional button on a
 * fixed-position row, and hands the work to a BatchOSTManager created with the form. The manager
 * reads the public controls directly to learn the user's choices, writes some of them back into
 * the form's fields, and updates the grid, progress bar and status through these public members.
 * Convert checks that a source and destination are filled in, disables the window and runs
 * StartProcess on a background thread. ConversionEnded is then marshalled back to the UI thread to
 * re-enable it. The two static fields are set by StartProcess while a run is active.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Forms;
using CDT.MailExaminerCommon;
using log4net;
using RalvoVik.Classes;
using RalvoVik.Model;
using SysFramework.Tools;

namespace RalvoVik
{
    /// <summary>
    /// The main window: the source mailbox(es), the destination, the export options, and a grid
    /// with a row per source mailbox. Convert runs the batch manager on a worker thread.
    /// </summary>
    public class MainForm : Form
    {
        /// <summary>
        /// One logger for all instances; errors are tagged with CLASS_NAME plus the handler name.
        /// </summary>
        private static ILog m_objLogFile = LogManager.GetLogger("MainForm");
        private string CLASS_NAME = "MainForm";

        /// <summary>
        /// StartProcess stores the trimmed destination folder here at the start of every run.
        /// </summary>
        public static string m_strfoldrPath = null;
        /// <summary>
        /// Duplicates CSV for the current run. StartProcess opens it and writes its header row,
        /// then closes it and resets it to null in its finally block, so it is null between runs.
        /// </summary>
        public static StreamWriter m_strmwrFile = null;

        public bool m_MergeInOutlookProfile = false;
        /// <summary>
        /// True means Join mode. StartProcess overwrites it from the Join radio button each run;
        /// when it is false, a new merge PST is created before the writer is requested.
        /// </summary>
        public bool m_newpstcreate = true;
        /// <summary>
        /// Mirrors the Remove duplicates checkbox; Reader_OnItemFound only honours it for mails in
        /// Merge mode.
        /// </summary>
        public bool m_removeDuplicateFlag = false;
        /// <summary>
        /// Set by StartProcess from the PST name box, and null when that box is blank or holds only
        /// spaces.
        /// </summary>
        public string m_strnwPSTUsername = null;

        /// <summary>
        /// Created in the constructor, before Load, so MainForm_Load and Convert can both rely on
        /// it.
        /// </summary>
        public BatchOSTManager m_objBatchOSTManager = null;

        /// <summary>
        /// These controls are public because BatchOSTManager reads the user's choices straight from
        /// them.
        /// </summary>
        public TextBox m_txtSourcePath = new TextBox();
        public TextBox m_txtDestinationPath = new TextBox();
        public ComboBox m_cmbExportType = new ComboBox();
        public ComboBox m_cmbNamingConvention = new ComboBox();
        public RadioButton radioButtonJoin = new RadioButton();
        public RadioButton radioButtonMerge = new RadioButton();
        public RadioButton radioButtonMergecontact = new RadioButton();
        public CheckBox chkBox_RemoveDuplicates = new CheckBox();
        public CheckBox m_chkSplit = new CheckBox();
        public NumericUpDown m_numSplitSizeMB = new NumericUpDown();
        public TextBox m_txtPstName = new TextBox();
        public Button m_btnConvert = new Button();
        public ProgressBar m_progressBar = new ProgressBar();
        public Label m_lblStatus = new Label();
        public DataGridView m_gridMailboxes = new DataGridView();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public MainForm()
        {
            Text = MessageClass.strAppTitle;
            ClientSize = new Size(640, 560);

            Button l_btnBrowseSource = new Button();
            Button l_btnBrowseDestination = new Button();
            // Rows are placed 30 pixels apart starting at top 10; each AddRow call positions its
            // label, control and optional button.
            AddRow("Source file(s), separated by ';':", 10, m_txtSourcePath, l_btnBrowseSource);
            AddRow("Destination folder:", 40, m_txtDestinationPath, l_btnBrowseDestination);
            l_btnBrowseSource.Text = "Browse...";
            l_btnBrowseSource.Click += BrowseSource_Click;
            l_btnBrowseDestination.Text = "Browse...";
            l_btnBrowseDestination.Click += BrowseDestination_Click;

            m_cmbExportType.DropDownStyle = ComboBoxStyle.DropDownList;
            // StartProcess lower-cases the selected text, so these three labels become the export
            // type keys pst, pdf and msg.
            m_cmbExportType.Items.AddRange(new object[] { "PST", "PDF", "MSG" });
            m_cmbExportType.SelectedIndex = 0;
            AddRow("Export type:", 70, m_cmbExportType, null);

            m_cmbNamingConvention.DropDownStyle = ComboBoxStyle.DropDownList;
            // Enum.GetNames lists names in value order, and StartProcess casts the selected index
            // back to NamingConvention. A name and its index therefore agree only while the enum
            // values run 0, 1, 2 and so on.
            m_cmbNamingConvention.Items.AddRange(Enum.GetNames(typeof(NamingConventions.NamingConvention)));
            m_cmbNamingConvention.SelectedIndex = 0;
            AddRow("Naming convention (PDF, MSG):", 100, m_cmbNamingConvention, null);

            radioButtonJoin.Text = "Join";
            // Join is the default, which makes m_newpstcreate true when a run starts.
            radioButtonJoin.Checked = true;
            radioButtonMerge.Text = "Merge";
            radioButtonMergecontact.Text = "Merge contacts";
            FlowLayoutPanel l_objModes = new FlowLayoutPanel();
            l_objModes.Controls.AddRange(new Control[] { radioButtonJoin, radioButtonMerge, radioButtonMergecontact });
            AddRow("PST mode:", 130, l_objModes, null);

            chkBox_RemoveDuplicates.Text = "Remove duplicates";
            chkBox_RemoveDuplicates.CheckedChanged += chkBox_RemoveDuplicates_CheckedChanged;
            m_chkSplit.Text = "Split by size (MB):";
            // Split size runs from 1 MB with a default of 1024 MB; the maximum set here is
            // replaced in MainForm_Load.
            m_numSplitSizeMB.Minimum = 1;
            m_numSplitSizeMB.Maximum = 1024 * 1024;
            m_numSplitSizeMB.Value = 1024;
            FlowLayoutPanel l_objOptions = new FlowLayoutPanel();
            l_objOptions.Controls.AddRange(new Control[] { chkBox_RemoveDuplicates, m_chkSplit });
            AddRow("PST options:", 160, l_objOptions, m_numSplitSizeMB);
            AddRow("Name of the merged PST:", 190, m_txtPstName, null);

            m_btnConvert.Text = "Convert";
            m_btnConvert.Click += m_btnConvert_Click;
            // The progress bar takes the control slot and Convert the button slot of the last row.
            AddRow("", 220, m_progressBar, m_btnConvert);

            m_lblStatus.SetBounds(10, 250, 620, 20);
            m_gridMailboxes.SetBounds(10, 275, 620, 275);
            m_gridMailboxes.AllowUserToAddRows = false;
            m_gridMailboxes.ReadOnly = true;
            // BatchOSTManager.SetGridCell addresses these columns by index (1 items exported, 2
            // duplicates, 3 status) and finds rows by the mailbox name in column 0.
            m_gridMailboxes.ColumnCount = 4;
            m_gridMailboxes.Columns[0].HeaderText = "Mailbox";
            m_gridMailboxes.Columns[1].HeaderText = "Items exported";
            m_gridMailboxes.Columns[2].HeaderText = "Duplicates";
            m_gridMailboxes.Columns[3].HeaderText = "Status";
            Controls.Add(m_lblStatus);
            Controls.Add(m_gridMailboxes);

            // Built here so that its WriterManager exists when the Load handler runs.
            m_objBatchOSTManager = new BatchOSTManager(this);
            Load += MainForm_Load;
        }

        /// <summary>
        /// Lays out one row at vertical offset p_iTop. The label goes at x 10, three pixels lower
        /// to line up with the text, the control at x 210 with width 320, and the optional button
        /// at x 540. For p_iTop 130 the label sits at y 133.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddRow(string p_strLabel, int p_iTop, Control p_objControl, Control p_objButton)
        {
            Label l_objLabel = new Label();
            l_objLabel.Text = p_strLabel;
            l_objLabel.SetBounds(10, p_iTop + 3, 200, 20);
            p_objControl.SetBounds(210, p_iTop, 320, 26);
            // Radio buttons and checkboxes inside a panel are auto-sized so their full text shows
            // in the flow layout.
            foreach (Control l_objChild in p_objControl.Controls)
            {
                if (l_objChild is ButtonBase)
                    l_objChild.AutoSize = true;
            }
            Controls.Add(l_objLabel);
            Controls.Add(p_objControl);
            if (p_objButton != null)
            {
                p_objButton.SetBounds(540, p_iTop, 90, 24);
                Controls.Add(p_objButton);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MainForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Split is off until the user turns it on: CheckOutlookVersion then takes MaxPSTSize from the config
                MessageClass.SetMaxPSTFileSize = false;
                // The split size box is capped at 1024 times GetMaxPstSize(), so a result of 50
                // allows up to 51,200. If the new maximum is below the current value,
                // NumericUpDown lowers the value to it.
                m_numSplitSizeMB.Maximum = (decimal)m_objBatchOSTManager.m_objWriterManager.GetMaxPstSize() * 1024;
                m_objBatchOSTManager.m_objWriterManager.CheckOutlookVersion();
            }
            catch (Exception Ex)
            {
                // A failure here is only logged; the window still opens with the defaults set in
                // the constructor.
                m_objLogFile.Error(CLASS_NAME + " ->MainForm_Load", Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void chkBox_RemoveDuplicates_CheckedChanged(object sender, EventArgs e)
        {
            m_removeDuplicateFlag = chkBox_RemoveDuplicates.Checked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BrowseSource_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog l_objDialog = new OpenFileDialog())
            {
                l_objDialog.Filter = "Outlook data files (*.ost;*.pst)|*.ost;*.pst|All files (*.*)|*.*";
                // Several files can be picked; they are joined with ';', the separator
                // StartProcess splits on.
                l_objDialog.Multiselect = true;
                if (l_objDialog.ShowDialog(this) == DialogResult.OK)
                    m_txtSourcePath.Text = string.Join(";", l_objDialog.FileNames);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void BrowseDestination_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog l_objDialog = new FolderBrowserDialog())
            {
                if (l_objDialog.ShowDialog(this) == DialogResult.OK)
                    m_txtDestinationPath.Text = l_objDialog.SelectedPath;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void m_btnConvert_Click(object sender, EventArgs e)
        {
            string FunctionName = "m_btnConvert_Click";
            try
            {
                // This only checks that both boxes hold non-blank text; the paths themselves are
                // not checked here.
                if (m_txtSourcePath.Text.Trim() == "" || m_txtDestinationPath.Text.Trim() == "")
                {
                    SysUtil.ShowAlert(MessageClass.strAppName, "Please select the source file(s) and the destination folder.", Choice.OK, IconType.Warning);
                    return;
                }
                // Disabling the whole form keeps Convert from starting a second run while this one
                // is in progress; ConversionEnded enables it again.
                Enabled = false;
                m_lblStatus.Text = "Converting...";
                // StartProcess catches and logs its own exceptions, so the Invoke of
                // ConversionEnded is reached after failed runs too. Invoke runs it on the UI
                // thread and blocks the worker until it finishes.
                Thread l_objThread = new Thread(() =>
                {
                    m_objBatchOSTManager.StartProcess();
                    Invoke(new MethodInvoker(ConversionEnded));
                });
                // A background thread does not keep the process alive, so closing the window ends
                // a run in progress.
                l_objThread.IsBackground = true;
                l_objThread.Start();
            }
            catch (Exception Ex)
            {
                m_objLogFile.Error(CLASS_NAME + " ->" + FunctionName, Ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ConversionEnded()
        {
            Enabled = true;
            // m_bStopped is set by StopProcess. PathForWriter is whatever folder was last
            // assigned, which StartProcess does not set for PST runs.
            m_lblStatus.Text = (m_objBatchOSTManager.m_bStopped ? "Stopped. " : "Completed. ") + "Output and reports in " + MessageClass.PathForWriter;
        }
    }
}
