namespace AutoKittingToolSM4
{
    partial class Form1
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
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.button3 = new System.Windows.Forms.Button();
            this.button7 = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            /* textBox1:メモリスイッチ設定ファイル名 */
            this.textBox1.Location = new System.Drawing.Point(12, 12);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(330, 19);
            /* button2:メモリスイッチ設定ファイル選択 */
            this.button2.Location = new System.Drawing.Point(348, 9);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(40, 26);
            this.button2.Text = "...";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            /* textBox2:WiFi設定ファイル名 */
            this.textBox2.Location = new System.Drawing.Point(12, 41);
            this.textBox2.Name = "textBox2";
            this.textBox2.ReadOnly = true;
            this.textBox2.Size = new System.Drawing.Size(330, 19);
            /* button3:WiFi設定ファイル選択 */
            this.button3.Location = new System.Drawing.Point(348, 38);
            this.button3.Name = "button3";
            this.button3.Size = new System.Drawing.Size(40, 26);
            this.button3.Text = "...";
            this.button3.Click += new System.EventHandler(this.button3_Click);
            /* button7:キッティング開始 */
            this.button7.Location = new System.Drawing.Point(12, 75);
            this.button7.Name = "button7";
            this.button7.Size = new System.Drawing.Size(185, 40);
            this.button7.Click += new System.EventHandler(this.button7_Click);
            /* button1:電源チェック開始 */
            this.button1.Location = new System.Drawing.Point(203, 75);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(185, 40);
            this.button1.Click += new System.EventHandler(this.button1_Click);
            /* Form1 */
            this.ClientSize = new System.Drawing.Size(400, 127);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.button3);
            this.Controls.Add(this.button7);
            this.Controls.Add(this.button1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "Form1";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button1;
    }
}
