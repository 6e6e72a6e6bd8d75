/*
 * Drives the program's periodic work with the winmm multimedia timer, armed as a one-shot event
 * and re-armed from its own callback. SendModuleForm must run first: it stores the form, sets the
 * interval in milliseconds and creates the Stopwatch used for logging. TimerStart raises the timer
 * resolution to the device minimum and arms the first event; TimerProc logs the time since the
 * last tick, runs the form's timerProc on the UI thread, and re-arms if no stop happened
 * meanwhile. TimerEnd kills the pending event and restores the resolution. lTimerEventID is the
 * shared state: IntPtr.Zero means stopped.
 */
namespace OBJECT_EDITOR
{
    using System;
    using System.Diagnostics;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;
    using TELOPON;

    static class Module1
    {
        //TimerProcDelegate型の宣言
        public delegate void TimerProcDelegate(IntPtr uID, int uMsg, int dwUser, int dw1, int dw2);

        //timeSetEvent関数の宣言
        [DllImport("winmm.dll")]
        public static extern IntPtr timeSetEvent(int uDelay, int uResolution, TimerProcDelegate lpFunction, int dwUser, int uFlags);

        //timeKillEvent関数の宣言
        [DllImport("winmm.dll")]
        public static extern int timeKillEvent(IntPtr uID);

        //timeBeginPeriod関数の宣言
        [DllImport("winmm.dll")]
        public static extern int timeBeginPeriod(int uPeriod);

        //timeEndPeriod関数の宣言
        [DllImport("winmm.dll")]
        public static extern int timeEndPeriod(int uPeriod);

        //TIMECAPS型の宣言
        private struct TIMECAPS
        {
            /// <summary>
            /// Filled by timeGetDevCaps; only wPeriodMin is used, as the resolution passed to
            /// timeBeginPeriod and timeEndPeriod.
            /// </summary>
            public uint wPeriodMin;
            public uint wPeriodMax;
        }

        //timeGetDevCaps関数の宣言
        [DllImport("winmm.dll")]
        private static extern int timeGetDevCaps(ref TIMECAPS lpTimeCaps, int uSize);

        //タイマのデリゲートインスタンスを作成
        private static TimerProcDelegate Proc = new TimerProcDelegate(TimerProc);

        //イベント用変数
        public static IntPtr lTimerEventID = IntPtr.Zero;

        //最小単位を格納する変数
        public static uint iPeriod = 1;

        //時刻を格納する変数たち
        public static int iMinute = 0;
        public static int iSecond = 0;
        public static int iMSecond = 0;

        //タイマー時間取得ファイルの値を代入する用
        //値の初期値０で割り算した際にエラーが発生しないように変更
        private static int iMoveTm = 10;

        public static Stopwatch sw;

        //タイマ処理を呼び出すフォーム
        private static TeloponForm ModuleForm;


        //タイマ開始メソッド
        public static void TimerStart()
        {
            // A nonzero ID means a timer is already pending, so a second start is ignored.
            if (lTimerEventID == IntPtr.Zero)
            {
                Console.WriteLine("TimerStart()");
                TIMECAPS tTimeCap = new TIMECAPS();

                timeGetDevCaps(ref tTimeCap, Marshal.SizeOf(tTimeCap));

                //最小分解能を格納しておく
                iPeriod = tTimeCap.wPeriodMin;

                // 最小分解能を設定
                timeBeginPeriod((int)iPeriod);

                //タイマ設定時間をファイルから取得した値に変更
                lTimerEventID = timeSetEvent(iMoveTm, 0, Proc, 0, 0);

                // sw exists only after SendModuleForm, so starting before that call throws here.
                sw.Start();
            }
        }

        //タイマ終了メソッド
        public static void TimerEnd()
        {
            // Zero means stopped, so calling TimerEnd twice is harmless; the Zero also tells a
            // running TimerProc not to re-arm.
            if (lTimerEventID != IntPtr.Zero)
            {
                Console.WriteLine("TimerEnd()");
                //タイマーのイベントを削除
                timeKillEvent(lTimerEventID);

                //使用されていた最小分解能を開放
                timeEndPeriod((int)iPeriod);

                //lTimerEventIDを初期化
                lTimerEventID = IntPtr.Zero;


                sw.Stop();
            }            
        }


        public static void SendModuleForm(Form AForm, int moveTm)
        {
            //値を代入する
            ModuleForm = (TeloponForm)AForm;
            // Sets the delay in milliseconds for every later arm; until this runs, the delay stays
            // 10.
            iMoveTm = moveTm;

            sw = new Stopwatch();
        }

        //再描画用のデリゲートの宣言
        public delegate void RefreshDelegate();

        //タイマでPictureBoxのRefreshを呼ぶためのメソッドを格納
        public static void PicBoxRefresh()
        {
            ModuleForm.timerProc();
        }


        //タイマ時に動作するメソッド
        public static void TimerProc(IntPtr uTimerID, int uMsg, int dwUser, int dw1, int dw2)
        {
            // Skips callbacks whose ID no longer matches, such as one arriving after TimerEnd
            // cleared the ID.
            if ((lTimerEventID == uTimerID) && (lTimerEventID != IntPtr.Zero))
            {
                // Prints the milliseconds since the previous tick, then restarts the measurement.
                sw.Stop();
                Console.WriteLine(sw.ElapsedMilliseconds);
                sw.Reset();
                sw.Start();

                //タイマでPictureBoxのRefresh(再描画を行う)を行うための処理
                try
                {
                    // Invoke waits until timerProc finishes on the UI thread, so the next event is
                    // armed only after the work; exceptions, such as one from a closed form, are
                    // discarded.
                    ModuleForm.Invoke(new RefreshDelegate(PicBoxRefresh));
                }
                catch
                {
                    //例外が出ても気にしない
                }

                // Processes pending messages on the timer callback's thread and sleeps 1 ms before
                // re-arming.
                Application.DoEvents();
                Thread.Sleep(1);

                //タイマ設定時間をファイルから取得した値に変更（その間にTimerEndで止められていない場合）
                if (lTimerEventID == uTimerID)
                {
                    // The new ID replaces the old one; if TimerEnd ran during the work the ID is
                    // Zero, no longer equal to uTimerID, and no new event is armed.
                    lTimerEventID = timeSetEvent(iMoveTm, 0, Proc, 0, 0);
                }
            }
        }
    }
}
