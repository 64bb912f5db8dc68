/*
 * Drives a ShutdownTimer MainForm through its buttons and its closing, reading its private
 * controls and fields by reflection. Each test checks the labels and the arguments the form passes
 * to the shutdown command. The static constructor puts a stubs folder first on PATH, so a script
 * from there answers that command and writes each call's arguments as a line in the file named by
 * SHUTDOWN_LOG. Modal boxes are answered by a timer armed before the click that opens them, and
 * the countdown is advanced by pumping the message loop.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using ShutdownTimer;
using Xunit;

namespace Tests
{
    // The window tests share one display and the process's PATH, so they run one at a time.
    [Collection("Window")]
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Each test gets a fresh log, and Logged counts its lines.
        /// </summary>
        private readonly string log = Path.GetTempFileName();
        private readonly MainForm form;
        private string answeredCaption;
        /// <summary>
        /// Set from the start so that Dispose can stop it even when a test never calls Answer,
        /// which replaces it.
        /// </summary>
        private System.Windows.Forms.Timer answering = new System.Windows.Forms.Timer();

        static MainFormTests()
        {
            // No test may reach the machine's real shutdown: the stand-in comes first on PATH.
            string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs"));
            // Throwing here fails every test in the class before any form is made.
            if (!File.Exists(Path.Combine(stubs, "shutdown")))
                throw new InvalidOperationException("The shutdown stand-in is missing from " + stubs);
            Environment.SetEnvironmentVariable("PATH", stubs + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH"));
        }

        public MainFormTests()
        {
            // Set before the form exists, so each command the form starts inherits this test's log
            // path.
            Environment.SetEnvironmentVariable("SHUTDOWN_LOG", log);
            form = new MainForm();
            form.Show();
        }

        public void Dispose()
        {
            // Both timers are stopped before the form is disposed, so neither ticks against it.
            Field<System.Windows.Forms.Timer>("countdownTimer").Stop();
            answering.Stop();
            form.Dispose();
            File.Delete(log);
            File.Delete(log + ".pending");
        }

        private T Field<T>(string name)
        {
            // A wrong name gives a null FieldInfo, and the test then fails with an exception.
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private void Click(string button)
        {
            Field<Button>(button).PerformClick();
        }

        // The stand-in runs as a process of its own: waits for the lines expected, then a little
        // longer, so that a line too many shows too.
        private string[] Logged(int count)
        {
            // Polls every 50 ms, up to 100 times (about 5 seconds), until at least count lines are
            // in the log.
            for (int i = 0; i < 100 && File.ReadAllLines(log).Length < count; i++)
                Thread.Sleep(50);
            Thread.Sleep(500);
            return File.ReadAllLines(log);
        }

        private void Pump(int milliseconds)
        {
            // The test holds the UI thread, so DoEvents is what lets the form's timer ticks run; a
            // plain Sleep would freeze the countdown.
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        // Answers the next message box, which is modal, from a timer that ticks inside its loop.
        private void Answer(DialogResult result)
        {
            // Kept in answering so Dispose can stop it if no box ever opens.
            System.Windows.Forms.Timer timer = answering = new System.Windows.Forms.Timer();
            timer.Interval = 200;
            timer.Tick += (sender, e) =>
            {
                // Any open form other than the main one is taken as the box; its caption is kept
                // for the test, and setting DialogResult closes it and returns that result to the
                // code that showed it.
                Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form);
                if (box != null)
                {
                    // Stopped before answering, so a later tick cannot answer another box.
                    timer.Stop();
                    answeredCaption = box.Text;
                    box.DialogResult = result;
                }
            };
            timer.Start();
        }

        // Start and the minutes box are enabled while no timer runs, Stop and Cancel while one does.
        private void AssertRunning(bool running)
        {
            Assert.Equal(!running, Field<Button>("btnStart").Enabled);
            Assert.Equal(!running, Field<NumericUpDown>("numMinutes").Enabled);
            Assert.Equal(running, Field<Button>("btnStop").Enabled);
            Assert.Equal(running, Field<Button>("btnCancel").Enabled);
        }

        [Fact]
        public void StartSchedulesTheShutdown()
        {
            Click("btnStart");

            // The default of 10 minutes reaches the command as 600 seconds.
            Assert.Equal(new[] { "/s /t 600" }, Logged(1));
            Assert.Equal("Shutdown scheduled in 10 minute(s)", Field<Label>("lblStatus").Text);
            AssertRunning(true);
        }

        [Fact]
        public void CountdownWarnsInTheLastMinuteAndEndsAtZero()
        {
            Field<NumericUpDown>("numMinutes").Value = 1;
            Click("btnStart");
            // Just over two seconds of ticks takes one minute down to 00:5x, and in the last
            // minute the label turns red and the form stays on top.
            Pump(2200);

            Label remaining = Field<Label>("lblTimeRemaining");
            Assert.Matches("^Time remaining: 00:5[0-9]$", remaining.Text);
            Assert.Equal(Color.Red, remaining.ForeColor);
            Assert.True(form.TopMost);

            // Sets the countdown straight to zero rather than waiting a minute, so the next tick
            // shows the shutting-down texts.
            typeof(MainForm).GetField("remainingSeconds", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, 0);
            Pump(1500);
            Assert.Equal("Shutting down...", remaining.Text);
            Assert.Equal("PC is shutting down now!", Field<Label>("lblStatus").Text);
        }

        [Fact]
        public void StopHaltsTheCountdownAndLeavesTheShutdownPending()
        {
            Click("btnStart");
            Click("btnStop");

            Assert.Equal("Timer stopped", Field<Label>("lblStatus").Text);
            AssertRunning(false);
            // Stop logs no /a, so the scheduled shutdown is left in place.
            Assert.Equal(new[] { "/s /t 600" }, Logged(1));

            // The command refuses a new schedule while that one is pending: no countdown starts.
            Field<NumericUpDown>("numMinutes").Value = 5;
            // Armed before the click, because the Error box is modal and Click does not return
            // until it is answered.
            Answer(DialogResult.OK);
            Click("btnStart");

            Assert.Equal("Error", answeredCaption);
            Assert.Equal("Timer stopped", Field<Label>("lblStatus").Text);
            AssertRunning(false);
            // The 300-second call is still made and logged even though it ends in the Error box.
            Assert.Equal(new[] { "/s /t 600", "/s /t 300" }, Logged(2));
        }

        [Fact]
        public void CancelAbortsTheShutdownAndResetsTheForm()
        {
            Click("btnStart");
            Answer(DialogResult.OK);
            // Cancel sends /a and shows a box captioned Cancelled.
            Click("btnCancel");

            Assert.Equal("Cancelled", answeredCaption);
            Assert.Equal("Timer stopped", Field<Label>("lblStatus").Text);
            AssertRunning(false);
            Assert.Equal(new[] { "/s /t 600", "/a" }, Logged(2));

            // Nothing is pending any more, so closing asks nothing.
            Answer(DialogResult.Cancel);
            // The caption is still Cancelled after Close, which shows that closing opened no box
            // and the Cancel answer went unused.
            form.Close();
            Assert.True(form.IsDisposed);
            Assert.Equal("Cancelled", answeredCaption);
        }

        /// <summary>
        /// Each row gives whether Stop was clicked first, the answer to the Timer Running box,
        /// whether the form closes, and the lines expected: Cancel keeps the form open, Yes closes
        /// it and sends /a, and No closes it while leaving the shutdown scheduled.
        /// </summary>
        [Theory]
        [InlineData(false, DialogResult.Cancel, false, new[] { "/s /t 600" })]
        [InlineData(false, DialogResult.Yes, true, new[] { "/s /t 600", "/a" })]
        [InlineData(false, DialogResult.No, true, new[] { "/s /t 600" })]
        [InlineData(true, DialogResult.Yes, true, new[] { "/s /t 600", "/a" })]
        public void ClosingWhileAShutdownIsPendingAsksFirst(bool stopped, DialogResult answer, bool closes, string[] logged)
        {
            Click("btnStart");
            if (stopped)
                Click("btnStop");
            Answer(answer);
            form.Close();

            Assert.Equal("Timer Running", answeredCaption);
            Assert.Equal(closes, form.IsDisposed);
            // Logged waits for the expected number of lines, then a little longer, so one line too
            // many also fails the check.
            Assert.Equal(logged, Logged(logged.Length));
        }
    }
}
