namespace TurboEngine.Engine.Controls
{
    partial class TransformEditUserControl
    {
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.translationVectorEditControl = new TurboEngine.Engine.Controls.VectorEditControl();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rotationVectorEditControl = new TurboEngine.Engine.Controls.VectorEditControl();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.scaleVectorEditControl = new TurboEngine.Engine.Controls.VectorEditControl();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.translationVectorEditControl);
            this.groupBox1.Location = new System.Drawing.Point(2, 1);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(98, 140);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Translation";
            // 
            // translationVectorEditControl
            // 
            this.translationVectorEditControl.BackColor = System.Drawing.Color.LightGray;
            this.translationVectorEditControl.EditVector = new Microsoft.Xna.Framework.Vector3(0f, 0f, 0f);
            this.translationVectorEditControl.Location = new System.Drawing.Point(4, 13);
            this.translationVectorEditControl.Name = "translationVectorEditControl";
            this.translationVectorEditControl.Size = new System.Drawing.Size(90, 122);
            this.translationVectorEditControl.TabIndex = 0;
            this.translationVectorEditControl.Vertical = true;
            this.translationVectorEditControl.ValueChanged += new System.EventHandler(this.translationVectorEditControl_ValueChanged);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rotationVectorEditControl);
            this.groupBox2.Location = new System.Drawing.Point(101, 1);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(98, 140);
            this.groupBox2.TabIndex = 1;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Rotation";
            // 
            // rotationVectorEditControl
            // 
            this.rotationVectorEditControl.BackColor = System.Drawing.Color.LightGray;
            this.rotationVectorEditControl.EditVector = new Microsoft.Xna.Framework.Vector3(0f, 0f, 0f);
            this.rotationVectorEditControl.Location = new System.Drawing.Point(4, 13);
            this.rotationVectorEditControl.Name = "rotationVectorEditControl";
            this.rotationVectorEditControl.Size = new System.Drawing.Size(90, 122);
            this.rotationVectorEditControl.TabIndex = 0;
            this.rotationVectorEditControl.Vertical = true;
            this.rotationVectorEditControl.ValueChanged += new System.EventHandler(this.rotationVectorEditControl_ValueChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.scaleVectorEditControl);
            this.groupBox3.Location = new System.Drawing.Point(201, 1);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(98, 140);
            this.groupBox3.TabIndex = 2;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Scale";
            // 
            // scaleVectorEditControl
            // 
            this.scaleVectorEditControl.BackColor = System.Drawing.Color.LightGray;
            this.scaleVectorEditControl.EditVector = new Microsoft.Xna.Framework.Vector3(0f, 0f, 0f);
            this.scaleVectorEditControl.Location = new System.Drawing.Point(4, 13);
            this.scaleVectorEditControl.Name = "scaleVectorEditControl";
            this.scaleVectorEditControl.Size = new System.Drawing.Size(90, 122);
            this.scaleVectorEditControl.TabIndex = 0;
            this.scaleVectorEditControl.Vertical = true;
            this.scaleVectorEditControl.ValueChanged += new System.EventHandler(this.scaleVectorEditControl_ValueChanged);
            // 
            // TransformEditUserControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "TransformEditUserControl";
            this.Size = new System.Drawing.Size(301, 142);
            this.groupBox1.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private VectorEditControl translationVectorEditControl;
        private System.Windows.Forms.GroupBox groupBox2;
        private VectorEditControl rotationVectorEditControl;
        private System.Windows.Forms.GroupBox groupBox3;
        private VectorEditControl scaleVectorEditControl;
    }
}
