/*
 * Shows a small non-modal progress window kept as one shared instance. A Start overload picks the
 * mode: text only, percent only, or both. BeforeStart shows the window once and sets which labels
 * are visible. SetText and PerformStep then update the labels, repaint and pump the message queue,
 * so the window stays current during long work on the UI thread. Stop closes the window and drops
 * the instance, so the next Instance access builds a fresh form.
 */
using System;
using System.ComponentModel;
using System.Drawing;
namespace ZalroZa.Interface.Forms
{
    /// <summary>
    /// Represents progressbar window.
    /// </summary>
    public class ProgressBar : System.Windows.Forms.Form
    {
        /// <summary>
        /// Stop clears this after closing the form, so Instance creates a new one on the next
        /// access.
        /// </summary>
        protected static ProgressBar _Instance;
        protected ProgressBarType _ProgressBarType;
        /// <summary>
        /// True from BeforeStart until Stop; SetText, PerformStep and Stop do nothing while it is
        /// false.
        /// </summary>
        protected bool _IsShown;

        /// <summary>
        /// Steps counted by PerformStep against the maximum set by InitPercent.
        /// </summary>
        protected int _MaximumValueForPercent;
        protected int _CurrentValueForPercent;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Property
        private System.Windows.Forms.Label Executed;
        private System.Windows.Forms.Label Percent;
        private System.Windows.Forms.Label Step;
        private System.Windows.Forms.Label StepIndicator;
        #endregion //Property
        #region Singleton

        /// <summary>
        /// Singleton.
        /// </summary>
        public static ProgressBar Instance
        {
            get
            {
                if (_Instance == null)
                {
                    _Instance = new ProgressBar();
                }
                return _Instance;
            }
        }

        /// <summary>
        /// Initializes a new instance of the System.Windows.Forms.Form class.
        /// </summary>
        protected ProgressBar()
        { InitializeComponent(); }
        #endregion //Singleton

        public bool IsShown
        {
            get { return _IsShown; }
        }

        /// <summary>
        /// Performs preparing for progress starting.
        /// </summary>
        protected void BeforeStart()
        {
            // A second Start while the window is shown skips the rest, so label visibility stays
            // as the first Start left it, though the caller still sets the mode field and resets
            // the percent counters.
            if (_IsShown) return;

            this._IsShown = true;
            this.ShowInTaskbar = false;
            // The window is owned by the window handle held in runtime settings, and Refresh
            // paints it at once.
            this.Show(ZalroZa.Settings.RuntimeSettings.Current.WindowHandle);
            this.Activate();
            this.Refresh();

            // PERCENT_TEXT shows both the percent labels and the step text, PERCENT shows only the
            // percent labels, and TEXT shows only the step text.
            switch (_ProgressBarType)
            {
                case ProgressBarType.PERCENT_TEXT: 
                    {
                        Percent.Visible = true;
                        Executed.Visible = true;
                        StepIndicator.Visible = true;
                        break;
                    }
                case ProgressBarType.PERCENT:
                    {
                        Percent.Visible = true;
                        Executed.Visible = true;
                        StepIndicator.Visible = false;
                        break;
                    }
                case ProgressBarType.TEXT: 
                    {
                        Percent.Visible = false;
                        Executed.Visible = false;
                        StepIndicator.Visible = true;
                        break;
                    }
            }
        }


        /// <summary>
        /// Initialize percentage increasing for progress.
        /// </summary>
        protected void InitPercent(int maximum)
        {
            // Must be positive, since PerformStep divides by it.
            if (maximum <= 0) { throw new Exception("Maximum value for percent can not be less than or equal to zero."); }
            _MaximumValueForPercent = maximum;
            _CurrentValueForPercent = 0;
        }

        /// <summary>
        /// Initialize and start progress with step indicator.
        /// </summary>
        /// <param name="maximum">Maximu value for percentage calculation.</param>
        /// <param name="currentText">Current text for step indicator.</param>
        public void Start(int maximum, string currentText)
        {
            _ProgressBarType = ProgressBarType.PERCENT_TEXT;
            BeforeStart();
            InitPercent(maximum);
            this.SetText(currentText);
        }

        /// <summary>
        /// Initialize and start progress with percentage increasing.
        /// </summary>
        /// <param name="maximum">Maximu value for percentage calculation.</param>
        public void Start(int maximum)
        {
            _ProgressBarType = ProgressBarType.PERCENT;
            BeforeStart();
            InitPercent(maximum);
        }


        /// <summary>
        /// Initialize and start progress with text.
        /// </summary>
        /// <param name="currentText">Current text for step indicator.</param>
        public void Start(string currentText)
        {
            _ProgressBarType = ProgressBarType.TEXT;
            BeforeStart();
            Instance.SetText(currentText);
        }

        /// <summary>
        /// Check progress showing state.
        /// </summary>
        protected void CheckShown()
        {
            if (!_IsShown) { throw new Exception("Progress is not shown."); }
        }

        /// <summary>
        /// Sets a text for indicator.
        /// </summary>
        /// <param name="currentText">Indicator new text.</param>
        public void SetText(string currentText)
        {
            // Empty or whitespace-only text throws even when the window is not shown; otherwise
            // the text is dropped until the window is shown.
            currentText = currentText.Trim();
            if (currentText == "") { throw new Exception("String is empty."); }
            if (!_IsShown) return;

            StepIndicator.Text = currentText;
            this.Refresh();
            // DoEvents lets the window handle pending messages and repaint while the caller keeps
            // the UI thread busy.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Performs percent step.
        /// </summary>
        public void PerformStep()
        {
            if (!_IsShown) return;
            
            _CurrentValueForPercent += 1;
            // Rounded to a whole percent: maximum 3 after 2 steps gives 66.67, shown as 67 %.
            // Convert.ToInt32 rounds halves to even, so 1 of 8 (12.5) shows 12 %. Steps past the
            // maximum give values over 100, such as 4 of 3 showing 133 %.
            Percent.Text = Convert.ToString(Convert.ToInt32(_CurrentValueForPercent / (double)_MaximumValueForPercent * 100)) + " %";
            this.Refresh();
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Terminates progress (Close window).
        /// </summary>
        public void Stop()
        {
            if (!_IsShown) return;
            
            // Closing a form shown with Show disposes it, which is why the instance is dropped
            // below.
            this.Close();
            this.StepIndicator.Text = "";
            this._IsShown = false;
            _Instance = null;
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressBar));
            this.Executed = new System.Windows.Forms.Label();
            this.Percent = new System.Windows.Forms.Label();
            this.Step = new System.Windows.Forms.Label();
            this.StepIndicator = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Executed
            // 
            this.Executed.AutoSize = true;
            this.Executed.Location = new System.Drawing.Point(5, 16);
            this.Executed.Name = "Executed";
            this.Executed.Size = new System.Drawing.Size(67, 13);
            this.Executed.TabIndex = 1;
            resources.ApplyResources(this.Executed, "$this");
            this.Executed.Visible = false;
            // 
            // Percent
            // 
            this.Percent.AutoSize = true;
            this.Percent.Location = new System.Drawing.Point(100, 16);
            this.Percent.Name = "Percent";
            this.Percent.Size = new System.Drawing.Size(24, 13);
            this.Percent.TabIndex = 2;
            this.Percent.Text = "0 %";
            this.Percent.Visible = false;
            // 
            // Step
            // 
            this.Step.AutoSize = true;
            this.Step.Location = new System.Drawing.Point(5, 36);
            this.Step.Name = "Step";
            this.Step.Size = new System.Drawing.Size(0, 13);
            this.Step.TabIndex = 3;
            this.Step.Visible = false;
            // 
            // StepIndicator
            // 
            this.StepIndicator.Location = new System.Drawing.Point(5, 36);
            this.StepIndicator.Name = "StepIndicator";
            this.StepIndicator.Size = new System.Drawing.Size(242, 38);
            this.StepIndicator.TabIndex = 4;
            this.StepIndicator.Text = "Текущее состояние.";
            this.StepIndicator.Visible = false;
            // 
            // ProgressBar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(259, 83);
            this.ControlBox = false;
            this.Controls.Add(this.StepIndicator);
            this.Controls.Add(this.Step);
            this.Controls.Add(this.Percent);
            this.Controls.Add(this.Executed);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "ProgressBar";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion // Код, автоматически созданный конструктором форм Windows
    }
}
