using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

namespace FileManager
{
    partial class frmPostReplicationRequest
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private Panel panel1;
        private TableLayoutPanel tableLayoutPanel1;
        private Panel panel2;
        private TreeList xtlServer;
        private TreeListColumn tlcServerId;
        private TreeListColumn tlcServerName;
        private TreeListColumn tlcRemarks;
        private Button btnCancel;
        private Button btnOk;
        private TreeListColumn tlcReplicate;
        private RepositoryItemCheckEdit rchkReplicate;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPostReplicationRequest));
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.xtlServer = new DevExpress.XtraTreeList.TreeList();
            this.tlcServerId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcServerName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcRemarks = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcReplicate = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.rchkReplicate = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtlServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rchkReplicate)).BeginInit();
            this.SuspendLayout();
            //
            // panel1
            //
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // tableLayoutPanel1
            //
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.btnCancel, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnOk, 1, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            //
            // btnCancel
            //
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            //
            // btnOk
            //
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            this.btnOk.Click += new System.EventHandler(this.btnOk_Click);
            //
            // panel2
            //
            this.panel2.Controls.Add(this.xtlServer);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            //
            // xtlServer
            //
            this.xtlServer.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcServerId,
            this.tlcServerName,
            this.tlcRemarks,
            this.tlcReplicate});
            resources.ApplyResources(this.xtlServer, "xtlServer");
            this.xtlServer.Name = "xtlServer";
            this.xtlServer.OptionsMenu.EnableColumnMenu = false;
            this.xtlServer.OptionsMenu.EnableFooterMenu = false;
            this.xtlServer.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.xtlServer.OptionsSelection.MultiSelect = true;
            this.xtlServer.OptionsView.ShowFocusedFrame = false;
            this.xtlServer.OptionsView.ShowRoot = false;
            this.xtlServer.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.rchkReplicate});
            //
            // tlcServerId
            //
            resources.ApplyResources(this.tlcServerId, "tlcServerId");
            this.tlcServerId.FieldName = "SERVER_ID";
            this.tlcServerId.Name = "tlcServerId";
            this.tlcServerId.OptionsColumn.AllowEdit = false;
            this.tlcServerId.OptionsColumn.AllowFocus = false;
            this.tlcServerId.OptionsColumn.AllowMove = false;
            this.tlcServerId.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcServerId.OptionsColumn.ShowInCustomizationForm = false;
            //
            // tlcServerName
            //
            resources.ApplyResources(this.tlcServerName, "tlcServerName");
            this.tlcServerName.FieldName = "SERVER_DESC";
            this.tlcServerName.Name = "tlcServerName";
            this.tlcServerName.OptionsColumn.AllowEdit = false;
            this.tlcServerName.OptionsColumn.AllowFocus = false;
            this.tlcServerName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcServerName.OptionsColumn.ReadOnly = true;
            this.tlcServerName.OptionsColumn.ShowInCustomizationForm = false;
            //
            // tlcRemarks
            //
            resources.ApplyResources(this.tlcRemarks, "tlcRemarks");
            this.tlcRemarks.FieldName = "REMARKS";
            this.tlcRemarks.Name = "tlcRemarks";
            this.tlcRemarks.OptionsColumn.AllowEdit = false;
            this.tlcRemarks.OptionsColumn.AllowFocus = false;
            this.tlcRemarks.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcRemarks.OptionsColumn.ReadOnly = true;
            this.tlcRemarks.OptionsColumn.ShowInCustomizationForm = false;
            //
            // tlcReplicate
            //
            resources.ApplyResources(this.tlcReplicate, "tlcReplicate");
            this.tlcReplicate.ColumnEdit = this.rchkReplicate;
            this.tlcReplicate.FieldName = "REPLICATE";
            this.tlcReplicate.Name = "tlcReplicate";
            this.tlcReplicate.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcReplicate.OptionsColumn.AllowSize = false;
            this.tlcReplicate.OptionsColumn.FixedWidth = true;
            this.tlcReplicate.OptionsColumn.ShowInCustomizationForm = false;
            //
            // rchkReplicate
            //
            resources.ApplyResources(this.rchkReplicate, "rchkReplicate");
            this.rchkReplicate.Name = "rchkReplicate";
            this.rchkReplicate.ValueChecked = 1;
            this.rchkReplicate.ValueUnchecked = 0;
            //
            // frmPostReplicationRequest
            //
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.DoubleBuffered = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmPostReplicationRequest";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmPostReplicationRequest_Load);
            this.panel1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtlServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rchkReplicate)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
