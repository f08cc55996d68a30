namespace iHelp
{
    partial class frmBeaconList {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox GrpDetected;
        private System.Windows.Forms.ContextMenuStrip RightClickOpts;
        private System.Windows.Forms.ToolStripMenuItem Details;
        private System.Windows.Forms.ToolStripMenuItem Configure;
        private System.Windows.Forms.ToolStripMenuItem Blink;
        private System.Windows.Forms.ToolStripMenuItem MultiUpdate;
        private System.Windows.Forms.ToolStripMenuItem AddByIP;
        private System.Windows.Forms.ToolStripMenuItem RefreshList;
        private System.Windows.Forms.ToolStripMenuItem WFConnect;
        private System.Windows.Forms.ToolStripMenuItem MACFileSave;
        private System.Windows.Forms.ToolStripMenuItem UpdateAll;
        private System.Windows.Forms.Label BeaconLabel;
        private System.Windows.Forms.Timer tmrExpirer;
        private System.Windows.Forms.Button AbtBtn;
        private BeaconListView listViewBox;
        private System.Windows.Forms.ToolStripMenuItem Format;
        private System.Windows.Forms.ToolStripMenuItem UpdateFirmware;
        private System.Windows.Forms.ToolStripMenuItem SetBranding;
        private System.Windows.Forms.CheckBox ckbExpire;
        private BrightIdeasSoftware.OLVColumn colIcon;
        private BrightIdeasSoftware.OLVColumn colModel;
        private BrightIdeasSoftware.OLVColumn colIPAddress;
        private BrightIdeasSoftware.OLVColumn colMac;
        private BrightIdeasSoftware.OLVColumn colSerialNumber;
        private BrightIdeasSoftware.OLVColumn colUnitAddress;
        private System.Windows.Forms.Button btnRefresh;

        #region Windows Form Designer generated code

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

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            GrpDetected = new System.Windows.Forms.GroupBox();
            btnRefresh = new System.Windows.Forms.Button();
            ckbExpire = new System.Windows.Forms.CheckBox();
            listViewBox = new BeaconListView();
            colSerialNumber = new BrightIdeasSoftware.OLVColumn();
            colIcon = new BrightIdeasSoftware.OLVColumn();
            colUnitAddress = new BrightIdeasSoftware.OLVColumn();
            colModel = new BrightIdeasSoftware.OLVColumn();
            colIPAddress = new BrightIdeasSoftware.OLVColumn();
            colMac = new BrightIdeasSoftware.OLVColumn();
            RightClickOpts = new System.Windows.Forms.ContextMenuStrip(components);
            MultiUpdate = new System.Windows.Forms.ToolStripMenuItem();
            Details = new System.Windows.Forms.ToolStripMenuItem();
            Configure = new System.Windows.Forms.ToolStripMenuItem();
            WFConnect = new System.Windows.Forms.ToolStripMenuItem();
            UpdateFirmware = new System.Windows.Forms.ToolStripMenuItem();
            Format = new System.Windows.Forms.ToolStripMenuItem();
            Blink = new System.Windows.Forms.ToolStripMenuItem();
            SetBranding = new System.Windows.Forms.ToolStripMenuItem();
            RefreshList = new System.Windows.Forms.ToolStripMenuItem();
            AddByIP = new System.Windows.Forms.ToolStripMenuItem();
            UpdateAll = new System.Windows.Forms.ToolStripMenuItem();
            MACFileSave = new System.Windows.Forms.ToolStripMenuItem();
            BeaconLabel = new System.Windows.Forms.Label();
            tmrExpirer = new System.Windows.Forms.Timer(components);
            AbtBtn = new System.Windows.Forms.Button();
            GrpDetected.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)listViewBox).BeginInit();
            RightClickOpts.SuspendLayout();
            SuspendLayout();
            // 
            // GrpDetected
            // 
            GrpDetected.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            GrpDetected.Controls.Add(btnRefresh);
            GrpDetected.Controls.Add(ckbExpire);
            GrpDetected.Controls.Add(listViewBox);
            GrpDetected.Location = new System.Drawing.Point(16, 15);
            GrpDetected.Margin = new System.Windows.Forms.Padding(4);
            GrpDetected.Name = "GrpDetected";
            GrpDetected.Padding = new System.Windows.Forms.Padding(4);
            GrpDetected.Size = new System.Drawing.Size(527, 489);
            GrpDetected.TabIndex = 6;
            GrpDetected.TabStop = false;
            GrpDetected.Text = "Detected Units";
            // 
            // btnRefresh
            // 
            btnRefresh.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            btnRefresh.Location = new System.Drawing.Point(443, 457);
            btnRefresh.Name = "btnRefresh";
            btnRefresh.Size = new System.Drawing.Size(75, 30);
            btnRefresh.TabIndex = 11;
            btnRefresh.Text = "Refresh";
            btnRefresh.UseVisualStyleBackColor = true;
            btnRefresh.Click += btnRefresh_Click;
            // 
            // ckbExpire
            // 
            ckbExpire.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            ckbExpire.AutoSize = true;
            ckbExpire.Checked = true;
            ckbExpire.CheckState = System.Windows.Forms.CheckState.Checked;
            ckbExpire.Location = new System.Drawing.Point(329, 463);
            ckbExpire.Name = "ckbExpire";
            ckbExpire.Size = new System.Drawing.Size(108, 21);
            ckbExpire.TabIndex = 10;
            ckbExpire.Text = "Auto refresh";
            ckbExpire.UseVisualStyleBackColor = true;
            // 
            // listViewBox
            // 
            listViewBox.AllColumns.Add(colSerialNumber);
            listViewBox.AllColumns.Add(colIcon);
            listViewBox.AllColumns.Add(colUnitAddress);
            listViewBox.AllColumns.Add(colModel);
            listViewBox.AllColumns.Add(colIPAddress);
            listViewBox.AllColumns.Add(colMac);
            listViewBox.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            listViewBox.CellEditUseWholeCell = false;
            listViewBox.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { colSerialNumber, colIcon, colUnitAddress, colModel, colIPAddress, colMac });
            listViewBox.Cursor = System.Windows.Forms.Cursors.Default;
            listViewBox.FullRowSelect = true;
            listViewBox.HasCollapsibleGroups = false;
            listViewBox.LabelWrap = false;
            listViewBox.Location = new System.Drawing.Point(8, 23);
            listViewBox.Margin = new System.Windows.Forms.Padding(4);
            listViewBox.Name = "listViewBox";
            listViewBox.ShowItemToolTips = true;
            listViewBox.Size = new System.Drawing.Size(510, 431);
            listViewBox.Sorting = System.Windows.Forms.SortOrder.Ascending;
            listViewBox.TabIndex = 9;
            listViewBox.UseCompatibleStateImageBehavior = false;
            listViewBox.View = System.Windows.Forms.View.Details;
            listViewBox.MouseDoubleClick += listViewBox_MouseDoubleClick;
            listViewBox.MouseUp += listViewBox_MouseUp;
            // 
            // colSerialNumber
            // 
            colSerialNumber.AspectName = "SerialNumber";
            colSerialNumber.IsVisible = false;
            colSerialNumber.Width = 0;
            // 
            // colIcon
            // 
            colIcon.AspectName = "";
            colIcon.Text = "";
            colIcon.Width = 20;
            // 
            // colUnitAddress
            // 
            colUnitAddress.AspectName = "UnitAddress";
            colUnitAddress.Text = "";
            colUnitAddress.Width = 20;
            // 
            // colModel
            // 
            colModel.AspectName = "Model";
            colModel.Text = "Model";
            colModel.Width = 140;
            // 
            // colIPAddress
            // 
            colIPAddress.AspectName = "Address";
            colIPAddress.Text = "IP Address";
            colIPAddress.Width = 100;
            // 
            // colMac
            // 
            colMac.AspectName = "Mac";
            colMac.Text = "MAC Address";
            colMac.Width = 100;
            // 
            // RightClickOpts
            // 
            RightClickOpts.ImageScalingSize = new System.Drawing.Size(20, 20);
            RightClickOpts.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { MultiUpdate, Details, Configure, WFConnect, UpdateFirmware, Format, Blink, SetBranding, RefreshList, AddByIP, UpdateAll, MACFileSave });
            RightClickOpts.Name = "RightClickOpts";
            RightClickOpts.Size = new System.Drawing.Size(249, 268);
            // 
            // MultiUpdate
            // 
            MultiUpdate.Name = "MultiUpdate";
            MultiUpdate.Size = new System.Drawing.Size(248, 24);
            MultiUpdate.Text = "Update Firmware";
            MultiUpdate.Click += MultiUpdate_Click;
            // 
            // Details
            // 
            Details.Name = "Details";
            Details.Size = new System.Drawing.Size(248, 24);
            Details.Text = "Details";
            Details.Click += Details_Click;
            // 
            // Configure
            // 
            Configure.Name = "Configure";
            Configure.Size = new System.Drawing.Size(248, 24);
            Configure.Text = "Configure";
            Configure.Click += Configure_Click;
            // 
            // WFConnect
            // 
            WFConnect.Name = "WFConnect";
            WFConnect.Size = new System.Drawing.Size(248, 24);
            WFConnect.Text = "Change Wireless Settings";
            WFConnect.Click += WFConnect_Click;
            // 
            // UpdateFirmware
            // 
            UpdateFirmware.Name = "UpdateFirmware";
            UpdateFirmware.Size = new System.Drawing.Size(248, 24);
            UpdateFirmware.Text = "Update";
            UpdateFirmware.Click += UpdateFirmware_Click;
            // 
            // Format
            // 
            Format.Name = "Format";
            Format.Size = new System.Drawing.Size(248, 24);
            Format.Text = "Format File System";
            Format.Click += Format_Click;
            // 
            // Blink
            // 
            Blink.Name = "Blink";
            Blink.Size = new System.Drawing.Size(248, 24);
            Blink.Text = "Blink LED";
            Blink.Click += Blink_Click;
            // 
            // SetBranding
            // 
            SetBranding.Name = "SetBranding";
            SetBranding.Size = new System.Drawing.Size(248, 24);
            SetBranding.Text = "Set Firmware Branding";
            SetBranding.Click += SetBranding_Click;
            // 
            // RefreshList
            // 
            RefreshList.Name = "RefreshList";
            RefreshList.Size = new System.Drawing.Size(248, 24);
            RefreshList.Text = "Refresh List";
            RefreshList.Click += Refresh_Click;
            // 
            // AddByIP
            // 
            AddByIP.Name = "AddByIP";
            AddByIP.Size = new System.Drawing.Size(248, 24);
            AddByIP.Text = "Add Device by IP Address";
            AddByIP.Click += AddByIP_Click;
            // 
            // UpdateAll
            // 
            UpdateAll.Name = "UpdateAll";
            UpdateAll.Size = new System.Drawing.Size(248, 24);
            UpdateAll.Text = "Update All Devices";
            UpdateAll.Click += UpdateAll_Click;
            // 
            // MACFileSave
            // 
            MACFileSave.Name = "MACFileSave";
            MACFileSave.Size = new System.Drawing.Size(259, 26);
            MACFileSave.Text = "Export MAC Address File";
            MACFileSave.Click += MACFileSave_Click;
            // 
            // BeaconLabel
            // 
            BeaconLabel.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left;
            BeaconLabel.AutoSize = true;
            BeaconLabel.Location = new System.Drawing.Point(12, 524);
            BeaconLabel.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            BeaconLabel.Name = "BeaconLabel";
            BeaconLabel.Size = new System.Drawing.Size(0, 17);
            BeaconLabel.TabIndex = 7;
            // 
            // tmrExpirer
            // 
            tmrExpirer.Enabled = true;
            tmrExpirer.Interval = 5000;
            tmrExpirer.Tick += tmrExpirer_Tick;
            // 
            // AbtBtn
            // 
            AbtBtn.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right;
            AbtBtn.Location = new System.Drawing.Point(434, 509);
            AbtBtn.Margin = new System.Windows.Forms.Padding(4);
            AbtBtn.Name = "AbtBtn";
            AbtBtn.Size = new System.Drawing.Size(100, 28);
            AbtBtn.TabIndex = 8;
            AbtBtn.Text = "About";
            AbtBtn.Click += AbtBtn_Click;
            // 
            // frmBeaconList
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(559, 541);
            Controls.Add(AbtBtn);
            Controls.Add(GrpDetected);
            Controls.Add(BeaconLabel);
            Margin = new System.Windows.Forms.Padding(4);
            MinimumSize = new System.Drawing.Size(420, 330);
            Name = "frmBeaconList";
            Load += frmBeaconList_Load;
            GrpDetected.ResumeLayout(false);
            GrpDetected.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)listViewBox).EndInit();
            RightClickOpts.ResumeLayout(false);
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
