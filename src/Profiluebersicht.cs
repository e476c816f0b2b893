/*
 * Window listing every configured search profile with its mode, hotkey and a button that starts
 * the search. While it is open the menu item passed to the constructor stays disabled, and it is
 * enabled again when the window closes. The load handler fills one row per profile and stores the
 * profile in the button's Tag, so the click handler can start it through ProfilHandler.RunAsync
 * even after the rows have been sorted.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DocuToolbox.Shared;
using DocuToolbox.Shared.DataGridViewExtensions;


namespace QuickFinder
{
	/// <summary>
	/// Profiluebersicht.
	/// </summary>
	internal class Profiluebersicht : Form
	{
		/// <summary>
		/// Menu item that opened the window; disabled on load and enabled again on close.
		/// </summary>
		readonly ToolStripMenuItem thismenuitem = null;
		private IContainer components = null;
        private DataGridView overview_dataGridView;
        private DataGridViewTextBoxColumn profilname_Column;
        private DataGridViewTextBoxColumn suchmodus_Column;
        private DataGridViewTextBoxColumn hotkey_Column;
        private DataGridViewDisableButtonColumn Oeffnen_Column;

        internal Profiluebersicht(ToolStripMenuItem thismenuitem)
		{
			// InitializeComponent-Aufruf ist für Windows Forms-Designer erforderlich.
			InitializeComponent();
			overview_dataGridView.SetDoubleBuffered(true);

            this.SetFormVersionText();

            this.thismenuitem = thismenuitem;
		}

		private void ProfilOverview_Load(object sender, EventArgs e)
		{
			// Menüeintrag deaktivieren, solange das Fenster offen ist
			this.thismenuitem.Enabled = false;

			// Anzeigen
			var profile = Config.quickfinder_profile;
			// AllowUserToAddRows is false and sorting happens after the loop, so Rows[i] below is
			// the row just added for profile i.
			for (int i = 0; i < profile.Count; ++i)
			{
				DocuToolbox.Remoting.QuickFinderProfil p = profile[i];
				// Stays "???" for a mode missing from the switch.
				string suchmodus = "???";
				string hotkey = "???";
				switch (p.suchmodus)
				{
					case DocuToolbox.Remoting.QuickFinder_Suchmodus.aufgabenliste_abfragen:
						suchmodus = "Aufgabenliste";
						break;
					case DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_aus_selektion_lesen:
						suchmodus = "Suche: Suchbegriff aus Selektion lesen";
						break;
					case DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_aus_zwischenablage_lesen:
						suchmodus = "Suche: Suchbegriff aus Zwischenablage lesen";
						break;
					case DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_aus_selektion_und_zwischenablage_lesen:
						suchmodus = "Suche: Suchbegriff aus Selektion und Zwischenablage lesen";
						break;
					case DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_ueber_eingabeaufforderung:
						suchmodus = "Suche: Suchbegriff über Eingabeaufforderung";
						break;
					case DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_ueber_OCR:
						suchmodus = "Suche: Suchbegriff über optische Zeichenerkennung (OCR)";
						break;
				}
				if (p.hotkey.aktiv)
				{
					// scan2ascii may give no character; the text then shows '?' plus the raw scan
					// code, e.g. "Strg + Shift + ? (n)", while a mapped key gives "Strg + Shift +
					// F". Modifiers appear in the order Alt, AltGr, Strg, Shift.
					char? c = KeyHook.scan2ascii(p.hotkey.scancode);
					hotkey = ((p.hotkey.mod_alt) ? "Alt" : "");
					if (p.hotkey.mod_altgr) hotkey += ((hotkey.Length > 0) ? " + " : "") + "AltGr";
					if (p.hotkey.mod_strg) hotkey += ((hotkey.Length > 0) ? " + " : "") + "Strg";
					if (p.hotkey.mod_shift) hotkey += ((hotkey.Length > 0) ? " + " : "") + "Shift";
					hotkey += ((hotkey.Length > 0) ? " + " : "") + c.GetValueOrDefault('?').ToString() + (!c.HasValue ? " (" + p.hotkey.scancode.ToString() + ")" : "");
				}
				else
				{
					hotkey = "deaktiviert";
				}

				this.overview_dataGridView.Rows.Add(new object[] { p.profilname, suchmodus, hotkey, "öffnen" });

				DataGridViewDisableButtonCell btn = (DataGridViewDisableButtonCell)this.overview_dataGridView.Rows[i].Cells[this.Oeffnen_Column.Index];
				// The Tag carries the profile itself, since the sort below changes row order.
				btn.Tag = p;
				bool berechtigung = true;
				// Profiles that read the selection get a disabled button; the other modes can be
				// started from here.
				berechtigung &= p.suchmodus != DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_aus_selektion_lesen;
				berechtigung &= p.suchmodus != DocuToolbox.Remoting.QuickFinder_Suchmodus.suchbegriff_aus_selektion_und_zwischenablage_lesen;
				btn.FlatStyle = FlatStyle.Popup;
				btn.Enabled = berechtigung;
			}
			this.overview_dataGridView.Sort(this.profilname_Column, ListSortDirection.Ascending);
		}

		private void Profiluebersicht_Shown(object sender, EventArgs e)
		{
			this.FormToFront();
		}

		private void ProfilOverview_FormClosed(object sender, FormClosedEventArgs e)
		{
			// Jetzt kann der Menüeintrag wieder aktiviert werden
			this.thismenuitem.Enabled = true;

			// Garbage Collector starten
			DocuToolbox.Shared.Shared_Tools.RunGC();
		}

		private void overview_dataGridView_CellContentClick(object sender, DataGridViewCellEventArgs e)
		{
			// RowIndex -1 is the header row, which is ignored.
			if (e.ColumnIndex == this.Oeffnen_Column.Index && e.RowIndex >= 0)
			{
				DataGridViewDisableButtonCell btn = (DataGridViewDisableButtonCell)this.overview_dataGridView.Rows[e.RowIndex].Cells[e.ColumnIndex];
				// Clicks on disabled buttons are filtered out here by the cell's Enabled flag.
				if (btn.Enabled)
				{
					// The search runs on its own STA thread, so this handler returns without
					// waiting for it.
					ProfilHandler.RunAsync((DocuToolbox.Remoting.QuickFinderProfil)btn.Tag);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout: a read-only, fill-docked grid with four columns and full-row single
		/// selection; CellContentClick and the form's Load, Shown and FormClosed events are wired
		/// here.
		/// </summary>
		private void InitializeComponent()
		{
			DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
			DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Profiluebersicht));
			this.overview_dataGridView = new DataGridView();
			this.profilname_Column = new DataGridViewTextBoxColumn();
			this.suchmodus_Column = new DataGridViewTextBoxColumn();
			this.hotkey_Column = new DataGridViewTextBoxColumn();
			this.Oeffnen_Column = new DataGridViewDisableButtonColumn();
			((ISupportInitialize)(this.overview_dataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// overview_dataGridView
			// 
			this.overview_dataGridView.AllowUserToAddRows = false;
			this.overview_dataGridView.AllowUserToDeleteRows = false;
			this.overview_dataGridView.AllowUserToResizeColumns = false;
			this.overview_dataGridView.AllowUserToResizeRows = false;
			this.overview_dataGridView.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
			this.overview_dataGridView.BackgroundColor = Color.White;
			dataGridViewCellStyle1.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = SystemColors.Control;
			dataGridViewCellStyle1.Font = new Font("Microsoft Sans Serif", 8.25F);
			dataGridViewCellStyle1.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = DataGridViewTriState.True;
			this.overview_dataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.overview_dataGridView.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.overview_dataGridView.Columns.AddRange(new DataGridViewColumn[] {
				this.profilname_Column,
				this.suchmodus_Column,
				this.hotkey_Column,
				this.Oeffnen_Column});
			dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = SystemColors.Window;
			dataGridViewCellStyle2.Font = new Font("Microsoft Sans Serif", 8.25F);
			dataGridViewCellStyle2.ForeColor = SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = DataGridViewTriState.False;
			this.overview_dataGridView.DefaultCellStyle = dataGridViewCellStyle2;
			this.overview_dataGridView.Dock = DockStyle.Fill;
			this.overview_dataGridView.Location = new Point(0, 0);
			this.overview_dataGridView.MultiSelect = false;
			this.overview_dataGridView.Name = "overview_dataGridView";
			this.overview_dataGridView.ReadOnly = true;
			dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = SystemColors.Control;
			dataGridViewCellStyle3.Font = new Font("Microsoft Sans Serif", 8.25F);
			dataGridViewCellStyle3.ForeColor = SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = DataGridViewTriState.True;
			this.overview_dataGridView.RowHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.overview_dataGridView.RowHeadersVisible = false;
			this.overview_dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
			this.overview_dataGridView.ShowCellToolTips = false;
			this.overview_dataGridView.Size = new Size(846, 319);
			this.overview_dataGridView.TabIndex = 0;
			this.overview_dataGridView.CellContentClick += new DataGridViewCellEventHandler(this.overview_dataGridView_CellContentClick);
			// 
			// profilname_Column
			// 
			this.profilname_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle4.SelectionBackColor = Color.FromArgb(192, 255, 192);
			dataGridViewCellStyle4.SelectionForeColor = Color.Black;
			this.profilname_Column.DefaultCellStyle = dataGridViewCellStyle4;
			this.profilname_Column.FillWeight = 46.875F;
			this.profilname_Column.HeaderText = "Profilname";
			this.profilname_Column.Name = "profilname_Column";
			this.profilname_Column.ReadOnly = true;
			// 
			// suchmodus_Column
			// 
			this.suchmodus_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			dataGridViewCellStyle5.SelectionBackColor = Color.FromArgb(192, 255, 192);
			dataGridViewCellStyle5.SelectionForeColor = Color.Black;
			this.suchmodus_Column.DefaultCellStyle = dataGridViewCellStyle5;
			this.suchmodus_Column.FillWeight = 46.875F;
			this.suchmodus_Column.HeaderText = "Suchmodus";
			this.suchmodus_Column.Name = "suchmodus_Column";
			this.suchmodus_Column.ReadOnly = true;
			// 
			// hotkey_Column
			// 
			this.hotkey_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			dataGridViewCellStyle6.SelectionBackColor = Color.FromArgb(192, 255, 192);
			dataGridViewCellStyle6.SelectionForeColor = Color.Black;
			this.hotkey_Column.DefaultCellStyle = dataGridViewCellStyle6;
			this.hotkey_Column.HeaderText = "Hotkey";
			this.hotkey_Column.Name = "hotkey_Column";
			this.hotkey_Column.ReadOnly = true;
			this.hotkey_Column.Width = 165;
			// 
			// Oeffnen_Column
			// 
			this.Oeffnen_Column.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
			dataGridViewCellStyle7.Alignment = DataGridViewContentAlignment.MiddleCenter;
			dataGridViewCellStyle7.SelectionBackColor = Color.FromArgb(192, 255, 192);
			dataGridViewCellStyle7.SelectionForeColor = Color.Black;
			this.Oeffnen_Column.DefaultCellStyle = dataGridViewCellStyle7;
			this.Oeffnen_Column.FillWeight = 206.25F;
			this.Oeffnen_Column.FlatStyle = FlatStyle.Flat;
			this.Oeffnen_Column.HeaderText = "";
			this.Oeffnen_Column.Name = "Oeffnen_Column";
			this.Oeffnen_Column.ReadOnly = true;
			this.Oeffnen_Column.Resizable = DataGridViewTriState.False;
			this.Oeffnen_Column.Width = 75;
			// 
			// Profiluebersicht
			// 
			this.AutoScaleDimensions = new SizeF(96F, 96F);
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.ClientSize = new Size(846, 319);
			this.Controls.Add(this.overview_dataGridView);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Profiluebersicht";
			this.Text = "QuickFinder <version> - Profilübersicht";
			this.FormClosed += new FormClosedEventHandler(this.ProfilOverview_FormClosed);
			this.Load += new EventHandler(this.ProfilOverview_Load);
			this.Shown += new EventHandler(this.Profiluebersicht_Shown);
			((ISupportInitialize)(this.overview_dataGridView)).EndInit();
			this.ResumeLayout(false);
		}
   }
}
