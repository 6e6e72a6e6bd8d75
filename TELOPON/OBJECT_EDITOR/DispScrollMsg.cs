/*
 * Shows a text as a row of RichTextBoxes, eight characters each, inside a PictureBox as wide as
 * all screens together, and moves the row leftward one step per call. init reads the area
 * position, step size, timer interval and speed table from the settings ini. setMsgColor and
 * setMsgBackColor must be called before SetScrollMsg, which splits the text, styles and sizes each
 * box and sets it inside the area. Disp places the row just past the area's right edge and shows
 * it; each Scroll call then moves it and returns false once the chosen mode's end point is
 * reached. Movement is counted in tenths of a pixel, with the remainder carried between calls in
 * moveSurplus.
 */
namespace OBJECT_EDITOR
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Holds a fixed pool of 16 boxes, reused for every message.
    /// </summary>
    class DispScrollMsg	//スクロールメッセージクラス
    {
        private PictureBox scrollBase;			//スクロールエリア保存変数
        private RichTextBox[] richText;			//リッチテキストボックス格納配列
        private string scrollMsg;				//スクロールメッセージ帳保存変数
        private int splitPoint;					//スクロールメッセージ分割位置保存変数
        /// <summary>
        /// Equals Length/8+1 and indexes the 16-box pool, so messages must stay under 128
        /// characters: 128 characters give 17.
        /// </summary>
        private int rtbNum;						//スクロールメッセージ列に必要なリッチテキストボックスの個数保存変数
        private bool scrollEnableStat;			//スクロールメッセージの実行状態を確認するための保存変数
        private int moveWid;					//スクロールメッセージの移動距離単位
        /// <summary>
        /// Carries the tenths left over after each step so slow speeds still add up to whole pixels
        /// over several calls.
        /// </summary>
        private int moveSurplus;				//移動量を調整するための余り保存変数
        private int topPos;                     //表示開始位置
        private int leftPos;                    //画像横位置
        private string[] richTextColor;         //スクロールメッセージ文字色取得格納変数
        private string[] richTextBackColor;     //スクロールメッセージ背景色取得格納変数

        /// <summary>
        /// Indexed by speed-1; only entries 0 to 6 are read from the ini, so entry 7 stays 0 and
        /// speed must be 1 or more.
        /// </summary>
        private int[] speedChangeValue;

        public string msgFontName { get; set; } //リッチテキストボックスフォント名取得格納変数
        public int msgFontSize { get; set; }    //リッチテキストボックス文字サイズ取得格納変数
        public int speed { get; set; }          //スクロールメッセージのスピードを逐次取得するための格納変数
        public int mode { get; set; }           //スクロールメッセージ流れ方向を逐次取得するための格納変数
        public int moveTm { get; set; }         //スクロールメッセージの移動時間を逐次取得するための格納変数

        //スクロールメッセージインスタンスのコンストラクタ
        public DispScrollMsg()
        {
            //スクロールエリアインスタンス生成
            scrollBase = new PictureBox();

            //リッチテキストボックスインスタンス生成
            richText = new RichTextBox[16];

            for (int i = 0; i < 16; i++)
            {
                richText[i] = new RichTextBox();
                richText[i].LanguageOption = RichTextBoxLanguageOptions.UIFonts;
                // A MaxLength of 0 removes the RichTextBox default length limit.
                richText[i].MaxLength = 0;
            }
        }

        //スクロールメッセージインスタンスの初期化メソッド
        public bool init(DispIniFile initSetFile)
        {
            bool bInit = false; //初期化完了メッセージ状態保存用変数


            //例外処理
            try { //initset.iniから設定値を取得
                //画面左からの表示位置を取得
                scrollBase.Left = (int)initSetFile.GetPrivateProfileInt("PicCtrlPos", "PicCtrl_Left");

                //画面上からの表示位置を取得
                scrollBase.Top = (int)initSetFile.GetPrivateProfileInt("PicCtrlPos", "PicCtrl_Top");

                //表示デバイス数を取得
                int nScreens = Screen.AllScreens.Length;

                //横幅を初期化する
                int screenWidth = 0;

                // The width is the sum of every screen's width, so the area spans all monitors
                // side by side; the height is the primary screen's height less 48 pixels.
                for (int i = 0; i < nScreens; i++)
                {
                    //各スクリーンの横サイズを加算する
                    screenWidth = screenWidth + Screen.AllScreens[i].Bounds.Width;
                }

                //スクロールエリアのサイズを設定
                scrollBase.Width = screenWidth;
                scrollBase.Height = Screen.PrimaryScreen.Bounds.Height - 48;

                //スクロールメッセージの１回の計算で移動する距離を取得する
                moveWid = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "MoveWid");

                //スクロールメッセージの移動時間取得
                moveTm = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "MoveTm");

                speedChangeValue = new int[8];

                speedChangeValue[0] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange1");
                speedChangeValue[1] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange2");
                speedChangeValue[2] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange3");
                speedChangeValue[3] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange4");
                speedChangeValue[4] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange5");
                speedChangeValue[5] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange6");
                speedChangeValue[6] = (int)initSetFile.GetPrivateProfileInt("RICHTXT", "SpeedChange7");

                // Disp places the first box at this vertical offset, which stays 0.
                topPos = 0;

                bInit = true;	//初期化完了を設定
            }
            catch
            {
            }

            // False if any read or screen query threw; the exception itself is discarded.
            return bInit;
        }

        //文字列色取得メソッド
        public void setMsgColor(string msgColor)
        {
            // Expects "R,G,B" in decimal; the parts are only parsed later in SetScrollMsg, so a
            // bad value throws there.
            richTextColor = msgColor.Split(new char[] { ',' });
        }

        //背景色取得メソッド
        public void setMsgBackColor(string msgBackColor)
        {
            //common.iniから取得したリッチテキストボックスの背景色設定値を"R,G,B"の形で格納する
            richTextBackColor = msgBackColor.Split(new char[] { ',' });

            //スクロールエリアの背景色を取得した値で初期化
            scrollBase.BackColor = Color.FromArgb(int.Parse(richTextBackColor[0]), int.Parse(richTextBackColor[1]), int.Parse(richTextBackColor[2]));
        }

        //スクロールメッセージデータ格納メソッド
        public void SetScrollMsg(string setMsg)
        {
            //スクロールメッセージ帳をインスタンス変数に格納
            scrollMsg = setMsg;

            //分割位置を格納
            splitPoint = 0;

            //設定文字数によって必要なリッチテキストボックスの個数を計算し、格納する
            rtbNum = (scrollMsg.Length / 8) + 1;

            // Eight characters per box: 20 characters give 20/8+1 = 3 boxes holding 8, 8 and 4
            // characters; 16 characters also give 3, the last one empty since Substring(16) of a
            // 16-character string is "".
            for (int i = 0; i < rtbNum; i++)
            {
                //リッチテキストボックスをクリア
                richText[i].Clear();

                //リッチテキストボックスフォント名、文字サイズ、背景色、文字色を設定値で初期化する
                richText[i].Font = new Font(msgFontName, msgFontSize);

                richText[i].BackColor = Color.FromArgb(int.Parse(richTextBackColor[0]), int.Parse(richTextBackColor[1]), int.Parse(richTextBackColor[2]));

                // Set before SelectedText so the inserted text takes this color after Clear.
                richText[i].SelectionColor = Color.FromArgb(int.Parse(richTextColor[0]), int.Parse(richTextColor[1]), int.Parse(richTextColor[2]));

                if (i < (rtbNum - 1))
                {
                    // Every box but the last takes exactly 8 characters; the last takes whatever
                    // remains.
                    richText[i].SelectedText = scrollMsg.Substring(i * 8, 8);
                }
                else
                {
                    richText[i].SelectedText = scrollMsg.Substring(i * 8);
                }

                //リッチテキストボックスの複数行設定を解除する
                richText[i].Multiline = false;

                richText[i].MaxLength = 0;

                //横幅、高さを自動調整する
                using (var g = richText[i].CreateGraphics())
                {
                    // Measures with no size limit and no padding, so each box fits its text on one
                    // line and neighbours can sit edge to edge.
                    var proposedSize = new Size(int.MaxValue, int.MaxValue);
                    var flags = TextFormatFlags.NoPadding;
                    var preferredSize = TextRenderer.MeasureText(g, richText[i].Text, richText[i].Font, proposedSize, flags);
                    richText[i].Width = preferredSize.Width;
                    richText[i].Height = preferredSize.Height;
                }

                //背景色を確認画面と同じに設定する
                richText[i].BackColor = Color.FromArgb(int.Parse(richTextBackColor[0]), int.Parse(richTextBackColor[1]), int.Parse(richTextBackColor[2]));

                //リッチテキストボックスのボーダーを消す
                richText[i].BorderStyle = BorderStyle.None;

                //スクロール可能状態に設定
                scrollEnableStat = true;

                //リッチテキストボックスをスクロールエリアに配置
                richText[i].Parent = scrollBase;
            }
        }

        /// <summary>
        /// Attaches the area and all 16 boxes at once and hides them; only the first rtbNum boxes
        /// are shown later by Disp.
        /// </summary>
        public virtual void AddControl(Control.ControlCollection ctr)
        {

            //スクロールエリアをフォームのコントロールに追加
            ctr.Add(scrollBase);

            // rtbNum is 0 before the first SetScrollMsg, so this hides only the area; the loop
            // below hides the boxes.
            NonDisp();

            for (int i = 0; i < 16; i++)
            {
                //リッチテキストボックスの表示を設定
                richText[i].Visible = false;

                //リッチテキストボックスをフォームのコントロールに追加
                ctr.Add(richText[i]);
            }
        }

        //スクロールメッセージ表示メソッド
        public bool Scroll()
        {
            //スクロール可能状態を確認
            if (scrollEnableStat == true)
            {
                // Mode 1 runs until the last box's right edge is at or left of 0, so the whole
                // message leaves the screen.
                if (mode == 1)
                {
                    //一番最後に表示されているリッチテキストボックスが表示可能領域に入っているかを確認
                    if (richText[rtbNum - 1].Right > 0)
                    {
                        //メッセージ移動１回あたりの移動量を設定
                        int moveDist = moveWid + speedChangeValue[speed - 1];

                        // The step is in tenths: with moveWid 12, a speed change of 3 and no
                        // carry, 15/10 moves 1 pixel and carries 5; the next call moves 20/10 = 2
                        // pixels and carries 0.
                        for (int i = 0; i < rtbNum; i++)
                        {
                            // Only the first box moves by the step; each later box is pinned one
                            // pixel right of its predecessor while that one still has Right > 0,
                            // and moves by the step itself once the predecessor is gone.
                            if (i == 0)
                            {
                                //リッチテキストボックスをディスプレイを表示可能なところまで移動
                                if (richText[i].Right > 0)
                                {
                                    richText[i].Left = richText[i].Left - ((moveDist + moveSurplus) / 10);
                                }
                            }
                            else
                            {
                                //リッチテキストボックスの表示順序を調整
                                if (richText[i - 1].Right > 0)
                                {
                                    richText[i].Left = richText[i - 1].Right + 1;
                                }
                                else if (richText[i].Right > 0)
                                {
                                    //リッチテキストボックスをディスプレイを表示可能なところまで移動
                                    richText[i].Left = richText[i].Left - ((moveDist + moveSurplus) / 10);
                                }
                            }
                        }
                        //余りを格納
                        moveSurplus = (moveDist + moveSurplus) % 10;

                    }
                    else
                    {
                        // Once the end is reached the flag stays false until Disp or SetScrollMsg
                        // sets it again.
                        scrollEnableStat = false;
                    }
                }

                // Moves exactly as mode 1 but ends as soon as the first box's left edge is at or
                // left of 0.
                if (mode == 2)
                {
                    //先頭のリッチテキストボックスが左端に達していないかを確認
                    if (richText[0].Left > 0)
                    {
                        //メッセージ移動１回あたりの移動量を設定
                        int moveDist = moveWid + speedChangeValue[speed - 1];

                        for (int i = 0; i < rtbNum; i++)
                        {
                            if (i == 0)
                            {
                                //リッチテキストボックスをディスプレイを表示可能なところまで移動
                                if (richText[i].Right > 0)
                                {
                                    richText[i].Left = richText[i].Left - ((moveDist + moveSurplus) / 10);
                                }
                            }
                            else
                            {
                                //リッチテキストボックスの表示順序を調整
                                if (richText[i - 1].Right > 0)
                                {
                                    richText[i].Left = richText[i - 1].Right + 1;
                                }
                                else if (richText[i].Right > 0)
                                {
                                    //リッチテキストボックスをディスプレイを表示可能なところまで移動
                                    richText[i].Left = richText[i].Left - ((moveDist + moveSurplus) / 10);
                                }
                            }
                        }
                        //余りを格納
                        moveSurplus = (moveDist + moveSurplus) % 10;
                    }
                    else
                    {
                        scrollEnableStat = false;
                    }
                }

                // Mode 3 pins the first box at the left edge and ends on the first call; other
                // mode values move nothing and leave the flag true.
                if (mode == 3)
                {
                    //リッチテキストボックスを左端に固定表示
                    richText[0].Left = 0;
                    scrollEnableStat = false;
                }
            }

            // DispScrollLine turns a false here into ScrollEnd.
            return scrollEnableStat;
        }

        //スクロール可能状態取得メソッド
        public bool GetScrollStat()
        {
            //スクロール可能かどうかを返却する。
            return scrollEnableStat;
        }

        /// <summary>
        /// Hides only the boxes of the current message, counted by rtbNum.
        /// </summary>
        public void NonDisp()
        {
            scrollBase.Visible = false;

            //リッチテキストボックスを非表示に設定
            for (int i = 0; i < rtbNum; i++)
            {
                richText[i].Visible = false;
            }
        }

        //スクロールメッセージ表示メソッド
        public void Disp()
        {
            //リッチテキストボックスを右から出てくるように調整
            richText[0].Top = topPos;
            // The row starts one area-width right of the area's left edge, so the first step
            // begins off-screen on the right.
            richText[0].Left = scrollBase.Left + scrollBase.Width;

            for (int i = 0; i < rtbNum; i++)
            {
                //リッチテキストボックスの並び順序を調整
                if (i < (rtbNum - 1))
                {
                    // Chains each box one pixel right of the previous one, using widths set in
                    // SetScrollMsg.
                    richText[i + 1].Left = richText[i].Right + 1;
                }

                //リッチテキストボックスを表示に設定
                scrollBase.Visible = true;
                // Showing the area, setting the flag and BringToFront repeat for every box; one
                // box is enough for them to take effect.
                richText[i].Visible = true;

                //スクロール可能状態に設定
                scrollEnableStat = true;

                //スクロールメッセージを最前面に表示するための処理
                scrollBase.BringToFront();
            }
        }
    }
}
