namespace FlashBench
{
    partial class SpeedDiagram
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SpeedDiagram
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SpeedDiagram";
            this.Size = new System.Drawing.Size(324, 128);
            this.SizeChanged += new System.EventHandler(this.SpeedDiagram_SizeChanged);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.SpeedDiagram_Paint);
            this.ResumeLayout(false);
        }
    }
}
