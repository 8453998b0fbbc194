/*
 * Shows the progress of a job that runs on another thread and accepts its reports through
 * IProgress. Every report is passed through RunOnUiThread, so it only touches controls on the
 * form's thread. The state lives in fields: step progress and its start time drive the time-left
 * estimate, and finished turns Stop into Close. Ready tells the worker the window has been shown.
 * HideAndClear puts the form back to its starting state so it can be reused.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// Progress window of a long job run by a background worker (DVD creation): a log of the
    /// steps, the progress of the running step and of the whole job, the time left or the
    /// percentage, and a Stop button that becomes Close once a result line has been added.
    /// Every report may come from the worker's thread.
    /// </summary>
    public class FormProgress : Form, IProgress
    {
        public delegate void StopProgressHandler();

        /// <summary>
        /// The names double as keys of the line icons in the image list, through ToString.
        /// </summary>
        public enum CommonIcons
        {
            ciGreenCheck,
            ciRedCross
        }

        private readonly StopProgressHandler stopHandler;
        private readonly Form owner;
        private readonly ILogWriter log;
        private readonly Label captionLabel, timeLabel;
        private readonly ListView linesView;
        private readonly ProgressBar stepBar, totalBar;
        private readonly Button stopButton;
        /// <summary>
        /// When the running step began; it restarts whenever the step progress goes down.
        /// </summary>
        private DateTime stepStart = DateTime.Now;
        /// <summary>
        /// Step progress as a percentage, always clamped to 0..100.
        /// </summary>
        private double stepProgress;
        private string caption = "";
        private bool finished;
        /// <summary>
        /// Volatile because the worker thread reads it; it becomes true once the window has been
        /// shown and false again after HideAndClear.
        /// </summary>
        private volatile bool ready;

        public FormProgress(StopProgressHandler stopHandler, Form owner, ILogWriter log)
        {
            this.stopHandler = stopHandler;
            this.owner = owner;
            this.log = log;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = false;
            StartPosition = owner != null ? FormStartPosition.CenterParent : FormStartPosition.CenterScreen;
            ClientSize = new Size(460, 300);

            captionLabel = new Label { Location = new Point(12, 10), Size = new Size(436, 18), AutoEllipsis = true };
            linesView = new ListView
            {
                Location = new Point(12, 32), Size = new Size(436, 150), View = View.Details,
                HeaderStyle = ColumnHeaderStyle.None, FullRowSelect = true, SmallImageList = new ImageList()
            };
            linesView.Columns.Add("", 410);
            // Blank placeholders for the result icons; the line colour tells success from failure.
            linesView.SmallImageList.Images.Add(CommonIcons.ciGreenCheck.ToString(), new Bitmap(16, 16));
            linesView.SmallImageList.Images.Add(CommonIcons.ciRedCross.ToString(), new Bitmap(16, 16));
            // The step bar counts tenths of a percent, e.g. 42.37% gives 423.
            stepBar = new ProgressBar { Location = new Point(12, 192), Size = new Size(436, 16), Maximum = 1000 };
            totalBar = new ProgressBar { Location = new Point(12, 214), Size = new Size(436, 16), Maximum = 100 };
            timeLabel = new Label { Location = new Point(12, 238), Size = new Size(300, 18) };
            stopButton = new Button { Location = new Point(368, 262), Size = new Size(80, 26), Text = "Stop" };
            stopButton.Click += OnStopClick;
            Controls.AddRange(new Control[] { captionLabel, linesView, stepBar, totalBar, timeLabel, stopButton });
            // The time-left estimate is shown by default.
            DisplayMode = ProgressDisplayMode.REMAIN_TIME;
        }

        /// <summary>The window title shows the percentage done before the caption.</summary>
        public bool ShowProgressInCaption { get; set; }

        public ProgressDisplayMode DisplayMode { get; set; }

        public bool Ready
        {
            get { return ready; }
        }

        /// <summary>Shows the window for the job named by <paramref name="caption"/> (modal or not).</summary>
        public void ShowProgressForm(string caption, bool modal)
        {
            this.caption = caption ?? "";
            captionLabel.Text = this.caption;
            Text = this.caption;
            stepStart = DateTime.Now;
            // ShowDialog blocks until the window closes; Show returns at once.
            if (modal)
                ShowDialog(owner);
            else
                Show(owner);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ready = true;
        }

        public void SetProgress(double percent)
        {
            RunOnUiThread(this, () =>
            {
                // Progress going down means a new step has begun, e.g. 100 followed by 3, so the
                // timing for the estimate starts over.
                if (percent < stepProgress)
                    stepStart = DateTime.Now;
                stepProgress = Math.Max(0.0, Math.Min(100.0, percent));
                stepBar.Value = (int)(stepProgress * 10);
                UpdateTexts();
            });
        }

        public void SetTotalProgress(int percent)
        {
            RunOnUiThread(this, () => totalBar.Value = Math.Max(0, Math.Min(100, percent)));
        }

        public void AddProcessString(ProcessingString line, bool replaceLast)
        {
            RunOnUiThread(this, () =>
            {
                // Lets a step's line be replaced, e.g. a running step by its result.
                if (replaceLast && linesView.Items.Count > 0)
                    linesView.Items.RemoveAt(linesView.Items.Count - 1);
                // A running step is shown in bold and ends in "...".
                ListViewItem item = new ListViewItem(line.IsRunningStep ? line.Text + "..." : line.Text) { ForeColor = line.Color };
                if (line.IsRunningStep)
                    item.Font = new Font(linesView.Font, FontStyle.Bold);
                AddLine(item);
            });
        }

        public void AddProcessString(string text)
        {
            AddProcessString(new ProcessingString(text, GetColor(ProgressColorKind.pckNormalString)), false);
        }

        /// <summary>Adds a result line with its icon; the job is over, so Stop becomes Close.</summary>
        public void AddProcessString(string text, CommonIcons icon, Color color)
        {
            RunOnUiThread(this, () =>
            {
                AddLine(new ListViewItem(text, icon.ToString()) { ForeColor = color });
                // From here on the time label shows the percentage, and Stop or closing the window
                // only hides the form.
                finished = true;
                stopButton.Text = "Close";
                UpdateTexts();
            });
        }

        public void RemoveLastProcessString()
        {
            RunOnUiThread(this, () =>
            {
                if (linesView.Items.Count > 0)
                    linesView.Items.RemoveAt(linesView.Items.Count - 1);
            });
        }

        public Color GetColor(ProgressColorKind kind)
        {
            switch (kind)
            {
                case ProgressColorKind.pckWarningString: return Color.DarkBlue;
                case ProgressColorKind.pckSuccess: return Color.DarkGreen;
                case ProgressColorKind.pckError: return Color.Firebrick;
                default: return SystemColors.WindowText;
            }
        }

        public void HideAndClear()
        {
            RunOnUiThread(this, () =>
            {
                // The caption and the display settings are kept; everything else goes back to its
                // starting state for the next job.
                Hide();
                linesView.Items.Clear();
                stepBar.Value = 0;
                totalBar.Value = 0;
                stepProgress = 0;
                finished = false;
                stopButton.Text = "Stop";
                ready = false;
            });
        }

        private void AddLine(ListViewItem item)
        {
            linesView.Items.Add(item);
            // Scrolls so the newest line is always in view.
            item.EnsureVisible();
        }

        private void UpdateTexts()
        {
            string percent = string.Format("{0:0}%", stepProgress);
            if (finished || DisplayMode == ProgressDisplayMode.dmShowProgress)
            {
                timeLabel.Text = percent;
            }
            else if (stepProgress > 0.5)
            {
                TimeSpan elapsed = DateTime.Now - stepStart;
                // Time left equals time spent multiplied by the part still to do, divided by the
                // part done: 25% after 60 s gives 60 × 75 / 25 = 180 s, shown as 00:03:00. Below
                // 0.5% no estimate is made, because dividing by so little progress would give wild
                // numbers.
                TimeSpan left = TimeSpan.FromSeconds(elapsed.TotalSeconds * (100.0 - stepProgress) / stepProgress);
                timeLabel.Text = string.Format("Time left: {0:hh\\:mm\\:ss}", left);
            }
            else
            {
                timeLabel.Text = "Time left: estimating...";
            }
            // The title shows the step percentage only when ShowProgressInCaption is set.
            Text = ShowProgressInCaption ? percent + " " + caption : caption;
        }

        private void OnStopClick(object sender, EventArgs e)
        {
            // Once finished, the button is Close and hides the form.
            if (finished)
            {
                HideAndClear();
                return;
            }
            if (log != null && log.IsDebugEnabled)
                log.Debug("FormProgress: stop requested");
            // Disabled while the handler runs, and re-enabled in finally even if the handler
            // throws.
            stopButton.Enabled = false;
            try
            {
                if (stopHandler != null)
                    stopHandler();
            }
            finally
            {
                stopButton.Enabled = true;
            }
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closing the window while the job runs stops the job.
            if (e.CloseReason == CloseReason.UserClosing && !finished && ready)
            {
                // The close is cancelled and turned into a stop request. A close after the job has
                // finished, before the window was shown, or for any other reason goes ahead.
                e.Cancel = true;
                OnStopClick(this, EventArgs.Empty);
                return;
            }
            base.OnFormClosing(e);
        }

        /// <summary>
        /// Runs action on the form's thread: at once on it, queued from another thread (once the
        /// window exists); not at all once the form is disposed.
        /// </summary>
        internal static void RunOnUiThread(Control form, Action action)
        {
            if (form.IsDisposed)
                return;
            if (form.InvokeRequired)
            {
                // BeginInvoke needs a window handle, so a report sent before the handle exists is
                // dropped.
                if (form.IsHandleCreated)
                    form.BeginInvoke(action);
                return;
            }
            // On the form's thread the action runs at once, before this method returns.
            action();
        }
    }
}
