/*
 * Lets a user pick a folder on the machine that hosts a SQL Server instance, browsing that
 * server's disks through the connection rather than the local file system. A caller supplies the
 * connection with one of the SetSQLInstance overloads before the form loads. On Load the form
 * lists fixed drives from xp_fixeddrives, and expanding a node fetches its subfolders with
 * xp_subdirs. Each node's Name holds its full path, which selection copies into SelectedFolder,
 * and SelectedFolderFreeSize looks up that path's root in the drive table filled on Load.
 * WriteLine traces each step to the console, and also to a log file unless IsLogDisabled is true.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Resources;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Data.SqlClient;
using Microsoft.Win32;

namespace Zentavio.SQL
{
    [ComVisibleAttribute(false)]
    public class SQLInstanceFolderBrowser : Form
    {
        /// <summary>
        /// Connection that every query runs on: either the caller's own, or the one this form
        /// opened (see m_OwnSqlConnection).
        /// </summary>
        private SqlConnection m_SqlConnection;
        /// <summary>The connection SetSQLInstance(instance, user, password) opened itself; closed on Dispose.</summary>
        private SqlConnection m_OwnSqlConnection;
        /// <summary>
        /// Drive root such as "C:\" mapped to the second column xp_fixeddrives returned for that
        /// drive; filled only on Load.
        /// </summary>
        private readonly Dictionary<string, int> m_RootInfo;
        /// <summary>
        /// Static, so the cached flag and the choice to override the registry apply to every
        /// instance in the process.
        /// </summary>
        private static bool _isLogDisabled;
        private static bool _isLogDisabledSet;

        private IContainer components;

        private TreeView m_TreeView;

        private Label infoDescr;

        private Label label2;

        private TextBox textSelected;

        private Button btnCancel;
        private Button btnOk;

        private ImageList imageList;


        //  [--------- Properties ---------]

        #region Properties

        [ComVisibleAttribute(false)]
        public string SelectedFolder
        {
            // Holds the Name of the last selected node, a full path ending in a backslash, or the
            // designer's text if nothing has been selected.
            get { return textSelected.Text; }
        }

        [ComVisibleAttribute(false)]
        public int SelectedFolderFreeSize
        {
            get
            {
                // For "C:\Data\Backup\" this gives "C:\", the same form as the keys added on Load,
                // so the lookup matches.
                var root = Path.GetPathRoot(SelectedFolder);
                return m_RootInfo[root];
            }
        }

        [ComVisibleAttribute(false)]
        public static bool IsLogDisabled
        {
            get
            {
                // A value assigned through the setter is kept; otherwise it is re-read from the
                // registry on every get, and a missing key or value, non-boolean text, or any
                // exception leaves logging enabled.
                if (_isLogDisabledSet)
                    return _isLogDisabled;
                _isLogDisabled = false;
                try
                {
                    const string regKey = "SOFTWARE\\Security Systems\\Platform\\ITSec";
                    const string regValue = "LogDisabled";

                    using (var myKey = Registry.LocalMachine.OpenSubKey(regKey))
                    {
                        Boolean result;
                        if (myKey != null && myKey.GetValue(regValue) != null &&
                            Boolean.TryParse(Convert.ToString(myKey.GetValue(regValue)), out result))
                        {
                            _isLogDisabled = result;
                        }
                    }
                }
                catch(Exception)
                {
                }
                return _isLogDisabled;
            }
            // After any assignment the getter returns this value and no longer reads the registry.
            set { _isLogDisabled = value; _isLogDisabledSet = true; }
        }

        #endregion

        public SQLInstanceFolderBrowser()
        {
            // Created before InitializeComponent, so the dictionary exists before the Load handler
            // can fill it.
            m_RootInfo = new Dictionary<string, int>();
            InitializeComponent();
        }

        #region Public Methods

        [ComVisibleAttribute(false)]
        public bool SetSQLInstance(SqlConnection sqlConnection)
        {
            WriteLine("SetSQLInstance: with sqlConnection");
            try
            {
                m_SqlConnection = sqlConnection;
                // An already open connection is used as it is; only a Closed one is opened here.
                if (m_SqlConnection.State == ConnectionState.Closed)
                    m_SqlConnection.Open();
                WriteLine("SetSQLInstance: connection is ok!");
                // The label's text serves as the format string, so a {0} placeholder in it
                // receives the server's data source name.
                infoDescr.Text = string.Format(infoDescr.Text, m_SqlConnection.DataSource);
            }
            catch (SqlException ex)
            {
                WriteLine("SetSQLInstance: exception - " + ex.Message);
                Core.ZentavioLogger.Instance.WriteError("Can not connect to given SQL Instance {0}.\n{1}", m_SqlConnection.DataSource, ex.Message);
                // Only SqlException becomes false; any other exception reaches the caller.
                return false;
            }
            return true;
        }

        [ComVisibleAttribute(false)]
        public bool SetSQLInstance(string instance, string user, string password)
        {
            // The password is never written; only "***" appears in the log.
            WriteLine(string.Format("SetSQLInstance: instance={0}, user={1}, password={2}", instance, user, "***"));
            try
            {
                var builder = new SqlConnectionStringBuilder();
                builder.DataSource = instance;
                builder.UserID = user;
                builder.Password = password;
                // Stored in both fields so that Dispose closes only this connection, never one
                // passed in by a caller.
                m_SqlConnection = m_OwnSqlConnection = new SqlConnection(builder.ConnectionString);
                m_SqlConnection.Open();
                WriteLine("SetSQLInstance: connection is ok!");
                infoDescr.Text = string.Format(infoDescr.Text, instance);
            }
            catch (SqlException ex)
            {
                WriteLine("SetSQLInstance: exception - " + ex.Message);
                Core.ZentavioLogger.Instance.WriteError("Can not connect to SQL Instance {0}.\n{1}", instance, ex.Message);
                return false;
            }
            return true;
        }

        [ComVisibleAttribute(false)]
        public void SetTitle(string title)
        {
            // An empty title keeps the caption set by the designer resources.
            if (title.Length > 0)
                Text = title;
        }

        #endregion

        private void SQLInstanceFolderBrowser_KeyPress(object sender, KeyPressEventArgs e)
        {
            // KeyPreview lets the form see Escape before the focused control does.
            if (e.KeyChar == (char) Keys.Escape)
            {
                // Setting DialogResult before Close tells the caller the dialog was cancelled, not
                // aborted by an error.
                DialogResult = DialogResult.Cancel;
                Close();
            }
        }

        private void SQLInstanceFolderBrowser_Load(object sender, EventArgs e)
        {
            WriteLine("SQLInstanceFolderBrowser_Load: try to execute xp_fixeddrives");
            try
            {
                // Runs on the server, so the drives listed are the server's, not the client's;
                // m_SqlConnection must already be set and open.
                var sqlCommand = new SqlCommand("xp_fixeddrives", m_SqlConnection);
                sqlCommand.CommandType = CommandType.StoredProcedure;
                using (var reader = sqlCommand.ExecuteReader())
                {
                    WriteLine("SQLInstanceFolderBrowser_Load: reader is ok!");
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            // The first column is the drive letter, so "C" becomes the key and
                            // node name "C:\".
                            var name = reader[0] + ":\\";
                            WriteLine(string.Format("SQLInstanceFolderBrowser_Load: drive={0}", name));
                            var freeSize = (int) reader[1];
                            m_RootInfo.Add(name, freeSize);
                            WriteLine(string.Format("SQLInstanceFolderBrowser_Load: add node:{0}", name));
                            var folderNode = m_TreeView.Nodes.Add(name, name, 0);
                            WriteLine("SQLInstanceFolderBrowser_Load: add empty node");
                            // The empty child only makes the expand arrow appear; BeforeExpand
                            // replaces it with the real subfolders.
                            folderNode.Nodes.Add("", "");
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                WriteLine(string.Format("SQLInstanceFolderBrowser_Load: exception - {0}", ex.Message));
                Core.ZentavioLogger.Instance.WriteError("Error to execute xp_fixeddrives.\n{0}", ex.Message);
                // Abort lets the caller tell a query failure from a user cancel.
                DialogResult = DialogResult.Abort;
                Close();
            }
            WriteLine("SQLInstanceFolderBrowser_Load: add test node!");
        }

        private void m_TreeView_BeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            try
            {
                // Clearing first removes the placeholder child, and it also stops a second
                // expansion from adding the same folders twice, since each expansion queries
                // again.
                e.Node.Nodes.Clear();
                WriteLine(string.Format("m_TreeView_BeforeExpand: {0}", e.Node.Name));
                // The path goes in as a parameter, not as text joined into the command.
                var sqlCommand = new SqlCommand("EXEC xp_subdirs @path", m_SqlConnection);
                sqlCommand.CommandType = CommandType.Text;
                sqlCommand.Parameters.AddWithValue("@path", e.Node.Name);
                using (var reader = sqlCommand.ExecuteReader())
                {
                    if (reader != null)
                    {
                        while (reader.Read())
                        {
                            var name = reader[0].ToString();
                            // The new Name is the parent path plus the folder and a backslash,
                            // e.g. "C:\" + "Data" gives "C:\Data\", which the next expansion
                            // passes to xp_subdirs.
                            var folderNode = e.Node.Nodes.Add(e.Node.Name + name + @"\", name, 0);
                            // Placeholder child, as for drives, so every folder shows an expand
                            // arrow until it is opened.
                            folderNode.Nodes.Add(new TreeNode());
                        }
                    }
                }
            }
            catch (SqlException ex)
            {
                Core.ZentavioLogger.Instance.WriteError("Error to execute xp_subdirs.\n{0}", ex.Message);
                DialogResult = DialogResult.Abort;
                Close();
            }
        }

        private void m_TreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            WriteLine(string.Format("m_TreeView_AfterSelect: selected {0}", e.Node.Name));
            // Copies the node's full path into the read-only box that SelectedFolder reads.
            textSelected.Text = e.Node.Name;
        }

        private static void WriteLine(string message)
        {
            // Each call checks IsLogDisabled again (the registry, unless assigned) and reopens the
            // log file to append, creating its folder if needed.
            if (!IsLogDisabled)
            {
                var logFile = new FileInfo("c:\\Velvatec_logging\\SQLInstanceFolderBrowser\\SQLInstanceFolderBrowser.log");
                if (logFile.Directory != null && !logFile.Directory.Exists)
                {
                    logFile.Directory.Create();
                }
                using (
                    var wfile = new StreamWriter("c:\\Velvatec_logging\\SQLInstanceFolderBrowser\\SQLInstanceFolderBrowser.log",
                        true, Encoding.UTF8))
                {
                    wfile.WriteLine(message);
                    wfile.Close();
                }
            }
            // The console receives every message whether or not file logging is disabled.
            Console.WriteLine(message);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///     Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Only a connection created by SetSQLInstance(instance, user, password) is disposed; a
            // caller's connection stays open and remains the caller's to close.
            if (disposing && m_OwnSqlConnection != null)
            {
                m_OwnSqlConnection.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///     Required method for Designer support - do not modify the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(SQLInstanceFolderBrowser));
            m_TreeView = new TreeView();
            imageList = new ImageList(components);
            infoDescr = new Label();
            label2 = new Label();
            textSelected = new TextBox();
            btnCancel = new Button();
            btnOk = new Button();
            SuspendLayout();
            //
            // m_TreeView
            //
            resources.ApplyResources(m_TreeView, "m_TreeView");
            m_TreeView.ImageList = imageList;
            m_TreeView.Name = "m_TreeView";
            m_TreeView.BeforeExpand += m_TreeView_BeforeExpand;
            m_TreeView.AfterSelect += m_TreeView_AfterSelect;
            //
            // imageList
            //
            imageList.ImageStream = (ImageListStreamer)resources.GetObject("imageList.ImageStream");
            imageList.TransparentColor = System.Drawing.Color.Transparent;
            imageList.Images.SetKeyName(0, "folder_16x16.png");
            //
            // infoDescr
            //
            resources.ApplyResources(infoDescr, "infoDescr");
            infoDescr.Name = "infoDescr";
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // textSelected
            //
            resources.ApplyResources(textSelected, "textSelected");
            textSelected.Name = "textSelected";
            textSelected.ReadOnly = true;
            //
            // btnCancel
            //
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            //
            // btnOk
            //
            resources.ApplyResources(btnOk, "btnOk");
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Name = "btnOk";
            btnOk.UseVisualStyleBackColor = true;
            //
            // SQLInstanceFolderBrowser
            //
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            Controls.Add(textSelected);
            Controls.Add(label2);
            Controls.Add(infoDescr);
            Controls.Add(m_TreeView);
            KeyPreview = true;
            Name = "SQLInstanceFolderBrowser";
            ShowInTaskbar = false;
            Load += SQLInstanceFolderBrowser_Load;
            KeyPress += SQLInstanceFolderBrowser_KeyPress;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }
}
