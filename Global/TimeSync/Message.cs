/*
 * Shows a topmost warning that the system time is wrong for the time zone. It displays the current
 * local time next to the correct time, which the caller passes in through CorrectTime. The window
 * closes itself after five minutes through the timer, or earlier when OK is pressed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using Global.TimeSync;
// ReSharper disable UnusedMember.Global
// ReSharper disable CheckNamespace

namespace Global.TimeSync
{
	/// <summary>
	/// Окно сообщения.
	/// </summary>
	public class Message : XtraForm
	{
		private IContainer components;
		private SimpleButton _simpleButton1;
		private Timer _timer;
		private MemoEdit _memoEdit1;
		private LabelControl labelControl1;
		private TableLayoutPanel tableLayoutPanel1;
		private LabelControl labelControl2;
		private LabelControl labelControl3;
		private LabelControl nowLabel;
		private LabelControl correctLabel;

		public Message()
		{
			InitializeComponent();
			_memoEdit1.Text = "У Вас установлено некорректное время для вашего " +
				"часового пояса. По условиям лицензионного соглашения вы не имеете " +
				"права использовать программу, установите время корректно. Программа " +
				"будет закрыта через 5 минут автоматически или по закрытию этого окна.";
			nowLabel.Text = DateTime.Now.ToShortTimeString();
			// 5 × 60 × 1000 = 300000 ms, which matches the five minutes promised in the message
			// text.
			_timer.Interval = 5 * 60 * 1000;
			_timer.Start();
		}

		public DateTime CorrectTime
		{
			set
			{
				// The property can only be set, and the caller has to set it after construction;
				// until then the label keeps its designer text "now".
				correctLabel.Text = value.ToShortTimeString();
			}
		}

		private void TimerTick(object sender, EventArgs e)
		{
			// The timer is stopped first so that no further Tick can call Close again.
			_timer.Stop();
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new Container();
			_simpleButton1 = new SimpleButton();
			_timer = new Timer(components);
			_memoEdit1 = new MemoEdit();
			labelControl1 = new LabelControl();
			tableLayoutPanel1 = new TableLayoutPanel();
			labelControl2 = new LabelControl();
			labelControl3 = new LabelControl();
			nowLabel = new LabelControl();
			correctLabel = new LabelControl();
			((ISupportInitialize)_memoEdit1.Properties).BeginInit();
			tableLayoutPanel1.SuspendLayout();
			SuspendLayout();
			//
			// _simpleButton1
			//
			_simpleButton1.Anchor = AnchorStyles.None;
			_simpleButton1.DialogResult = DialogResult.OK;
			_simpleButton1.Location = new Point(171, 6);
			_simpleButton1.Name = "_simpleButton1";
			_simpleButton1.Size = new Size(162, 23);
			_simpleButton1.TabIndex = 2;
			_simpleButton1.Text = "OK";
			//
			// _timer
			//
			_timer.Tick += TimerTick;
			//
			// _memoEdit1
			//
			_memoEdit1.EditValue = "";
			_memoEdit1.Location = new Point(12, 100);
			_memoEdit1.Name = "_memoEdit1";
			_memoEdit1.Properties.ReadOnly = true;
			_memoEdit1.Size = new Size(482, 67);
			_memoEdit1.TabIndex = 4;
			//
			// labelControl1
			//
			labelControl1.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold | FontStyle.Underline);
			labelControl1.Location = new Point(12, 12);
			labelControl1.Name = "labelControl1";
			labelControl1.Size = new Size(278, 13);
			labelControl1.TabIndex = 5;
			labelControl1.Text = "Корректное время для вашего часового пояса:";
			//
			// tableLayoutPanel1
			//
			tableLayoutPanel1.ColumnCount = 3;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333f));
			tableLayoutPanel1.Controls.Add(_simpleButton1, 1, 0);
			tableLayoutPanel1.Dock = DockStyle.Bottom;
			tableLayoutPanel1.Location = new Point(0, 173);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.RowCount = 1;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.Size = new Size(504, 35);
			tableLayoutPanel1.TabIndex = 6;
			//
			// labelControl2
			//
			labelControl2.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold | FontStyle.Underline);
			labelControl2.Location = new Point(12, 42);
			labelControl2.Name = "labelControl2";
			labelControl2.Size = new Size(260, 13);
			labelControl2.TabIndex = 7;
			labelControl2.Text = "Текущее время для вашего часового пояса:";
			//
			// labelControl3
			//
			labelControl3.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold | FontStyle.Underline);
			labelControl3.Location = new Point(12, 81);
			labelControl3.Name = "labelControl3";
			labelControl3.Size = new Size(47, 13);
			labelControl3.TabIndex = 8;
			labelControl3.Text = "Ошибка:";
			//
			// nowLabel
			//
			nowLabel.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold | FontStyle.Underline);
			nowLabel.Appearance.ForeColor = Color.Red;
			nowLabel.Location = new Point(296, 42);
			nowLabel.Name = "nowLabel";
			nowLabel.Size = new Size(23, 13);
			nowLabel.TabIndex = 9;
			nowLabel.Text = "now";
			//
			// correctLabel
			//
			correctLabel.Appearance.Font = new Font("Tahoma", 8.25f, FontStyle.Bold | FontStyle.Underline);
			correctLabel.Appearance.ForeColor = Color.Green;
			correctLabel.Location = new Point(296, 12);
			correctLabel.Name = "correctLabel";
			correctLabel.Size = new Size(23, 13);
			correctLabel.TabIndex = 10;
			correctLabel.Text = "now";
			//
			// Message
			//
			AutoScaleMode = AutoScaleMode.None;
			ClientSize = new Size(504, 208);
			Controls.Add(correctLabel);
			Controls.Add(nowLabel);
			Controls.Add(labelControl3);
			Controls.Add(labelControl2);
			Controls.Add(tableLayoutPanel1);
			Controls.Add(labelControl1);
			Controls.Add(_memoEdit1);
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Message";
			ShowIcon = false;
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Message";
			TopMost = true;
			((ISupportInitialize)_memoEdit1.Properties).EndInit();
			tableLayoutPanel1.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
