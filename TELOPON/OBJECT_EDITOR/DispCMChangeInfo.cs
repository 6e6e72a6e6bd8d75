/*
 * Loads, for one object number, up to eight image-number/duration pairs from that object's ini
 * file and steps through them as a timer counts. init must run first: it reads the folder and file
 * name from the settings ini, opens the per-object ini, fills slots 1 to 8 and zeroes both
 * counters. timerCountUP adds one per tick, and DispImageChange compares that count with the
 * current slot's seconds, advances to the next slot, and wraps back to slot 0 after slot 8 while
 * setting objEnd. GetDispSet, GetBackColor and GetTimeSet read display settings from the same
 * per-object ini, so they depend on init having opened it.
 */
namespace OBJECT_EDITOR
{
    using System;
    using System.IO;

    //CM間画像表示の時刻と時間のクラス
    class DispImageTimeInfo
    {
        //CM間画像Noを格納する
        public int imageNo { get; set; }

        //CM間画像の表示時間を格納する
        public int seconds { get; set; }

        //コンストラクタ
        public DispImageTimeInfo()
        {
        }
    }

    class DispCMChangeInfo
    {
        private DispIniFile objInfoFile;

        //格納する変数。
        private DispImageTimeInfo[] imageTimeInfo;

        //タイマーで加算される値を格納する変数
        private int dispCnt;

        //表示する時刻を格納するための値
        private int tickCnt;

        //ini,画像のフォルダ格納用変数
        private string baseFolderName;
        private string fileName;

        public int dispNo { get; private set; }

        public DispCMChangeInfo()
        {
            //初期化
            imageTimeInfo = new DispImageTimeInfo[9];

            // Nine slots, but init fills only 1 to 8; slot 0 keeps imageNo 0 and seconds 0 and
            // acts as the resting state before the first change and after a wrap.
            for (int i = 0; i < imageTimeInfo.Length; i++)
            {
                imageTimeInfo[i] = new DispImageTimeInfo();
            }
        }

        public bool init(DispIniFile initSetFile, int objectNo)
        {
            bool bInit = false;

            try
            {
                // Both names come from the ObjInfoFile section of the settings ini; the per-object
                // file sits in a subfolder named by objectNo.
                baseFolderName = initSetFile.GetPrivateProfileString("ObjInfoFile", "ObjInfoFilePath");
                fileName = initSetFile.GetPrivateProfileString("ObjInfoFile", "ObjInfoFileName");

                string folderName = Path.Combine(baseFolderName, objectNo.ToString());

                objInfoFile = new DispIniFile(Path.Combine(folderName, fileName));

                for (int i = 0; i < 8; i++)
                {
                    // Sections SelectionImage1 to SelectionImage8 land in slots 1 to 8, one above
                    // the loop index.
                    imageTimeInfo[i + 1].imageNo = (int)objInfoFile.GetPrivateProfileInt("SelectionImage" + (i + 1), "ImageNo");
                    imageTimeInfo[i + 1].seconds = (int)objInfoFile.GetPrivateProfileInt("SelectionImage" + (i + 1), "Seconds");
                }

                dispCnt = 0;
                tickCnt = 0;

                bInit = true;
            }
            catch
            {
            }

            return bInit;
        }

        //画像を切り替える。
        public bool DispImageChange(ref bool objEnd)
        {
            // The threshold turns seconds into ticks at 200 ms per tick, so 5 seconds needs
            // 5*1000/200 = 25 ticks; on slot 0 (seconds 0) the first call advances at once.
            bool bChange = false;

            //カウントされた値が格納されている。
            if (tickCnt >= imageTimeInfo[dispCnt].seconds * 1000 / 200)
            {
                dispCnt++;

                // Past slot 8 the index wraps to 0, objEnd is set, and dispNo becomes slot 0's
                // imageNo, which is 0.
                if (dispCnt > 8)
                {
                    dispCnt = 0;
                    objEnd = true;
                }

                dispNo = imageTimeInfo[dispCnt].imageNo;

                //tickCntを0にリセット
                tickCnt = 0;

                // A slot whose seconds is 0 returns false here, and on the next call tickCnt 0 >=
                // 0 moves straight past it.
                if (imageTimeInfo[dispCnt].seconds != 0)
                {
                    bChange = true;
                }
            }

            return bChange;
        }

        public void Reset()
        {
            //dispCnt,tickCntを0に設定
            dispCnt = 0;
            tickCnt = 0;
        }

        public void timerCountUP()
        {
            tickCnt++;
        }

        /// <summary>
        /// The argument is zero-based: 0 reads slot 1 (SelectionImage1) and 7 reads slot 8; 8 or
        /// more is outside the array.
        /// </summary>
        public int getImageSeconds(int imageNo)
        {
            return imageTimeInfo[imageNo + 1].seconds;
        }

        public bool GetDispSet()
        {
            bool dispFlag = false;

            if (objInfoFile.GetPrivateProfileInt("DispSet", "DispSet") == 1)
            {
                dispFlag = true;
            }
            return dispFlag;
        }

        public string GetBackColor()
        {
            return objInfoFile.GetPrivateProfileString("DispSet", "BackColor");
        }

        public bool GetTimeSet()
        {
            bool timeFlag = false;

            // TimeSet=1 means always on; otherwise the current time must fall strictly between
            // StartTime and EndTime, given as H:M:S and placed on today's date, so a start later
            // than the end gives false. Missing or non-numeric parts make Split indexing or
            // int.Parse throw.
            if (objInfoFile.GetPrivateProfileInt("TimeSet", "TimeSet") == 1)
            {
                timeFlag = true;
            }
            else
            {
                string stTm = objInfoFile.GetPrivateProfileString("TimeZoon", "StartTime");
                string endTm = objInfoFile.GetPrivateProfileString("TimeZoon", "EndTime");

                string[] stParse = stTm.Split(new char[] { ':' });
                string[] endParse = endTm.Split(new char[] { ':' });

                DateTime dt = DateTime.Now;
                DateTime st = new DateTime(dt.Year, dt.Month, dt.Day, int.Parse(stParse[0]), int.Parse(stParse[1]), int.Parse(stParse[2]));
                DateTime end = new DateTime(dt.Year, dt.Month, dt.Day, int.Parse(endParse[0]), int.Parse(endParse[1]), int.Parse(endParse[2]));

                if (st < dt && dt < end)
                {
                    timeFlag = true;
                }
            }
            return timeFlag;
        }
    }
}
