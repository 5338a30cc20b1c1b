using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;

namespace FileManager
{
    partial class frmAssignServersForProject
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;
        private TreeListColumn tlcServerName;
        private Panel panel2;
        private TreeList xtlServer;
        private TreeListColumn tlcServerId;
        private TreeListColumn tlcRemarks;
        private TreeListColumn tlcEnable;
        private RepositoryItemCheckEdit rchkEnable;
        private TableLayoutPanel tableLayoutPanel1;
        private Button btnCancel;
        private Button btnOk;
        private Panel panel1;
        private Panel panel4;
        private Panel panel3;
        private GroupBox groupBox1;
        private Label lblOrderNO;
        private TextBox txtOrderNo;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmAssignServersForProject));
            this.tlcServerName = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.xtlServer = new DevExpress.XtraTreeList.TreeList();
            this.tlcServerId = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcRemarks = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.tlcEnable = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.rchkEnable = new DevExpress.XtraEditors.Repository.RepositoryItemCheckEdit();
            this.panel3 = new System.Windows.Forms.Panel();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblOrderNO = new System.Windows.Forms.Label();
            this.txtOrderNo = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOk = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.xtlServer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rchkEnable)).BeginInit();
            this.panel3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            //
            // tlcServerName
            //
            resources.ApplyResources(this.tlcServerName, "tlcServerName");
            this.tlcServerName.FieldName = "SERVER_DESC";
            this.tlcServerName.Name = "tlcServerName";
            this.tlcServerName.OptionsColumn.AllowEdit = false;
            this.tlcServerName.OptionsColumn.AllowFocus = false;
            this.tlcServerName.OptionsColumn.AllowMove = false;
            this.tlcServerName.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcServerName.OptionsColumn.ReadOnly = true;
            this.tlcServerName.OptionsColumn.ShowInCustomizationForm = false;
            //
            // panel2
            //
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Controls.Add(this.panel3);
            resources.ApplyResources(this.panel2, "panel2");
            this.panel2.Name = "panel2";
            //
            // panel4
            //
            this.panel4.Controls.Add(this.xtlServer);
            resources.ApplyResources(this.panel4, "panel4");
            this.panel4.Name = "panel4";
            //
            // xtlServer
            //
            this.xtlServer.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.tlcServerId,
            this.tlcServerName,
            this.tlcRemarks,
            this.tlcEnable});
            resources.ApplyResources(this.xtlServer, "xtlServer");
            this.xtlServer.Name = "xtlServer";
            this.xtlServer.OptionsMenu.EnableColumnMenu = false;
            this.xtlServer.OptionsMenu.EnableFooterMenu = false;
            this.xtlServer.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.xtlServer.OptionsSelection.MultiSelect = true;
            this.xtlServer.OptionsView.ShowRoot = false;
            this.xtlServer.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
            this.rchkEnable});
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
            // tlcRemarks
            //
            resources.ApplyResources(this.tlcRemarks, "tlcRemarks");
            this.tlcRemarks.FieldName = "REMARKS";
            this.tlcRemarks.Name = "tlcRemarks";
            this.tlcRemarks.OptionsColumn.AllowEdit = false;
            this.tlcRemarks.OptionsColumn.AllowFocus = false;
            this.tlcRemarks.OptionsColumn.AllowMove = false;
            this.tlcRemarks.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcRemarks.OptionsColumn.ReadOnly = true;
            this.tlcRemarks.OptionsColumn.ShowInCustomizationForm = false;
            //
            // tlcEnable
            //
            this.tlcEnable.ColumnEdit = this.rchkEnable;
            this.tlcEnable.FieldName = "ENABLED";
            this.tlcEnable.Name = "tlcEnable";
            this.tlcEnable.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcEnable.OptionsColumn.AllowSize = false;
            this.tlcEnable.OptionsColumn.FixedWidth = true;
            this.tlcEnable.OptionsColumn.ShowInCustomizationForm = false;
            resources.ApplyResources(this.tlcEnable, "tlcEnable");
            //
            // rchkEnable
            //
            resources.ApplyResources(this.rchkEnable, "rchkEnable");
            this.rchkEnable.Name = "rchkEnable";
            this.rchkEnable.ValueChecked = 1;
            this.rchkEnable.ValueUnchecked = 0;
            //
            // panel3
            //
            this.panel3.Controls.Add(this.groupBox1);
            resources.ApplyResources(this.panel3, "panel3");
            this.panel3.Name = "panel3";
            //
            // groupBox1
            //
            this.groupBox1.Controls.Add(this.lblOrderNO);
            this.groupBox1.Controls.Add(this.txtOrderNo);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            //
            // lblOrderNO
            //
            resources.ApplyResources(this.lblOrderNO, "lblOrderNO");
            this.lblOrderNO.ForeColor = System.Drawing.SystemColors.ControlText;
            this.lblOrderNO.Name = "lblOrderNO";
            //
            // txtOrderNo
            //
            resources.ApplyResources(this.txtOrderNo, "txtOrderNo");
            this.txtOrderNo.Name = "txtOrderNo";
            this.txtOrderNo.ReadOnly = true;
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
            // panel1
            //
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            //
            // frmAssignServersForProject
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
            this.Name = "frmAssignServersForProject";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.frmAssignServersForProject_Load);
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.xtlServer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rchkEnable)).EndInit();
            this.panel3.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
