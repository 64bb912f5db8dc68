/*
 * Schedules a Windows shutdown through the shutdown command and mirrors its countdown in a small
 * fixed dialog. Start hands the chosen delay to the OS, then starts a one-second UI timer that
 * counts remainingSeconds down on the label and progress bar. Stop only halts that display, while
 * Cancel Shutdown also runs the abort command, and both restore the controls through StopTimer.
 * isRunning is set by Start and cleared only by Cancel, and it decides whether closing the form
 * first asks about aborting the pending shutdown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace ShutdownTimer
{
    public class MainForm : Form
    {
        private Timer countdownTimer;
        /// <summary>
        /// Seconds left in the displayed countdown; set by Start and lowered once per tick, never
        /// below zero.
        /// </summary>
        private int remainingSeconds;
        private bool isRunning = false;

        private Label lblTitle;
        private NumericUpDown numMinutes;
        private Label lblMinutes;
        private Button btnStart;
        private Button btnStop;
        private Button btnCancel;
        private Label lblStatus;
        private Label lblTimeRemaining;
        private ProgressBar progressBar;

        public MainForm()
        {
            InitializeComponent();
            // A Windows Forms timer, so Tick runs on the UI thread and can update the controls
            // directly.
            countdownTimer = new Timer();
            countdownTimer.Interval = 1000; // 1 second
            countdownTimer.Tick += CountdownTimer_Tick;
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();

            // Form properties
            this.Text = "Shutdown Timer";
            this.Size = new Size(400, 300);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.BackColor = Color.FromArgb(240, 240, 240);
            
            // Set icon
            try 
            {
                this.Icon = new Icon("D:\\playground\\shutdown_timer_icon.ico");
            }
            catch (Exception ex)
            {
                Console.WriteLine("Icon not found: " + ex.Message);
            }

            // Title label
            lblTitle = new Label();
            lblTitle.Text = "PC Shutdown Timer";
            lblTitle.Font = new Font("Arial", 16, FontStyle.Bold);
            lblTitle.Location = new Point(50, 20);
            lblTitle.Size = new Size(300, 30);
            lblTitle.TextAlign = ContentAlignment.MiddleCenter;
            lblTitle.ForeColor = Color.FromArgb(50, 50, 50);

            // Minutes label
            lblMinutes = new Label();
            lblMinutes.Text = "Minutes:";
            lblMinutes.Location = new Point(50, 70);
            lblMinutes.Size = new Size(60, 20);

            // Minutes input
            numMinutes = new NumericUpDown();
            numMinutes.Location = new Point(120, 68);
            numMinutes.Size = new Size(80, 23);
            numMinutes.Minimum = 1;
            numMinutes.Maximum = 1440; // 24 hours
            numMinutes.Value = 10;

            // Start button
            btnStart = new Button();
            btnStart.Text = "Start Timer";
            btnStart.Location = new Point(50, 110);
            btnStart.Size = new Size(100, 35);
            btnStart.BackColor = Color.FromArgb(76, 175, 80);
            btnStart.ForeColor = Color.White;
            btnStart.FlatStyle = FlatStyle.Flat;
            btnStart.Click += BtnStart_Click;

            // Stop button
            btnStop = new Button();
            btnStop.Text = "Stop Timer";
            btnStop.Location = new Point(160, 110);
            btnStop.Size = new Size(100, 35);
            btnStop.BackColor = Color.FromArgb(244, 67, 54);
            btnStop.ForeColor = Color.White;
            btnStop.FlatStyle = FlatStyle.Flat;
            btnStop.Click += BtnStop_Click;
            btnStop.Enabled = false;

            // Cancel shutdown button
            btnCancel = new Button();
            btnCancel.Text = "Cancel Shutdown";
            btnCancel.Location = new Point(270, 110);
            btnCancel.Size = new Size(100, 35);
            btnCancel.BackColor = Color.FromArgb(255, 152, 0);
            btnCancel.ForeColor = Color.White;
            btnCancel.FlatStyle = FlatStyle.Flat;
            btnCancel.Click += BtnCancel_Click;
            btnCancel.Enabled = false;

            // Status label
            lblStatus = new Label();
            lblStatus.Text = "Ready to start timer";
            lblStatus.Location = new Point(50, 160);
            lblStatus.Size = new Size(300, 20);
            lblStatus.TextAlign = ContentAlignment.MiddleCenter;

            // Time remaining label
            lblTimeRemaining = new Label();
            lblTimeRemaining.Text = "";
            lblTimeRemaining.Location = new Point(50, 185);
            lblTimeRemaining.Size = new Size(300, 25);
            lblTimeRemaining.TextAlign = ContentAlignment.MiddleCenter;
            lblTimeRemaining.Font = new Font("Arial", 12, FontStyle.Bold);
            lblTimeRemaining.ForeColor = Color.FromArgb(244, 67, 54);

            // Progress bar
            progressBar = new ProgressBar();
            progressBar.Location = new Point(50, 220);
            progressBar.Size = new Size(300, 20);
            progressBar.Style = ProgressBarStyle.Continuous;

            // Add controls
            this.Controls.Add(lblTitle);
            this.Controls.Add(lblMinutes);
            this.Controls.Add(numMinutes);
            this.Controls.Add(btnStart);
            this.Controls.Add(btnStop);
            this.Controls.Add(btnCancel);
            this.Controls.Add(lblStatus);
            this.Controls.Add(lblTimeRemaining);
            this.Controls.Add(progressBar);

            this.ResumeLayout(false);
        }

        private void BtnStart_Click(object sender, EventArgs e)
        {
            // The NumericUpDown bounds keep this between 1 and 1440, so the delay passed below
            // ranges from 60 to 86400 seconds; the default of 10 gives "/s /t 600".
            int minutes = (int)numMinutes.Value;
            remainingSeconds = minutes * 60;
            
            try
            {
                // The OS runs its own countdown from this argument, so the shutdown happens
                // whether or not this form's timer keeps ticking. It refuses a new one while one
                // is still pending, as after Stop; the form then reports the error instead.
                Process shutdown = Process.Start("shutdown", "/s /t " + remainingSeconds.ToString());
                shutdown.WaitForExit();
                if (shutdown.ExitCode != 0)
                    throw new Exception("shutdown exited with code " + shutdown.ExitCode);
                
                // Every state change comes after the exit-code check, so a failed call leaves the
                // form idle and only shows the error.
                isRunning = true;
                progressBar.Maximum = remainingSeconds;
                progressBar.Value = remainingSeconds;
                
                btnStart.Enabled = false;
                btnStop.Enabled = true;
                btnCancel.Enabled = true;
                numMinutes.Enabled = false;
                
                lblStatus.Text = "Shutdown scheduled in " + minutes + " minute(s)";
                countdownTimer.Start();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error scheduling shutdown: " + ex.Message, "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void BtnStop_Click(object sender, EventArgs e)
        {
            StopTimer();
        }

        private void BtnCancel_Click(object sender, EventArgs e)
        {
            try
            {
                // The abort command is not waited on, so the form resets and reports success
                // whatever its exit code.
                Process.Start("shutdown", "/a");
                isRunning = false;
                StopTimer();
                MessageBox.Show("Shutdown cancelled successfully!", "Cancelled", 
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error cancelling shutdown: " + ex.Message, "Error", 
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Shared by Stop and Cancel; it resets the controls but leaves isRunning as it was.
        /// </summary>
        private void StopTimer()
        {
            countdownTimer.Stop();
            
            btnStart.Enabled = true;
            btnStop.Enabled = false;
            btnCancel.Enabled = false;
            numMinutes.Enabled = true;
            
            lblStatus.Text = "Timer stopped";
            lblTimeRemaining.Text = "";
            progressBar.Value = 0;
        }

        private void CountdownTimer_Tick(object sender, EventArgs e)
        {
            if (remainingSeconds > 0)
            {
                // Example: at 126 it drops to 125, shown as 02:05, and the progress bar moves to
                // the same value against its maximum.
                remainingSeconds--;
                progressBar.Value = remainingSeconds;
                
                int minutes = remainingSeconds / 60;
                int seconds = remainingSeconds % 60;
                lblTimeRemaining.Text = "Time remaining: " + minutes.ToString("D2") + ":" + seconds.ToString("D2");
                
                // In the last minute the window is kept above others; StopTimer does not undo the
                // red colour or TopMost.
                if (remainingSeconds <= 60)
                {
                    lblTimeRemaining.ForeColor = Color.Red;
                    this.TopMost = true;
                }
            }
            else
            {
                // Reaching zero only stops the display; the shutdown itself is left to the OS
                // countdown.
                countdownTimer.Stop();
                lblTimeRemaining.Text = "Shutting down...";
                lblStatus.Text = "PC is shutting down now!";
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            if (isRunning)
            {
                DialogResult result = MessageBox.Show(
                    "Timer is still running. Do you want to cancel the shutdown before closing?",
                    "Timer Running",
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Warning);
                
                // Yes aborts the OS shutdown, ignoring any failure, and closes; No closes and
                // leaves the shutdown pending; Cancel keeps the form open.
                if (result == DialogResult.Yes)
                {
                    try
                    {
                        Process.Start("shutdown", "/a");
                    }
                    catch { }
                }
                else if (result == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            
            base.OnFormClosing(e);
        }
    }
}
