namespace GUI.UserControls
{
    partial class AdobePDFWindowsFormsUserControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AdobePDFWindowsFormsUserControl));
            axAcroPDF1 = new AxAcroPDFLib.AxAcroPDF();
            ((System.ComponentModel.ISupportInitialize)(axAcroPDF1)).BeginInit();
            SuspendLayout();
            // 
            // axAcroPDF1
            // 
            axAcroPDF1.Dock = System.Windows.Forms.DockStyle.Fill;
            axAcroPDF1.Enabled = true;
            axAcroPDF1.Location = new System.Drawing.Point(0, 0);
            axAcroPDF1.Margin = new System.Windows.Forms.Padding(4);
            axAcroPDF1.Name = "axAcroPDF1";
            axAcroPDF1.OcxState = (System.Windows.Forms.AxHost.State)resources.GetObject("axAcroPDF1.OcxState");
            axAcroPDF1.Size = new System.Drawing.Size(200, 185);
            axAcroPDF1.TabIndex = 0;
            // 
            // AdobePDFWindowsFormsUserControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(axAcroPDF1);
            Margin = new System.Windows.Forms.Padding(4);
            Name = "AdobePDFWindowsFormsUserControl";
            Size = new System.Drawing.Size(200, 185);
            ((System.ComponentModel.ISupportInitialize)(axAcroPDF1)).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private AxAcroPDFLib.AxAcroPDF axAcroPDF1;
    }
}
