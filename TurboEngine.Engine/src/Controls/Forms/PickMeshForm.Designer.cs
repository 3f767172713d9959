using TurboEngine.Engine.Properties;
namespace TurboEngine.Engine.Controls.Forms
{
    partial class PickMeshForm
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
            this.meshesListView = new System.Windows.Forms.ListView();
            this.meshNameColumnHeader = new System.Windows.Forms.ColumnHeader();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // meshesListView
            // 
            this.meshesListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.meshesListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.meshNameColumnHeader});
            this.meshesListView.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.meshesListView.FullRowSelect = true;
            this.meshesListView.Location = new System.Drawing.Point(3, 4);
            this.meshesListView.Name = "meshesListView";
            this.meshesListView.ShowGroups = false;
            this.meshesListView.Size = new System.Drawing.Size(319, 252);
            this.meshesListView.TabIndex = 0;
            this.meshesListView.UseCompatibleStateImageBehavior = false;
            this.meshesListView.View = System.Windows.Forms.View.List;
            this.meshesListView.SelectedIndexChanged += new System.EventHandler(this.meshesListView_SelectedIndexChanged);
            this.meshesListView.DoubleClick += new System.EventHandler(this.meshesListView_DoubleClick);
            // 
            // meshNameColumnHeader
            // 
            this.meshNameColumnHeader.Text = "Mesh Name";
            this.meshNameColumnHeader.Width = 500;
            // 
            // okButton
            // 
            this.okButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Image = Resources.ok;
            this.okButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.okButton.Location = new System.Drawing.Point(135, 259);
            this.okButton.Name = "okButton";
            this.okButton.Padding = new System.Windows.Forms.Padding(26, 0, 2, 0);
            this.okButton.Size = new System.Drawing.Size(92, 28);
            this.okButton.TabIndex = 1;
            this.okButton.Text = "OK";
            this.okButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Image = Resources.cancel;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.cancelButton.Location = new System.Drawing.Point(230, 259);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Padding = new System.Windows.Forms.Padding(14, 0, 2, 0);
            this.cancelButton.Size = new System.Drawing.Size(92, 28);
            this.cancelButton.TabIndex = 2;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // PickMeshForm
            // 
            this.AcceptButton = this.okButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelButton;
            this.ClientSize = new System.Drawing.Size(325, 290);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.meshesListView);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PickMeshForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Pick Mesh...";
            this.ResumeLayout(false);
        }

        #endregion

        internal System.Windows.Forms.ListView meshesListView;
        private System.Windows.Forms.ColumnHeader meshNameColumnHeader;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
    }
}
