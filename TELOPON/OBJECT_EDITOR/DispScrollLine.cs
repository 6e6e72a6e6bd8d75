/*
 * Shows one scrolling text line for an object, using a DispScrollMsg to build and move the text.
 * init reads folder and file names from the settings ini, sets up the DispScrollMsg, attaches its
 * controls to the given collection and hides them. SetMessage opens the object's ini, reads font,
 * colors, speed and direction for the chosen file number, and reads the first line of the matching
 * text file in code page 932. If that line is not empty it is shown and the status becomes Scroll;
 * Scroll is then called repeatedly until the message reports it is done, which GetDispStat exposes
 * as ScrollEnd.
 */
namespace OBJECT_EDITOR
{
    using System.IO;
    using System.Text;
    using System.Windows.Forms;

    /// <summary>
    /// ScrollEnd is the default value, so an instance reports ScrollEnd before any message is set.
    /// </summary>
    public enum ScrollDispStat //スクロールメッセージ列表示ステータス列挙型
    {
        ScrollEnd,
        Scroll,
    }

    class DispScrollLine //スクロールメッセージクラス
    {
        private DispScrollMsg scrollMsg;        //スクロールメッセージクラスオブジェクト
        private ScrollDispStat dispStat;		//スクロールメッセージ列表示ステータス保存変数
        /// <summary>
        /// The same folder holds the numbered text files and, under each objectNo subfolder, the
        /// object's ini.
        /// </summary>
        private string baseFolderName;			//定周期送信フォルダパス取得値保存変数
        private string baseFileName;			//定周期送信ファイル名取得値保存変数
        private string msgText;					//スクロールメッセージ列取得値保存変数
        private DispIniFile objInfoFile;		//common.iniファイルオブジェクト
        private string objInfoFileName;			//common.iniファイル名保存変数

        //スクロールメッセージクラスのコンストラクタ
        public DispScrollLine()
        {
            //スクロールメッセージインスタンス生成
            scrollMsg = new DispScrollMsg();
        }

        //スクロールメッセージクラスの初期化メソッド
        public bool init(DispIniFile initSetFile, Control.ControlCollection ctr)
        {
            bool bInit = false;

            //エラー発生時の例外処理
            try
            {
                //initset.iniからスクロールメッセージ列設定ファイルフォルダパスを取得する
                baseFolderName = initSetFile.GetPrivateProfileString("ScrollMsgFile", "ScrollMsgFilePath");

                //initset.iniから定周期送信スクロールメッセージ列ファイル名を取得する
                baseFileName = initSetFile.GetPrivateProfileString("ScrollMsgFile", "ScrollMsgFileName");

                //initset.iniからcommon.iniファイル名を取得する
                objInfoFileName = initSetFile.GetPrivateProfileString("ObjInfoFile", "ObjInfoFileName");

                //スクロールメッセージクラスの初期化メソッドを呼び出す
                scrollMsg.init(initSetFile);

                // AddControl must run before any message is shown, since Disp only changes
                // visibility of controls already placed on the form.
                scrollMsg.AddControl(ctr);

                // Before any message the box count is 0, so this call only hides the scroll area.
                scrollMsg.NonDisp();

                bInit = true;
            }
            catch
            {
            }

            // False if any settings read or control step threw; the exception itself is discarded.
            return bInit;
        }

        //スクロールメッセージのメッセージ取得メソッド
        public void SetMessage(int objectNo, int fileNo)
        {
            StreamReader sr;	//StreamReaderオブジェクト保存変数

            // Reset first, so a missing file, an empty line or a failed read leaves the line
            // ended.
            dispStat = ScrollDispStat.ScrollEnd;

            //定周期送信フォルダパスを取得
            string folderName = Path.Combine(baseFolderName, objectNo.ToString());

            //common.iniファイルのオブジェクトを生成
            objInfoFile = new DispIniFile(Path.Combine(folderName, objInfoFileName));

            //common.iniファイルから設定値を取得
            string fontName = objInfoFile.GetPrivateProfileString("SelectionImage" + fileNo, "FontName");			//フォント
            // Style values come from the SelectionImageN section whose N is the same fileNo used
            // for the text file name.
            int fontSize = (int)objInfoFile.GetPrivateProfileInt("SelectionImage" + fileNo, "FontSize");			//文字サイズ
            string color = objInfoFile.GetPrivateProfileString("SelectionImage" + fileNo, "Color");					//文字色
            string backColor = objInfoFile.GetPrivateProfileString("SelectionImage" + fileNo, "BackColor");			//背景色
            int speed = (int)objInfoFile.GetPrivateProfileInt("SelectionImage" + fileNo, "Speed");					//スピード
            int mode = (int)objInfoFile.GetPrivateProfileInt("SelectionImage" + fileNo, "Mode");					//流れ方向

            // With baseFileName "msg" and fileNo 3 this gives "msg3.txt", looked up inside the
            // objectNo subfolder.
            string tmpFile = baseFileName + fileNo + ".txt";

            //定周期送信スクロールメッセージ列ファイルが存在するかを確認
            if (File.Exists(Path.Combine(folderName, tmpFile)))
            {
                //スクロールメッセージ列ファイルを開く
                sr = new StreamReader(Path.Combine(folderName, tmpFile), Encoding.GetEncoding(932));

                //エラー発生時の例外処理
                try
                {
                    //スクロールメッセージ列ファイルを１行読み込む
                    msgText = sr.ReadLine();

                    //メッセージを読み込めているかどうかを確認
                    if (!string.IsNullOrEmpty(msgText)) //定周期送信スクロールメッセージを取得
                    {
                        //common.iniから取得した値を変数にセットする
                        scrollMsg.msgFontName = fontName;
                        // These must be set before SetScrollMsg, which reads the font and parses
                        // both color arrays; setMsgBackColor also paints the scroll area.
                        scrollMsg.msgFontSize = fontSize;
                        scrollMsg.setMsgColor(color);
                        scrollMsg.setMsgBackColor(backColor);
                        scrollMsg.speed = speed;
                        scrollMsg.mode = mode;

                        //取得したメッセージを渡し、スクロールメッセージクラスオブジェクトにデータを転送する
                        scrollMsg.SetScrollMsg(msgText);

                        //定周期送信スクロールメッセージ内容設定
                        scrollMsg.Disp();

                        //スクロールメッセージ表示ステータスを表示状態に設定
                        dispStat = ScrollDispStat.Scroll;
                    }
                    else
                    {
                        //スクロールメッセージ表示ステータスを未表示状態に設定
                        dispStat = ScrollDispStat.ScrollEnd;

                        // An empty first line hides the boxes left from the previous message.
                        scrollMsg.NonDisp();
                    }
                }
                catch
                {
                }
                finally
                {
                    //ファイルを閉じる
                    sr.Close();
                }
            }
        }

        //スクロールメッセージの表示メソッド
        public void Scroll()
        {
            // Does nothing once ended; the status only returns to Scroll through a new SetMessage.
            bool scrollStat;	//スクロールメッセージ表示ステータス格納変数

            //スクロールメッセージ表示ステータスが表示状態の時
            if (dispStat == ScrollDispStat.Scroll)
            {
                //スクロールメッセージクラスのスクロールメソッドを呼び出す
                scrollStat = scrollMsg.Scroll();

                //スクロールメッセージ表示が終了したかどうかを確認
                if (scrollStat == false)
                {
                    //スクロールメッセージ表示ステータスを終了状態に設定
                    dispStat = ScrollDispStat.ScrollEnd;
                }
            }
        }

        //スクロールメッセージ状態取得メソッド
        public ScrollDispStat GetDispStat()
        {
            //スクロールメッセージ表示ステータスを返却する
            return dispStat;
        }

        //タイマ値取得用メソッド
        public int GetTimer()
        {
            // moveTm is read in DispScrollMsg.init from the RICHTXT section, so this is meaningful
            // only after init.
            return scrollMsg.moveTm;
        }
    }
}
