namespace ILSWAPmanager
{
    partial class MainForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.listViewRecords = new System.Windows.Forms.ListView();
            this.columnHeaderMacAddress = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderComplete = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderDescription = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLocationID = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLatitude = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderLongitude = new System.Windows.Forms.ColumnHeader();
            this.columnHeaderAltitude = new System.Windows.Forms.ColumnHeader();
            this.labelMacAddress = new System.Windows.Forms.Label();
            this.textBoxMacAddress = new System.Windows.Forms.TextBox();
            this.labelDescription = new System.Windows.Forms.Label();
            this.textBoxDescription = new System.Windows.Forms.TextBox();
            this.labelLocationID = new System.Windows.Forms.Label();
            this.textBoxLocationID = new System.Windows.Forms.TextBox();
            this.labelLatitude = new System.Windows.Forms.Label();
            this.textBoxLatitude = new System.Windows.Forms.TextBox();
            this.labelLongitude = new System.Windows.Forms.Label();
            this.textBoxLongitude = new System.Windows.Forms.TextBox();
            this.labelAltitude = new System.Windows.Forms.Label();
            this.textBoxAltitude = new System.Windows.Forms.TextBox();
            this.checkBoxComplete = new System.Windows.Forms.CheckBox();
            this.buttonAddUpdate = new System.Windows.Forms.Button();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewRecords
            // 
            this.listViewRecords.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.listViewRecords.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeaderMacAddress,
            this.columnHeaderComplete,
            this.columnHeaderDescription,
            this.columnHeaderLocationID,
            this.columnHeaderLatitude,
            this.columnHeaderLongitude,
            this.columnHeaderAltitude});
            this.listViewRecords.FullRowSelect = true;
            this.listViewRecords.HideSelection = false;
            this.listViewRecords.Location = new System.Drawing.Point(12, 12);
            this.listViewRecords.MultiSelect = false;
            this.listViewRecords.Name = "listViewRecords";
            this.listViewRecords.Size = new System.Drawing.Size(716, 240);
            this.listViewRecords.TabIndex = 0;
            this.listViewRecords.UseCompatibleStateImageBehavior = false;
            this.listViewRecords.View = System.Windows.Forms.View.Details;
            this.listViewRecords.SelectedIndexChanged += new System.EventHandler(this.listViewRecords_SelectedIndexChanged);
            // 
            // columnHeaderMacAddress
            // 
            this.columnHeaderMacAddress.Text = "MAC Address";
            this.columnHeaderMacAddress.Width = 120;
            // 
            // columnHeaderComplete
            // 
            this.columnHeaderComplete.Text = "Complete";
            this.columnHeaderComplete.Width = 60;
            // 
            // columnHeaderDescription
            // 
            this.columnHeaderDescription.Text = "Description";
            this.columnHeaderDescription.Width = 180;
            // 
            // columnHeaderLocationID
            // 
            this.columnHeaderLocationID.Text = "Location ID";
            this.columnHeaderLocationID.Width = 80;
            // 
            // columnHeaderLatitude
            // 
            this.columnHeaderLatitude.Text = "Latitude";
            this.columnHeaderLatitude.Width = 90;
            // 
            // columnHeaderLongitude
            // 
            this.columnHeaderLongitude.Text = "Longitude";
            this.columnHeaderLongitude.Width = 90;
            // 
            // columnHeaderAltitude
            // 
            this.columnHeaderAltitude.Text = "Altitude";
            this.columnHeaderAltitude.Width = 70;
            // 
            // labelMacAddress
            // 
            this.labelMacAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelMacAddress.AutoSize = true;
            this.labelMacAddress.Location = new System.Drawing.Point(12, 271);
            this.labelMacAddress.Name = "labelMacAddress";
            this.labelMacAddress.Size = new System.Drawing.Size(80, 13);
            this.labelMacAddress.TabIndex = 1;
            this.labelMacAddress.Text = "MAC Address:";
            // 
            // textBoxMacAddress
            // 
            this.textBoxMacAddress.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxMacAddress.Location = new System.Drawing.Point(100, 268);
            this.textBoxMacAddress.Name = "textBoxMacAddress";
            this.textBoxMacAddress.Size = new System.Drawing.Size(150, 20);
            this.textBoxMacAddress.TabIndex = 2;
            // 
            // labelDescription
            // 
            this.labelDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelDescription.AutoSize = true;
            this.labelDescription.Location = new System.Drawing.Point(12, 299);
            this.labelDescription.Name = "labelDescription";
            this.labelDescription.Size = new System.Drawing.Size(80, 13);
            this.labelDescription.TabIndex = 3;
            this.labelDescription.Text = "Description:";
            // 
            // textBoxDescription
            // 
            this.textBoxDescription.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxDescription.Location = new System.Drawing.Point(100, 296);
            this.textBoxDescription.Name = "textBoxDescription";
            this.textBoxDescription.Size = new System.Drawing.Size(250, 20);
            this.textBoxDescription.TabIndex = 4;
            // 
            // labelLocationID
            // 
            this.labelLocationID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelLocationID.AutoSize = true;
            this.labelLocationID.Location = new System.Drawing.Point(12, 327);
            this.labelLocationID.Name = "labelLocationID";
            this.labelLocationID.Size = new System.Drawing.Size(80, 13);
            this.labelLocationID.TabIndex = 5;
            this.labelLocationID.Text = "Location ID:";
            // 
            // textBoxLocationID
            // 
            this.textBoxLocationID.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxLocationID.Location = new System.Drawing.Point(100, 324);
            this.textBoxLocationID.Name = "textBoxLocationID";
            this.textBoxLocationID.Size = new System.Drawing.Size(150, 20);
            this.textBoxLocationID.TabIndex = 6;
            // 
            // labelLatitude
            // 
            this.labelLatitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelLatitude.AutoSize = true;
            this.labelLatitude.Location = new System.Drawing.Point(12, 355);
            this.labelLatitude.Name = "labelLatitude";
            this.labelLatitude.Size = new System.Drawing.Size(80, 13);
            this.labelLatitude.TabIndex = 7;
            this.labelLatitude.Text = "Latitude:";
            // 
            // textBoxLatitude
            // 
            this.textBoxLatitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxLatitude.Location = new System.Drawing.Point(100, 352);
            this.textBoxLatitude.Name = "textBoxLatitude";
            this.textBoxLatitude.Size = new System.Drawing.Size(150, 20);
            this.textBoxLatitude.TabIndex = 8;
            // 
            // labelLongitude
            // 
            this.labelLongitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelLongitude.AutoSize = true;
            this.labelLongitude.Location = new System.Drawing.Point(12, 383);
            this.labelLongitude.Name = "labelLongitude";
            this.labelLongitude.Size = new System.Drawing.Size(80, 13);
            this.labelLongitude.TabIndex = 9;
            this.labelLongitude.Text = "Longitude:";
            // 
            // textBoxLongitude
            // 
            this.textBoxLongitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxLongitude.Location = new System.Drawing.Point(100, 380);
            this.textBoxLongitude.Name = "textBoxLongitude";
            this.textBoxLongitude.Size = new System.Drawing.Size(150, 20);
            this.textBoxLongitude.TabIndex = 10;
            // 
            // labelAltitude
            // 
            this.labelAltitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelAltitude.AutoSize = true;
            this.labelAltitude.Location = new System.Drawing.Point(12, 411);
            this.labelAltitude.Name = "labelAltitude";
            this.labelAltitude.Size = new System.Drawing.Size(80, 13);
            this.labelAltitude.TabIndex = 11;
            this.labelAltitude.Text = "Altitude:";
            // 
            // textBoxAltitude
            // 
            this.textBoxAltitude.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.textBoxAltitude.Location = new System.Drawing.Point(100, 408);
            this.textBoxAltitude.Name = "textBoxAltitude";
            this.textBoxAltitude.Size = new System.Drawing.Size(150, 20);
            this.textBoxAltitude.TabIndex = 12;
            // 
            // checkBoxComplete
            // 
            this.checkBoxComplete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.checkBoxComplete.AutoSize = true;
            this.checkBoxComplete.Location = new System.Drawing.Point(270, 270);
            this.checkBoxComplete.Name = "checkBoxComplete";
            this.checkBoxComplete.Size = new System.Drawing.Size(70, 17);
            this.checkBoxComplete.TabIndex = 13;
            this.checkBoxComplete.Text = "Complete";
            this.checkBoxComplete.UseVisualStyleBackColor = true;
            // 
            // buttonAddUpdate
            // 
            this.buttonAddUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAddUpdate.Location = new System.Drawing.Point(628, 352);
            this.buttonAddUpdate.Name = "buttonAddUpdate";
            this.buttonAddUpdate.Size = new System.Drawing.Size(100, 28);
            this.buttonAddUpdate.TabIndex = 14;
            this.buttonAddUpdate.Text = "Add/Update";
            this.buttonAddUpdate.UseVisualStyleBackColor = true;
            this.buttonAddUpdate.Click += new System.EventHandler(this.buttonAddUpdate_Click);
            // 
            // buttonDelete
            // 
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonDelete.Location = new System.Drawing.Point(628, 386);
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Size = new System.Drawing.Size(100, 28);
            this.buttonDelete.TabIndex = 15;
            this.buttonDelete.Text = "Delete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonSave
            // 
            this.buttonSave.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonSave.Location = new System.Drawing.Point(628, 420);
            this.buttonSave.Name = "buttonSave";
            this.buttonSave.Size = new System.Drawing.Size(100, 28);
            this.buttonSave.TabIndex = 16;
            this.buttonSave.Text = "Save";
            this.buttonSave.UseVisualStyleBackColor = true;
            this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(740, 460);
            this.Controls.Add(this.buttonSave);
            this.Controls.Add(this.buttonDelete);
            this.Controls.Add(this.buttonAddUpdate);
            this.Controls.Add(this.checkBoxComplete);
            this.Controls.Add(this.textBoxAltitude);
            this.Controls.Add(this.labelAltitude);
            this.Controls.Add(this.textBoxLongitude);
            this.Controls.Add(this.labelLongitude);
            this.Controls.Add(this.textBoxLatitude);
            this.Controls.Add(this.labelLatitude);
            this.Controls.Add(this.textBoxLocationID);
            this.Controls.Add(this.labelLocationID);
            this.Controls.Add(this.textBoxDescription);
            this.Controls.Add(this.labelDescription);
            this.Controls.Add(this.textBoxMacAddress);
            this.Controls.Add(this.labelMacAddress);
            this.Controls.Add(this.listViewRecords);
            this.Name = "MainForm";
            this.Text = "ILS WAP Manager";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.ListView listViewRecords;
        private System.Windows.Forms.ColumnHeader columnHeaderMacAddress;
        private System.Windows.Forms.ColumnHeader columnHeaderComplete;
        private System.Windows.Forms.ColumnHeader columnHeaderDescription;
        private System.Windows.Forms.ColumnHeader columnHeaderLocationID;
        private System.Windows.Forms.ColumnHeader columnHeaderLatitude;
        private System.Windows.Forms.ColumnHeader columnHeaderLongitude;
        private System.Windows.Forms.ColumnHeader columnHeaderAltitude;
        private System.Windows.Forms.Label labelMacAddress;
        private System.Windows.Forms.TextBox textBoxMacAddress;
        private System.Windows.Forms.Label labelDescription;
        private System.Windows.Forms.TextBox textBoxDescription;
        private System.Windows.Forms.Label labelLocationID;
        private System.Windows.Forms.TextBox textBoxLocationID;
        private System.Windows.Forms.Label labelLatitude;
        private System.Windows.Forms.TextBox textBoxLatitude;
        private System.Windows.Forms.Label labelLongitude;
        private System.Windows.Forms.TextBox textBoxLongitude;
        private System.Windows.Forms.Label labelAltitude;
        private System.Windows.Forms.TextBox textBoxAltitude;
        private System.Windows.Forms.CheckBox checkBoxComplete;
        private System.Windows.Forms.Button buttonAddUpdate;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonSave;
    }
}
