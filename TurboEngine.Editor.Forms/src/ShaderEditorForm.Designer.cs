namespace TurboEngine.Editor.Forms
{
                partial class ShaderEditorForm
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
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern1 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern2 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern3 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern4 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern5 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern6 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern7 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern8 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern9 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern10 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern11 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern12 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern13 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern14 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern15 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern16 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern17 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern18 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern19 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern20 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern21 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern22 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern23 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern24 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern25 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern26 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern27 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern28 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern29 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern30 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern31 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern32 = new Cyvalio.Script.Utils.ScriptPattern();
                                                Cyvalio.Script.Utils.ScriptPattern scriptPattern33 = new Cyvalio.Script.Utils.ScriptPattern();
                                                this.hlslScriptEdit = new Cyvalio.Script.Controls.ScriptEdit();
                                                this.SuspendLayout();
                                    // 
                                    // hlslScriptEdit
                                    // 
                                                this.hlslScriptEdit.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                                                                                                                    | System.Windows.Forms.AnchorStyles.Left)
                                                                                                                    | System.Windows.Forms.AnchorStyles.Right)));
                                                this.hlslScriptEdit.Font = new System.Drawing.Font("Courier New", 11F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
                                                this.hlslScriptEdit.Location = new System.Drawing.Point(4, 28);
                                                this.hlslScriptEdit.Name = "hlslScriptEdit";
                                                this.hlslScriptEdit.Padding = new System.Windows.Forms.Padding(1);
                                                scriptPattern1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
                                                scriptPattern1.Pattern = "\\/\\/[^\\r\\n]*";
                                                scriptPattern2.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
                                                scriptPattern2.Pattern = "\\/\\*.*?\\*\\/";
                                                scriptPattern3.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern3.Pattern = "[\\r|^|\\s|\\;](float)\\s";
                                                scriptPattern4.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern4.Pattern = "[\\r|^|\\s|\\;](float2)\\s";
                                                scriptPattern5.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern5.Pattern = "[\\r|^|\\s|\\;](float3)\\s";
                                                scriptPattern6.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern6.Pattern = "[\\r|^|\\s|\\;](float4)\\s";
                                                scriptPattern7.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern7.Pattern = "[\\r|^|\\s|\\;](bool)\\s";
                                                scriptPattern8.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern8.Pattern = "[\\r|^|\\s|\\;](int)\\s";
                                                scriptPattern9.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern9.Pattern = "[\\r|^|\\s|\\;](uint)\\s";
                                                scriptPattern10.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern10.Pattern = "[\\r|^|\\s|\\;](half)\\s";
                                                scriptPattern11.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern11.Pattern = "[\\r|^|\\s|\\;](double)\\s";
                                                scriptPattern12.ForeColor = System.Drawing.Color.Blue;
                                                scriptPattern12.Pattern = "[\\r|^|\\s|\\;](float4x4)\\s";
                                                scriptPattern13.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern13.Pattern = "[\\s|\\:](WORLD)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern14.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern14.Pattern = "[\\s|\\:](VIEW)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern15.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern15.Pattern = "[\\s|\\:](WORLDVIEW)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern16.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern16.Pattern = "[\\s|\\:](PROJECTION)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern17.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern17.Pattern = "[\\s|\\:](COLOR)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern18.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern18.Pattern = "[\\s|\\:](COLOR0)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern19.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern19.Pattern = "[\\s|\\:](COLOR1)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern20.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern20.Pattern = "[\\s|\\:](COLOR2)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern21.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern21.Pattern = "[\\s|\\:](COLOR3)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern22.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern22.Pattern = "[\\s|\\:](LINEAR)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern23.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern23.Pattern = "[\\s|\\:](POSITION)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern24.BackColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern24.ForeColor = System.Drawing.Color.Black;
                                                scriptPattern24.Pattern = "[\\s|\\:](NORMAL)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern25.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern25.Pattern = "[\\s|\\:](TEXCOORD0)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern26.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern26.Pattern = "[\\s|\\:](TEXCOORD1)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern27.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern27.Pattern = "[\\s|\\:](TEXCOORD2)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern28.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern28.Pattern = "[\\s|\\:](TEXCOORD3)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern29.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern29.Pattern = "[\\s|\\:](TEXCOORD4)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern30.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern30.Pattern = "[\\s|\\:](TEXCOORD5)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern31.ForeColor = System.Drawing.Color.Fuchsia;
                                                scriptPattern31.Pattern = "[\\s|\\:](TEXCOORD6)[\\s|\\;|$|\\r|\\/]";
                                                scriptPattern32.ForeColor = System.Drawing.Color.Teal;
                                                scriptPattern32.Pattern = "[\\s|^|\\=](abs)[\\s|\\(]+";
                                                scriptPattern33.ForeColor = System.Drawing.Color.Teal;
                                                scriptPattern33.Pattern = "[\\s|^|\\=](acos)[\\s|\\(]+";
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern1);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern2);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern3);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern4);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern5);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern6);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern7);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern8);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern9);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern10);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern11);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern12);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern13);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern14);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern15);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern16);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern17);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern18);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern19);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern20);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern21);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern22);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern23);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern24);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern25);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern26);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern27);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern28);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern29);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern30);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern31);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern32);
                                                this.hlslScriptEdit.ScriptPatterns.Add(scriptPattern33);
                                                this.hlslScriptEdit.Size = new System.Drawing.Size(707, 707);
                                                this.hlslScriptEdit.TabIndex = 0;
                                                this.hlslScriptEdit.Text = "bla";
                                                this.hlslScriptEdit.TextPadding = new System.Windows.Forms.Padding(2);
                                    // 
                                    // ShaderEditorForm
                                    // 
                                                this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
                                                this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
                                                this.ClientSize = new System.Drawing.Size(715, 739);
                                                this.Controls.Add(this.hlslScriptEdit);
                                                this.Name = "ShaderEditorForm";
                                                this.ShowInTaskbar = false;
                                                this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
                                                this.Text = "Shader Editor";
                                                this.ResumeLayout(false);

                                }

                                #endregion

                                private Cyvalio.Script.Controls.ScriptEdit hlslScriptEdit;
                }
}
