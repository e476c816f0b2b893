/*
 * Shows a small always-on-top prompt whose static getText returns the entered text once the search
 * button or Return closes it, and null when the form is closed any other way. The OCR button hides
 * the prompt, runs the DesktopOCR region selection and places the recognized text into the text
 * box.
 */
using System;
using System.Threading;
using System.Windows.Forms;

using static DocuToolbox.Shared.Shared_Tools;

namespace QuickFinder
{
	internal class Eingabeaufforderung : Form
	{
		private string suchtext;
		private System.ComponentModel.IContainer components;
		private TextBox suchtext_textBox;
		private Button suchen_button;
		private Button ocr_button;

		private Eingabeaufforderung()
		{
			InitializeComponent();
			SetFormVersionText(this);
			ocr_button.Height = suchtext_textBox.Height;
			if (!Config.is_ocr_supported)
			{
				ocr_button.Visible = false;
				// With the OCR button hidden, the text box reaches that button's right edge: 355 -
				// 11 = 344, the search button's width.
				suchtext_textBox.Width = ocr_button.Right - suchtext_textBox.Left;
			}
		}

		private void Eingabeaufforderung_Shown(object sender, EventArgs e)
		{
			FormToFront(this);
		}

		private void Eingabeaufforderung_FormClosed(object sender, FormClosedEventArgs e)
		{
			RunGC();
		}

		private void suchtext_textBox_KeyDown(object sender, KeyEventArgs e)
		{
			switch (e.KeyCode)
			{
				case Keys.Return:
					suchen_button.PerformClick();
					break;
				case Keys.Escape:
					Close();
					break;
			}
		}

		private void ocr_button_Click(object sender, EventArgs e)
		{
			var v = GetVersion();
			Visible = false;
			// Gives the hidden prompt time to leave the screen before the desktop is captured.
			Thread.Sleep(500);
			string ret = DesktopOCR.getText(v.ToString("QuickFinder V{M}.{m} - OCR"));
			// Cancelling the selection clears the box, since DesktopOCR.getText then returns an
			// empty string.
			suchtext_textBox.Text = ret;
			Visible = true;
		}

		private void suchen_button_Click(object sender, EventArgs e)
		{
			suchtext = suchtext_textBox.Text;
			Close();
		}

		internal static string getText()
		{
			using Eingabeaufforderung ef = new();
			ef.ShowDialog();
			// suchtext stays null unless suchen_button_Click ran.
			return ef.suchtext;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

#pragma warning disable CA1304, CA1311
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new(typeof(Eingabeaufforderung));
			suchtext_textBox = new TextBox();
			suchen_button = new Button();
			ocr_button = new Button();
			SuspendLayout();

			#region suchtext_textBox
			suchtext_textBox.BorderStyle = BorderStyle.FixedSingle;
			suchtext_textBox.Font = new("Microsoft Sans Serif", 8.25f);
			suchtext_textBox.Location = new(11, 12);
			suchtext_textBox.Name = "suchtext_textBox";
			suchtext_textBox.Size = new(322, 20);
			suchtext_textBox.TabIndex = 0;
			suchtext_textBox.KeyDown += new(suchtext_textBox_KeyDown);
			#endregion
			#region suchen_button
			suchen_button.BackColor = System.Drawing.Color.White;
			suchen_button.FlatStyle = FlatStyle.Flat;
			suchen_button.Font = new("Microsoft Sans Serif", 8.25f);
			suchen_button.Location = new(11, 38);
			suchen_button.Name = "suchen_button";
			suchen_button.Size = new(344, 23);
			suchen_button.TabIndex = 2;
			suchen_button.Text = "Suchen";
			suchen_button.UseVisualStyleBackColor = false;
			suchen_button.Click += new(suchen_button_Click);
			#endregion
			#region ocr_button
			ocr_button.BackColor = System.Drawing.Color.FromArgb(240, 240, 240);
			ocr_button.BackgroundImage = Properties.Resources.ocr;
			ocr_button.BackgroundImageLayout = ImageLayout.Center;
			ocr_button.FlatStyle = FlatStyle.Flat;
			ocr_button.Location = new(335, 12);
			ocr_button.Name = "ocr_button";
			ocr_button.Size = new(20, 20);
			ocr_button.TabIndex = 1;
			ocr_button.UseVisualStyleBackColor = false;
			ocr_button.Click += new(ocr_button_Click);
			#endregion
			#region Eingabeaufforderung
			AutoScaleDimensions = new(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			BackColor = System.Drawing.SystemColors.Control;
			ClientSize = new(365, 72);
			Controls.Add(ocr_button);
			Controls.Add(suchen_button);
			Controls.Add(suchtext_textBox);
			FormBorderStyle = FormBorderStyle.FixedSingle;
			Icon = (System.Drawing.Icon)resources.GetObject("$this.Icon");
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "Eingabeaufforderung";
			Text = "QuickFinder <version> - Eingabeaufforderung";
			TopMost = true;
			FormClosed += new(Eingabeaufforderung_FormClosed);
			Shown += new(Eingabeaufforderung_Shown);
			ResumeLayout(false);
			PerformLayout();
			#endregion
		}
#pragma warning restore CA1304, CA1311
	}
}
