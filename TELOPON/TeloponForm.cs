/*
 * Shows a borderless full-screen display that loads TELOPON.ini, checks the PRODUCT_ID against
 * PRODUCT_NAME, and then rotates through eight conditional display entries. The Load handler reads
 * and checks the settings, then DispInit builds the entries and the scroll line and starts timer1.
 * Every 200 ms timer1 advances the current entry, sets the background color and scroll message,
 * and moves to the next enabled entry. Module1 is given this form and the scroll line's timer;
 * timerProc runs one scroll step. Shift+F10 quits.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.IO;

namespace TELOPON
{
    using OBJECT_EDITOR;

    public class TeloponForm : Form
    {
        /// <summary>
        /// Its path is also stored in the static DispIniFile.initSetFilePath before it is
        /// constructed.
        /// </summary>
        private DispIniFile initSetFile;
        private DispAutoRebootInfo autoRebootInfo;
        private string imageFolder;
        private DispCMChangeInfo[] dispCMChangeInfo;
        private DispScrollLine scrollLine;
        public System.Diagnostics.Stopwatch sw;
        /// <summary>
        /// Index 0–7 of the entry currently being timed; starts at 0.
        /// </summary>
        int objDispCnt;

        private IContainer components;
        private Timer timer1;
        private Timer timer2;
        private Label label1;
        private Label label2;

        public TeloponForm()
        {
            InitializeComponent();

            FormBorderStyle = FormBorderStyle.None;

            // Width sums every screen but height comes from the primary screen only, e.g. two
            // 1920x1080 screens give a 3840x1080 form.
            int displayCount = Screen.AllScreens.Length;
            int totalWidth = 0;
            for (int i = 0; i < displayCount; i++)
            {
                totalWidth += Screen.AllScreens[i].Bounds.Width;
            }
            this.Width = totalWidth;
            this.Height = Screen.PrimaryScreen.Bounds.Height;

                        // Placed 120 px from the right edge and 20 px from the bottom of the
                        // combined area.
                        label2.Location = new Point(this.Width - 120, this.Height - 20);

            sw = new System.Diagnostics.Stopwatch();
        }

        /// <summary>
        /// Start point for the upward search in DefaultInifilePath.
        /// </summary>
        static string AppPath = AppDomain.CurrentDomain.BaseDirectory;

        private void TeloponForm_Load(object sender, EventArgs e)
        {
            try
            {
                // Any exception while locating or opening the file lands in the catch. Exit does
                // not end this handler, so each failure path also returns.
                string path = DefaultInifilePath;
                DispIniFile.initSetFilePath = path;
                initSetFile = new DispIniFile(path);
            }
            catch
            {
                MessageBox.Show("設定ファイルが見つかりません。");
                Application.Exit();
                return;
            }

            string prodName = initSetFile.GetPrivateProfileString("製品情報", "PRODUCT_NAME");
            string prodID = initSetFile.GetPrivateProfileString("製品情報", "PRODUCT_ID");

            // Exactly 20 characters are required, otherwise the fixed-position Substring calls
            // below would throw.
            if (prodID.Length != 20)
            {
                MessageBox.Show("PRODUCT_IDが一致しません。");
                Application.Exit();
                return;
            }
            string nameStr;
            string typeStr;
            string pixelStr;
            string colorStr;
            int typeNum;
            int colorNum;

            // Fields are picked from fixed positions in the ID: the name and type fields take one
            // character from each block of four, pixelStr two characters, colorStr four.
            nameStr = prodID.Substring(0, 1) + prodID.Substring(4, 1) + prodID.Substring(8, 1) + prodID.Substring(12, 1) + prodID.Substring(16, 1);
            typeStr = prodID.Substring(3, 1) + prodID.Substring(7, 1) + prodID.Substring(11, 1) + prodID.Substring(15, 1) + prodID.Substring(19, 1);
            pixelStr = prodID.Substring(1, 2);
            colorStr = prodID.Substring(5, 2) + prodID.Substring(9, 1) + prodID.Substring(18, 1);
            typeNum = 0;
            colorNum = 0;

            // A non-numeric pixel or color field makes int.Parse throw, and that is reported as a
            // mismatch.
            try
            {
                typeNum = int.Parse(pixelStr);
                colorNum = int.Parse(colorStr);
            }
            catch  // byte to char ASCIIに間違いがないか
            {
                MessageBox.Show("PRODUCT_IDが一致しません。");
                Application.Exit();
                return;
            }

            // "ELRILIA"の間違いがないか。
            if (String.Compare(nameStr, "ELRILIA") != 0)
            {
                MessageBox.Show("PRODUCT_IDが一致しません。");
                Application.Exit();
                return;
            }
            // 製品名悪用の間違いがないか。
            if (String.Compare(typeStr, prodName.Substring(6, 5)) != 0)
            {
                MessageBox.Show("PRODUCT_IDが一致しません。");
                Application.Exit();
                return;
            }
            // 条件1解像度が10dotより大きくない場合
            if (typeNum <= 10)
            {
                MessageBox.Show("PRODUCT_IDが一致しません。");
                Application.Exit();
                return;
            }
            // 条件2 解像度の違いがないか。
            if (colorNum % typeNum != 0)
            {
                MessageBox.Show("PRODUCT_IDが一致しません。");
                Application.Exit();
                return;
            }

            imageFolder = initSetFile.GetPrivateProfileString("ObjInfoFile", "ObjInfoFilePath");
            autoRebootInfo = new DispAutoRebootInfo();
            autoRebootInfo.init(initSetFile);
            scrollLine = new DispScrollLine();

            // 描画の最適化？
            SetStyle(ControlStyles.ResizeRedraw, true);
            // Double buffering with all painting done in WM_PAINT keeps the scrolling text from
            // flickering.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);

            // タッチディスプレイのマウスカーソルを消去
            Cursor.Hide();


            DispInit();

            // The event ID is cleared before TimerStart is called.
            Module1.SendModuleForm(this, scrollLine.GetTimer());
            Module1.lTimerEventID = IntPtr.Zero;
            Module1.TimerStart();
        }


        /// <summary>
        /// Walks up the parent directories from AppPath until TELOPON.ini exists. At the root
        /// GetDirectoryName returns null, Path.Combine throws, and the caller's catch reports a
        /// missing file.
        /// </summary>
        public static string DefaultInifilePath
        {
            get
            {
                string appPath = AppPath;
                string inifile = Path.Combine(appPath, "TELOPON.ini");
                while (!File.Exists(inifile))
                {
                    appPath = Path.GetDirectoryName(appPath);
                    inifile = Path.Combine(appPath, "TELOPON.ini");
                }
                return inifile;
            }
        }

        void DispInit()
        {
            // Array slot i is initialized from setting number i + 1, so the settings use numbers
            // 1–8.
            dispCMChangeInfo = new DispCMChangeInfo[8];
            for (int i = 0; i < 8; i++)
            {
                dispCMChangeInfo[i] = new DispCMChangeInfo();
                dispCMChangeInfo[i].init(initSetFile, i + 1);
            }

            autoRebootInfo.init(initSetFile);
            scrollLine.init(initSetFile, this.Controls);

            // The timer starts only after every entry and the scroll line exist, because each tick
            // uses them.
            timer1.Interval = 200;
            timer1.Enabled = true;
        }

        /// <summary>
        /// While the scroll line is in the Scroll state the entry's count still advances, but no
        /// display change or rotation happens.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            // 条件付き画像表示のタイマカウントを進める
            dispCMChangeInfo[objDispCnt].timerCountUP();

            // スクロール表示中じゃない場合
            if (scrollLine.GetDispStat() != ScrollDispStat.Scroll)
            {

                bool objEnd = false;

                // The back color is stored as "R,G,B", e.g. "255,0,0" gives red. The message uses
                // the 1-based entry number.
                if (dispCMChangeInfo[objDispCnt].DispImageChange(ref objEnd) && dispCMChangeInfo[objDispCnt].GetDispSet() && dispCMChangeInfo[objDispCnt].GetTimeSet())
                {
                    string colstr = dispCMChangeInfo[objDispCnt].GetBackColor();
                    string[] strarry = colstr.Split(',');
                    this.BackColor = Color.FromArgb(Int32.Parse(strarry[0]), Int32.Parse(strarry[1]), Int32.Parse(strarry[2]));
                    scrollLine.SetMessage(objDispCnt + 1, dispCMChangeInfo[objDispCnt].dispNo);
                }

                // タイマ処理完了で次のIDを処理する。
                if (objEnd == true)
                {
                    // Advances with wrap from 7 to 0, then skips disabled entries and then enabled
                    // entries with no time set. If either skip runs past 7, the index resets to 0
                    // without checking entry 0 again.
                    objDispCnt = (objDispCnt + 1 < 8) ? (objDispCnt + 1) : 0;

                    // 無効設定はスキップ
                    while (objDispCnt < 8 && !dispCMChangeInfo[objDispCnt].GetDispSet())
                    {
                        objDispCnt++;
                    }
                    if (objDispCnt >= 8)
                    {
                        objDispCnt = 0;
                    }

                    // 有効設定AND無効時間設定はスキップ
                    while (objDispCnt < 8 && dispCMChangeInfo[objDispCnt].GetDispSet() && !dispCMChangeInfo[objDispCnt].GetTimeSet())
                    {
                        objDispCnt++;
                    }
                    if (objDispCnt >= 8)
                    {
                        objDispCnt = 0;
                    }
                }
            }
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The stopwatch is started and reset around the step, so no elapsed time is left after
        /// each call.
        /// </summary>
        public void timerProc()
        {
            sw.Start();
            scrollLine.Scroll();
            sw.Stop();
            sw.Reset();

        }

        /// <summary>
        /// KeyPreview lets the form see keys before its labels do.
        /// </summary>
        private void TeloponForm_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.Modifiers & Keys.Shift) == Keys.Shift)
            {
                if ((e.KeyData & Keys.F10) == Keys.F10)
                {
                    Application.Exit();
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns both timers, so disposing it stops them.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The ClientSize set here is replaced by the constructor's size, which is set after this
        /// method runs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(120, 21);
            this.label1.TabIndex = 1;
            this.label1.Text = "TELOPON(R)";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("ＭＳ ゴシック", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label2.ForeColor = System.Drawing.Color.DimGray;
            this.label2.Location = new System.Drawing.Point(147, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(120, 21);
            this.label2.TabIndex = 2;
            this.label2.Text = "TELOPON(R)";
            // 
            // TeloponForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ControlText;
            this.ClientSize = new System.Drawing.Size(2728, 734);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.KeyPreview = true;
            this.Name = "TeloponForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Form1";
            this.Load += new System.EventHandler(this.TeloponForm_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.TeloponForm_KeyDown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
