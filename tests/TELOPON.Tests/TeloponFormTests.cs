/*
 * Exercises TeloponForm's display logic through reflection. StartBehindCheck builds the form,
 * detaches its Load handler, sets the private initSetFile, autoRebootInfo and scrollLine fields,
 * and calls DispInit. Tests then drive timer1_Tick and timerProc by hand and read private fields
 * to check images, background colours, object switching and scroll positions. CopyData makes a
 * temporary copy of the shipped data so tests can edit object settings, and Dispose stops
 * Module1's timer, disposes the form and deletes that copy. Parallel runs are disabled for the
 * whole assembly because these tests share the current directory, Module1's static state and the
 * UI.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TELOPON.Tests
{
    using OBJECT_EDITOR;

    // TeloponForm_Load の PRODUCT_ID チェックより後ろ（表示処理）のテスト
    public class TeloponFormTests : IDisposable
    {
        private const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;
        private TeloponForm form;
        private string tempDir;

        /// <summary>
        /// Looks the field up on obj's runtime type, public and static fields excluded. A wrong
        /// name makes GetField return null, and the call then throws; a wrong T fails the cast.
        /// </summary>
        private static T Get<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, Private).GetValue(obj);
        }

        // TeloponForm_Load のチェック後と同じ順で初期化する（Load ハンドラは外す）
        private TeloponForm StartBehindCheck(string iniPath)
        {
            // ObjInfoFilePath in the shipped ini is the relative "ObjData", and file APIs resolve
            // relative paths against the current directory.
            Directory.SetCurrentDirectory(AppDomain.CurrentDomain.BaseDirectory);
            form = new TeloponForm();
            // A delegate built from the same instance and method equals the one the designer
            // subscribed, so -= removes it and Show does not run TeloponForm_Load.
            form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, typeof(TeloponForm).GetMethod("TeloponForm_Load", Private));

            var initSetFile = new DispIniFile(iniPath);
            var autoRebootInfo = new DispAutoRebootInfo();
            // The fields are filled in the same order as the load code after the check, and Show
            // comes last, once DispInit has run.
            typeof(TeloponForm).GetField("initSetFile", Private).SetValue(form, initSetFile);
            typeof(TeloponForm).GetField("autoRebootInfo", Private).SetValue(form, autoRebootInfo);
            // The bool from init is ignored, so a failed read of the reboot time goes unnoticed
            // here.
            autoRebootInfo.init(initSetFile);
            typeof(TeloponForm).GetField("scrollLine", Private).SetValue(form, new DispScrollLine());
            typeof(TeloponForm).GetMethod("DispInit", Private).Invoke(form, null);
            form.Show();
            return form;
        }

        // 同梱のTELOPON.iniとオブジェクト1,2のデータを一時フォルダにコピーし、そのTELOPON.iniのパスを返す
        private string CopyData()
        {
            // A non-null tempDir also tells Dispose to delete the folder.
            tempDir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            CopyFolder(Path.Combine(baseDir, "ObjData", "1"), ObjectDir(1));
            CopyFolder(Path.Combine(baseDir, "ObjData", "2"), ObjectDir(2));

            string ini = Path.Combine(tempDir, "TELOPON.ini");
            File.Copy(Path.Combine(baseDir, "TELOPON.ini"), ini);
            var initSetFile = new DispIniFile(ini);
            // Both data paths are pointed at the temporary copy, so edits made by tests never
            // touch the shipped object folders. Only objects 1 and 2 are copied.
            initSetFile.WritePrivateProfileString("ObjInfoFile", "ObjInfoFilePath", Path.Combine(tempDir, "ObjData"));
            initSetFile.WritePrivateProfileString("ScrollMsgFile", "ScrollMsgFilePath", Path.Combine(tempDir, "ObjData"));
            return ini;
        }

        /// <summary>
        /// Only top-level files are copied. File.Copy throws if a target file already exists, so
        /// each destination must be empty or new.
        /// </summary>
        private static void CopyFolder(string src, string dest)
        {
            Directory.CreateDirectory(dest);
            foreach (string file in Directory.GetFiles(src))
            {
                File.Copy(file, Path.Combine(dest, Path.GetFileName(file)));
            }
        }

        private string ObjectDir(int objectNo)
        {
            return Path.Combine(tempDir, "ObjData", objectNo.ToString());
        }

        private DispIniFile ObjectIni(int objectNo)
        {
            return new DispIniFile(Path.Combine(ObjectDir(objectNo), "common.ini"));
        }

        /// <summary>
        /// Calls the tick handler directly with a null sender, so each step runs synchronously
        /// without any running timer.
        /// </summary>
        private void Tick()
        {
            typeof(TeloponForm).GetMethod("timer1_Tick", Private).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        // スクロール表示が終わるまでスクロールさせる
        private void ScrollToEnd()
        {
            var scrollLine = Get<DispScrollLine>(form, "scrollLine");
            // The 10000 cap stops an endless loop. If scrolling never ends, the assertion that
            // follows fails.
            for (int i = 0; i < 10000 && scrollLine.GetDispStat() == ScrollDispStat.Scroll; i++)
            {
                form.timerProc();
            }
            Assert.Equal(ScrollDispStat.ScrollEnd, scrollLine.GetDispStat());
        }

        // オブジェクト1の表示が終わり次のオブジェクトに移るまで、スクロールを終えてタイマ処理を進める
        private int TickUntilNextObject()
        {
            // objDispCnt stays 0 while object 1 is shown. Each round finishes the scroll and ticks
            // once, up to 60 rounds, and the loop returns the first index that differs from 0,
            // such as 1 for the second object.
            for (int i = 0; i < 60 && Get<int>(form, "objDispCnt") == 0; i++)
            {
                ScrollToEnd();
                Tick();
            }
            return Get<int>(form, "objDispCnt");
        }

        /// <summary>
        /// Handles this thread's pending messages for the given time, 5 ms at a time, so
        /// message-driven work can run while the test waits.
        /// </summary>
        private static void Pump(int milliseconds)
        {
            var sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < milliseconds)
            {
                Application.DoEvents();
                Thread.Sleep(5);
            }
        }

        public void Dispose()
        {
            // TimerEnd runs first so Module1's timer is stopped even when a test failed before its
            // own TimerEnd.
            Module1.TimerEnd();
            if (form != null)
            {
                form.Dispose();
            }
            if (tempDir != null)
            {
                Directory.Delete(tempDir, true);
            }
        }

        [Fact]
        public void TimerTickShowsImagesForTheirSecondsThenTheNextObject()
        {
            StartBehindCheck(TeloponForm.DefaultInifilePath);
            var cm = Get<DispCMChangeInfo[]>(form, "dispCMChangeInfo");
            var scrollLine = Get<DispScrollLine>(form, "scrollLine");

            // The first tick shows object 1: background (0, 64, 128), image 1, and a scroll in
            // progress.
            Tick();
            Assert.Equal(Color.FromArgb(0, 64, 128).ToArgb(), form.BackColor.ToArgb());
            Assert.Equal(1, cm[0].dispNo);
            Assert.Equal(ScrollDispStat.Scroll, scrollLine.GetDispStat());

            // 画像1は5秒（200msで25回）表示する
            ScrollToEnd();
            // The first tick plus these 24 make 25 ticks of 200 ms, and image 1 is still shown.
            // The 26th tick switches to image 2.
            for (int i = 0; i < 24; i++)
            {
                Tick();
            }
            Assert.Equal(1, cm[0].dispNo);
            Tick();
            Assert.Equal(2, cm[0].dispNo);

            // 最後の画像の後は次のオブジェクト
            Assert.Equal(1, TickUntilNextObject());
            Tick();
            Assert.Equal(Color.FromArgb(0, 128, 0).ToArgb(), form.BackColor.ToArgb());
            Assert.Equal(ScrollDispStat.Scroll, scrollLine.GetDispStat());
        }

        [Fact]
        public void TimerTickSkipsDisabledObjectsAndObjectsOutOfTime()
        {
            string ini = CopyData();
            // Objects 3 and 4 are copies of 1 and 2. Object 2 gets DispSet 0, object 3 gets
            // TimeSet 0 with EndTime 00:00:00, and object 4 gets a background of (1, 2, 3) so it
            // can be recognised.
            CopyFolder(ObjectDir(1), ObjectDir(3));
            CopyFolder(ObjectDir(2), ObjectDir(4));
            ObjectIni(2).WritePrivateProfileString("DispSet", "DispSet", "0");
            ObjectIni(3).WritePrivateProfileString("TimeSet", "TimeSet", "0");
            ObjectIni(3).WritePrivateProfileString("TimeZoon", "EndTime", "00:00:00");
            ObjectIni(4).WritePrivateProfileString("DispSet", "BackColor", "1,2,3");
            StartBehindCheck(ini);

            // Both edited objects are expected to be skipped, so the object after object 1 is
            // index 3, the fourth object.
            Assert.Equal(3, TickUntilNextObject());
            Tick();
            Assert.Equal(Color.FromArgb(1, 2, 3).ToArgb(), form.BackColor.ToArgb());
        }

        [Fact]
        public void ScrollMessageSplitsAndMovesByMode()
        {
            StartBehindCheck(TeloponForm.DefaultInifilePath);
            var scrollLine = Get<DispScrollLine>(form, "scrollLine");
            var scrollMsg = Get<DispScrollMsg>(scrollLine, "scrollMsg");
            var richText = Get<RichTextBox[]>(scrollMsg, "richText");
            var scrollBase = Get<PictureBox>(scrollMsg, "scrollBase");

            // モード1: 8文字ずつのボックスが右端から入り、最後のボックスが出るまで流れる
            scrollLine.SetMessage(1, 1);
            // The message is split into four boxes of up to 8 characters, the last holding only
            // "。".
            Assert.Equal(4, Get<int>(scrollMsg, "rtbNum"));
            Assert.Equal("本日はテロポンを", richText[0].Text);
            Assert.Equal("。", richText[3].Text);
            Assert.Equal(scrollBase.Width, richText[0].Left);
            Assert.True(scrollBase.Visible);

            // (MoveWid 45 + SpeedChange3 20) / 10 = 6, 余り5を持ち越して次は7
            scrollLine.Scroll();
            Assert.Equal(scrollBase.Width - 6, richText[0].Left);
            // Boxes are chained so that each one starts 1 pixel after the previous box's Right.
            Assert.Equal(richText[0].Right + 1, richText[1].Left);
            scrollLine.Scroll();
            // After the first step's remainder is carried, the second step is 7, so the box is 6 +
            // 7 = 13 pixels in from the edge.
            Assert.Equal(scrollBase.Width - 13, richText[0].Left);
            ScrollToEnd();
            // This mode ends only when the last box is fully past the left edge.
            Assert.True(richText[3].Right <= 0);

            // モード2: 先頭のボックスが左端に着くまで
            scrollLine.SetMessage(2, 1);
            ScrollToEnd();
            // A step is 6 or 7 pixels, so the first box is expected to stop at most 9 pixels past
            // the left edge.
            Assert.InRange(richText[0].Left, -9, 0);

            // モード3: 先頭のボックスを左端に固定
            scrollLine.SetMessage(1, 2);
            scrollLine.Scroll();
            Assert.Equal(0, richText[0].Left);
            Assert.Equal(ScrollDispStat.ScrollEnd, scrollLine.GetDispStat());
        }

        [Fact]
        public void EmptyMessageHidesTheScrollArea()
        {
            string ini = CopyData();
            // With object 1's msg2.txt emptied, SetMessage(1, 1) still shows the area, while
            // SetMessage(1, 2) is expected to hide scrollBase and end the scroll at once.
            File.WriteAllText(Path.Combine(ObjectDir(1), "msg2.txt"), "");
            StartBehindCheck(ini);
            var scrollLine = Get<DispScrollLine>(form, "scrollLine");

            scrollLine.SetMessage(1, 1);
            Assert.True(Get<PictureBox>(Get<DispScrollMsg>(scrollLine, "scrollMsg"), "scrollBase").Visible);
            scrollLine.SetMessage(1, 2);
            Assert.False(Get<PictureBox>(Get<DispScrollMsg>(scrollLine, "scrollMsg"), "scrollBase").Visible);
            Assert.Equal(ScrollDispStat.ScrollEnd, scrollLine.GetDispStat());
        }

        [Fact]
        public void Module1TimerScrollsUntilTimerEnd()
        {
            StartBehindCheck(TeloponForm.DefaultInifilePath);
            var scrollLine = Get<DispScrollLine>(form, "scrollLine");
            var richText = Get<RichTextBox[]>(Get<DispScrollMsg>(scrollLine, "scrollMsg"), "richText");
            Tick();
            int start = richText[0].Left;

            // The form and the scroll line's timer are handed to Module1 before TimerStart, so the
            // timer moves this form's text, not any stepping by the test.
            Module1.SendModuleForm(form, scrollLine.GetTimer());
            Module1.lTimerEventID = IntPtr.Zero;
            Module1.TimerStart();
            Pump(1000);
            int moved = start - richText[0].Left;
            // More than 60 pixels in one second means more than ten steps of 6 pixels were taken.
            Assert.True(moved > 6 * 10, "moved " + moved);

            Module1.TimerEnd();
            // The first 200 ms lets messages that are already queued drain. The text must then
            // stay still for another 300 ms.
            Pump(200);
            int stopped = richText[0].Left;
            Pump(300);
            Assert.Equal(stopped, richText[0].Left);
        }

        [Fact]
        public void ShiftF10EndsTheProgram()
        {
            StartBehindCheck(TeloponForm.DefaultInifilePath);
            bool timedOut = false;
            // If Shift+F10 does not close the form within 5 seconds, this timer closes it and
            // flags a timeout, so Application.Run cannot hang the test run.
            var safety = new System.Windows.Forms.Timer { Interval = 5000 };
            safety.Tick += (s, e) => { timedOut = true; form.Close(); };
            safety.Start();
            // BeginInvoke runs the key press once Application.Run has started the message loop.
            // OnKeyDown is protected, so it is reached through Control by reflection.
            form.BeginInvoke((Action)(() =>
                typeof(Control).GetMethod("OnKeyDown", Private).Invoke(form, new object[] { new KeyEventArgs(Keys.F10 | Keys.Shift) })));

            Application.Run(form);
            safety.Dispose();
            Assert.False(timedOut);
        }
    }
}
