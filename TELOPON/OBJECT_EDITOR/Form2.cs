/*
 * A form sized to cover every screen side by side at the primary screen's height, double buffered
 * and with background painting turned off so nothing is drawn beneath its content.
 */
namespace OBJECT_EDITOR
{
    using System.Drawing;
    using System.Windows.Forms;

    public class Form2 : Form	//画面削除処理用に使うForm
    {
        private System.ComponentModel.IContainer components;

        public Form2()
        {
            InitializeComponent();

            //表示デバイス数を取得
            int nScreens = Screen.AllScreens.Length;

            //横幅を初期化する
            int screenWidth = 0;

            // Adds up each screen's width, so the form spans all monitors placed side by side.
            for (int i = 0; i < nScreens; i++)
            {
                //各スクリーンの横サイズを加算する
                screenWidth = screenWidth + Screen.AllScreens[i].Bounds.Width;
            }


            //メイン画面のサイズをディスプレイの解像度サイズに合わせて指定
            this.Width = screenWidth;
            this.Height = Screen.PrimaryScreen.Bounds.Height;

            // Double buffering plus the empty OnPaintBackground avoid the flicker of clearing
            // before each paint.
            this.DoubleBuffered = true;
        }

        //背景画像を消す
        protected override void OnPaintBackground(PaintEventArgs pevent)
        {
            //何もしない  
        }

        //Form2がDisposeされたとき、一緒に破棄される
        protected override void Dispose(bool disposing)
        {
            // components is never assigned in the code shown, so normally only the base Dispose
            // runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// デザイナ サポートに必要なメソッドです。コード ビュー エディタで変更
        /// しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // Form2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Name = "Form2";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "プレビュー";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
