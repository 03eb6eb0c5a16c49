/*
 * Shows the serial number and request code each split into four read-only groups of four
 * characters, with buttons to copy either one whole and to paste an activation code into a free
 * text field. Validating only hands the typed code to Program.Active. The calling code checks it
 * once ShowDialog returns OK. Program.Request and Program.Serial must already hold 16-character
 * strings before the form is built.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CvsActivation
{
    public class Activation : Form
    {
        #region Controls
        private System.ComponentModel.IContainer components;
        private GroupBox grpText;
        private Label lblDescr;
        private Button cmdReq;
        private Button cmdSerial;
        private TextBox txtReq4;
        private TextBox txtSerial4;
        private TextBox txtReq3;
        private TextBox txtSerial3;
        private TextBox txtReq2;
        private TextBox txtSerial2;
        private TextBox txtReq1;
        private Label lblReq;
        private TextBox txtSerial1;
        private Label lblSerial;
        private Button cmdDef;
        private TextBox txtDef1;
        private Button cmdValid;
        private Button cmdCancel;
        private GroupBox groupBoxSerieRequette;
        private GroupBox groupBoxActivation;
        #endregion

        // Initialisation
        public Activation()
        {
            InitializeComponent();

            // Split needs at least 16 characters in each value, or Substring throws. Characters
            // past the sixteenth are never shown.
            string[] request = Split(Program.Request);
            string[] serial = Split(Program.Serial);

            txtReq1.Text = request[0];
            txtReq2.Text = request[1];
            txtReq3.Text = request[2];
            txtReq4.Text = request[3];

            txtSerial1.Text = serial[0];
            txtSerial2.Text = serial[1];
            txtSerial3.Text = serial[2];
            txtSerial4.Text = serial[3];
        }

        private string[] Split(string s)
        {
            // "0123456789ABCDEF" gives "0123", "4567", "89AB" and "CDEF".
            return new string[4] {s.Substring(0, 4), s.Substring(4, 4),
                                    s.Substring(8, 4), s.Substring(12, 4)};
        }

        private void cmdSerial_Click(object sender, EventArgs e)
        {
            // Joins the four groups back into the original 16-character serial.
            Clipboard.SetText(txtSerial1.Text + txtSerial2.Text + txtSerial3.Text + txtSerial4.Text);
        }

        private void cmdReq_Click(object sender, EventArgs e)
        {
            Clipboard.SetText(txtReq1.Text + txtReq2.Text + txtReq3.Text + txtReq4.Text);
        }

        private void cmdDef_Click(object sender, EventArgs e)
        {
            // Replaces anything already typed with the whole clipboard text, untrimmed.
            txtDef1.Text = Clipboard.GetText();
        }

        private void cmdValid_Click(object sender, EventArgs e)
        {
            // This handler runs before the dialog closes with OK, so the code is already stored
            // when the caller calls Control.
            Program.Active = txtDef1.Text;
        }

        #region Disposer

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Icomposant Designer generated code

        /// <summary>
        /// The ControlBox is hidden, so the dialog can only close with cmdValid or cmdCancel, which
        /// return OK or Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Activation));
            this.grpText = new System.Windows.Forms.GroupBox();
            this.lblDescr = new System.Windows.Forms.Label();
            this.txtReq4 = new System.Windows.Forms.TextBox();
            this.txtSerial4 = new System.Windows.Forms.TextBox();
            this.txtReq3 = new System.Windows.Forms.TextBox();
            this.txtSerial3 = new System.Windows.Forms.TextBox();
            this.txtReq2 = new System.Windows.Forms.TextBox();
            this.txtSerial2 = new System.Windows.Forms.TextBox();
            this.txtReq1 = new System.Windows.Forms.TextBox();
            this.lblReq = new System.Windows.Forms.Label();
            this.txtSerial1 = new System.Windows.Forms.TextBox();
            this.lblSerial = new System.Windows.Forms.Label();
            this.txtDef1 = new System.Windows.Forms.TextBox();
            this.cmdValid = new System.Windows.Forms.Button();
            this.cmdCancel = new System.Windows.Forms.Button();
            this.cmdDef = new System.Windows.Forms.Button();
            this.cmdReq = new System.Windows.Forms.Button();
            this.cmdSerial = new System.Windows.Forms.Button();
            this.groupBoxSerieRequette = new System.Windows.Forms.GroupBox();
            this.groupBoxActivation = new System.Windows.Forms.GroupBox();
            this.grpText.SuspendLayout();
            this.groupBoxSerieRequette.SuspendLayout();
            this.groupBoxActivation.SuspendLayout();
            this.SuspendLayout();
            // 
            // grpText
            // 
            this.grpText.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpText.Controls.Add(this.lblDescr);
            this.grpText.Location = new System.Drawing.Point(12, 12);
            this.grpText.Name = "grpText";
            this.grpText.Size = new System.Drawing.Size(380, 108);
            this.grpText.TabIndex = 0;
            this.grpText.TabStop = false;
            // 
            // lblDescr
            // 
            this.lblDescr.AutoSize = true;
            this.lblDescr.Location = new System.Drawing.Point(6, 16);
            this.lblDescr.Name = "lblDescr";
            this.lblDescr.Size = new System.Drawing.Size(354, 78);
            this.lblDescr.TabIndex = 0;
            this.lblDescr.Text = resources.GetString("lblDescr.Text");
            // 
            // txtReq4
            // 
            this.txtReq4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReq4.Location = new System.Drawing.Point(284, 42);
            this.txtReq4.Name = "txtReq4";
            this.txtReq4.ReadOnly = true;
            this.txtReq4.Size = new System.Drawing.Size(50, 20);
            this.txtReq4.TabIndex = 23;
            this.txtReq4.TabStop = false;
            this.txtReq4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtSerial4
            // 
            this.txtSerial4.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSerial4.Location = new System.Drawing.Point(284, 12);
            this.txtSerial4.Name = "txtSerial4";
            this.txtSerial4.ReadOnly = true;
            this.txtSerial4.Size = new System.Drawing.Size(50, 20);
            this.txtSerial4.TabIndex = 22;
            this.txtSerial4.TabStop = false;
            this.txtSerial4.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtReq3
            // 
            this.txtReq3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReq3.Location = new System.Drawing.Point(228, 42);
            this.txtReq3.Name = "txtReq3";
            this.txtReq3.ReadOnly = true;
            this.txtReq3.Size = new System.Drawing.Size(50, 20);
            this.txtReq3.TabIndex = 21;
            this.txtReq3.TabStop = false;
            this.txtReq3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtSerial3
            // 
            this.txtSerial3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSerial3.Location = new System.Drawing.Point(228, 12);
            this.txtSerial3.Name = "txtSerial3";
            this.txtSerial3.ReadOnly = true;
            this.txtSerial3.Size = new System.Drawing.Size(50, 20);
            this.txtSerial3.TabIndex = 20;
            this.txtSerial3.TabStop = false;
            this.txtSerial3.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtReq2
            // 
            this.txtReq2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReq2.Location = new System.Drawing.Point(172, 42);
            this.txtReq2.Name = "txtReq2";
            this.txtReq2.ReadOnly = true;
            this.txtReq2.Size = new System.Drawing.Size(50, 20);
            this.txtReq2.TabIndex = 19;
            this.txtReq2.TabStop = false;
            this.txtReq2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtSerial2
            // 
            this.txtSerial2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSerial2.Location = new System.Drawing.Point(172, 12);
            this.txtSerial2.Name = "txtSerial2";
            this.txtSerial2.ReadOnly = true;
            this.txtSerial2.Size = new System.Drawing.Size(50, 20);
            this.txtSerial2.TabIndex = 18;
            this.txtSerial2.TabStop = false;
            this.txtSerial2.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // txtReq1
            // 
            this.txtReq1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtReq1.Location = new System.Drawing.Point(116, 42);
            this.txtReq1.Name = "txtReq1";
            this.txtReq1.ReadOnly = true;
            this.txtReq1.Size = new System.Drawing.Size(50, 20);
            this.txtReq1.TabIndex = 17;
            this.txtReq1.TabStop = false;
            this.txtReq1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblReq
            // 
            this.lblReq.AutoSize = true;
            this.lblReq.Location = new System.Drawing.Point(6, 46);
            this.lblReq.Name = "lblReq";
            this.lblReq.Size = new System.Drawing.Size(86, 13);
            this.lblReq.TabIndex = 16;
            this.lblReq.Text = "Code de requete";
            // 
            // txtSerial1
            // 
            this.txtSerial1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSerial1.Location = new System.Drawing.Point(116, 12);
            this.txtSerial1.Name = "txtSerial1";
            this.txtSerial1.ReadOnly = true;
            this.txtSerial1.Size = new System.Drawing.Size(50, 20);
            this.txtSerial1.TabIndex = 15;
            this.txtSerial1.TabStop = false;
            this.txtSerial1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // lblSerial
            // 
            this.lblSerial.AutoSize = true;
            this.lblSerial.Location = new System.Drawing.Point(6, 16);
            this.lblSerial.Name = "lblSerial";
            this.lblSerial.Size = new System.Drawing.Size(64, 13);
            this.lblSerial.TabIndex = 14;
            this.lblSerial.Text = "No. de série";
            // 
            // txtDef1
            // 
            this.txtDef1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtDef1.Location = new System.Drawing.Point(116, 21);
            this.txtDef1.Name = "txtDef1";
            this.txtDef1.Size = new System.Drawing.Size(218, 20);
            this.txtDef1.TabIndex = 3;
            this.txtDef1.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            // 
            // cmdValid
            // 
            this.cmdValid.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cmdValid.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.cmdValid.Location = new System.Drawing.Point(111, 276);
            this.cmdValid.Name = "cmdValid";
            this.cmdValid.Size = new System.Drawing.Size(75, 23);
            this.cmdValid.TabIndex = 1;
            this.cmdValid.Text = "Valider";
            this.cmdValid.UseVisualStyleBackColor = true;
            this.cmdValid.Click += new System.EventHandler(this.cmdValid_Click);
            // 
            // cmdCancel
            // 
            this.cmdCancel.Anchor = System.Windows.Forms.AnchorStyles.Bottom;
            this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cmdCancel.Location = new System.Drawing.Point(218, 276);
            this.cmdCancel.Name = "cmdCancel";
            this.cmdCancel.Size = new System.Drawing.Size(75, 23);
            this.cmdCancel.TabIndex = 2;
            this.cmdCancel.Text = "Annuler";
            this.cmdCancel.UseVisualStyleBackColor = true;
            // 
            // cmdDef
            // 
            this.cmdDef.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdDef.Image = global::CvsActivation.Properties.Resources.Paste;
            this.cmdDef.Location = new System.Drawing.Point(351, 19);
            this.cmdDef.Name = "cmdDef";
            this.cmdDef.Size = new System.Drawing.Size(23, 23);
            this.cmdDef.TabIndex = 7;
            this.cmdDef.TabStop = false;
            this.cmdDef.UseVisualStyleBackColor = true;
            this.cmdDef.Click += new System.EventHandler(this.cmdDef_Click);
            // 
            // cmdReq
            // 
            this.cmdReq.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdReq.Image = global::CvsActivation.Properties.Resources.Copy;
            this.cmdReq.Location = new System.Drawing.Point(351, 40);
            this.cmdReq.Name = "cmdReq";
            this.cmdReq.Size = new System.Drawing.Size(23, 23);
            this.cmdReq.TabIndex = 2;
            this.cmdReq.TabStop = false;
            this.cmdReq.UseVisualStyleBackColor = true;
            this.cmdReq.Click += new System.EventHandler(this.cmdReq_Click);
            // 
            // cmdSerial
            // 
            this.cmdSerial.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmdSerial.Image = global::CvsActivation.Properties.Resources.Copy;
            this.cmdSerial.Location = new System.Drawing.Point(351, 11);
            this.cmdSerial.Name = "cmdSerial";
            this.cmdSerial.Size = new System.Drawing.Size(23, 23);
            this.cmdSerial.TabIndex = 1;
            this.cmdSerial.TabStop = false;
            this.cmdSerial.UseVisualStyleBackColor = true;
            this.cmdSerial.Click += new System.EventHandler(this.cmdSerial_Click);
            // 
            // groupBoxSerieRequette
            // 
            this.groupBoxSerieRequette.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxSerieRequette.Controls.Add(this.lblSerial);
            this.groupBoxSerieRequette.Controls.Add(this.lblReq);
            this.groupBoxSerieRequette.Controls.Add(this.cmdSerial);
            this.groupBoxSerieRequette.Controls.Add(this.txtSerial1);
            this.groupBoxSerieRequette.Controls.Add(this.txtReq1);
            this.groupBoxSerieRequette.Controls.Add(this.txtSerial2);
            this.groupBoxSerieRequette.Controls.Add(this.txtReq2);
            this.groupBoxSerieRequette.Controls.Add(this.txtSerial3);
            this.groupBoxSerieRequette.Controls.Add(this.txtReq3);
            this.groupBoxSerieRequette.Controls.Add(this.cmdReq);
            this.groupBoxSerieRequette.Controls.Add(this.txtSerial4);
            this.groupBoxSerieRequette.Controls.Add(this.txtReq4);
            this.groupBoxSerieRequette.Location = new System.Drawing.Point(12, 126);
            this.groupBoxSerieRequette.Name = "groupBoxSerieRequette";
            this.groupBoxSerieRequette.Size = new System.Drawing.Size(380, 73);
            this.groupBoxSerieRequette.TabIndex = 29;
            this.groupBoxSerieRequette.TabStop = false;
            // 
            // groupBoxActivation
            // 
            this.groupBoxActivation.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.groupBoxActivation.Controls.Add(this.txtDef1);
            this.groupBoxActivation.Controls.Add(this.cmdDef);
            this.groupBoxActivation.Location = new System.Drawing.Point(12, 205);
            this.groupBoxActivation.Name = "groupBoxActivation";
            this.groupBoxActivation.Size = new System.Drawing.Size(380, 54);
            this.groupBoxActivation.TabIndex = 30;
            this.groupBoxActivation.TabStop = false;
            this.groupBoxActivation.Text = "Code d\'activation";
            // 
            // Activation
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 311);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxActivation);
            this.Controls.Add(this.groupBoxSerieRequette);
            this.Controls.Add(this.cmdCancel);
            this.Controls.Add(this.cmdValid);
            this.Controls.Add(this.grpText);
            this.Name = "Activation";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Saisie du code d\'activation pour CADnorm CVS 21-23";
            this.grpText.ResumeLayout(false);
            this.grpText.PerformLayout();
            this.groupBoxSerieRequette.ResumeLayout(false);
            this.groupBoxSerieRequette.PerformLayout();
            this.groupBoxActivation.ResumeLayout(false);
            this.groupBoxActivation.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion

    }
}
