/*
 * Captures the whole virtual desktop into one bitmap and shows it full-screen in a borderless
 * modal form, where the user drags a rectangle with the left mouse button. getText then crops that
 * region, turns it into grayscale by each pixel's distance from the crop's top-left color, packs
 * it as gzip-compressed TIFF and sends it over a socket for text recognition. Borders, title, live
 * coordinates and the drag frame are all painted straight into the captured bitmap through the
 * shared Graphics g, and the PictureBox is refreshed to show them. Escape or a right click sets
 * both positions to (-1,-1), which getText treats as a cancel.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.IO.Compression;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Windows.Forms;

using static DocuToolbox.Shared.Shared_Tools;
using static DocuToolbox.Shared.SocketCommunicationHelper;

namespace QuickFinder
{
	internal class DesktopOCR : Form
	{
		private readonly Bitmap b;
		private readonly Graphics g;
		private readonly int ocr_border_h;
		private readonly int ocr_border_w;
		private readonly System.Collections.Generic.List<Pixel> pixel = new();
		private static readonly Font font = new(FontFamily.GenericSansSerif, 12);
		private static readonly Point invalid_point = new(-1, -1);
		private Point start_pos;
		private Point end_pos;
		private bool mouse_down;
		private string titel = "";
		private SizeF last_coords_text_sizef;
		private System.ComponentModel.IContainer components;
		private PictureBox screenshot_pictureBox;

		private DesktopOCR(Bitmap b, Graphics g)
		{
			InitializeComponent();
			DoubleBuffered = true;
			this.b = b;
			this.g = g;
			// The border strips are 20 pixels at 96 DPI and scale with the display, e.g. 30 pixels
			// at 144 DPI.
			ocr_border_h = (int)(20f * g.DpiY / 96f);
			ocr_border_w = (int)(20f * g.DpiX / 96f);
		}

		/// <summary>
		/// Returns an empty string on cancel or a too-small selection, and return_on_error when
		/// capture or transfer throws or the server lacks OCR support.
		/// </summary>
		public static string getText(string titel, uint? min_text_length = null, string return_on_error = "???")
		{
			byte[] bytes = new byte[] { };
			try
			{
				using (var m = new Bitmap(SystemInformation.VirtualScreen.Width, SystemInformation.VirtualScreen.Height))
				{
					Point p1, p2;
					using (Graphics gr = Graphics.FromImage(m))
					{
						gr.CopyFromScreen(SystemInformation.VirtualScreen.X, SystemInformation.VirtualScreen.Y, 0, 0, m.Size);
						gr.PageUnit = GraphicsUnit.Pixel;
						using var o = new DesktopOCR(m, gr)
						{
							StartPosition = FormStartPosition.Manual,
							Location = new(SystemInformation.VirtualScreen.X, SystemInformation.VirtualScreen.Y),
							Width = m.Width,
							Height = m.Height,
						};
						o.screenshot_pictureBox.Image = m;
						o.titel = titel;
						o.addScreenshotInfos();
						o.ShowDialog();
						p1 = o.start_pos;
						p2 = o.end_pos;
					}
					// Only the Escape or right-click paths set both points to (-1,-1).
					if (p1 == invalid_point && p2 == invalid_point) return "";
					// Normalizes the corners whatever the drag direction, e.g. p1=(300,200),
					// p2=(100,50) gives the rectangle (100,50,200,150).
					int x1 = p1.X < p2.X ? p1.X : p2.X;
					int y1 = p1.Y < p2.Y ? p1.Y : p2.Y;
					int x2 = p1.X >= p2.X ? p1.X : p2.X;
					int y2 = p1.Y >= p2.Y ? p1.Y : p2.Y;
					var r = new Rectangle(x1, y1, x2 - x1, y2 - y1);
					// Selections under 5 pixels in either direction end here without opening a
					// connection.
					if (r.Width < 5 || r.Height < 5) return "";
					using (Bitmap screenshot = new(r.Width, r.Height))
					{
						using (Graphics gr = Graphics.FromImage(screenshot))
						{
							gr.FillRectangle(Brushes.White, new Rectangle(0, 0, r.Width, r.Height));
							gr.DrawImage(m, 0, 0, r, GraphicsUnit.Pixel);
						}
						var base_c = screenshot.GetPixel(0, 0);
						for (int y = 0; y < screenshot.Height; y++)
						{
							for (int x = 0; x < screenshot.Width; x++)
							{
								var c = screenshot.GetPixel(x, y);
								// Sums the channel differences as a share of 765, e.g. white base
								// and black pixel give 100% and cv 0, so colors matching the
								// corner become white and everything else darker, whatever the
								// original colors.
								double diff_prozent = (Math.Abs(c.R - base_c.R) + Math.Abs(c.G - base_c.G) + Math.Abs(c.B - base_c.B)) * 100.0 / (255.0 * 3.0);
								int cv = 255 - (int)(255.0 * diff_prozent / 100.0);
								screenshot.SetPixel(x, y, Color.FromArgb(cv, cv, cv));
							}
						}
						// bytes is read only after the gzip stream is disposed, so the compressed
						// data is complete; ToArray still works on the closed MemoryStream.
						using (MemoryStream memory_stream = new())
						{
							using (GZipStream gzip_stream = new(memory_stream, CompressionLevel.Optimal, false))
							{
								// libgdiplus (Mono) writes TIFF only into a seekable stream, so it is built in memory first.
								using MemoryStream tiff_stream = new();
								screenshot.Save(tiff_stream, ImageFormat.Tiff);
								tiff_stream.WriteTo(gzip_stream);
							}
							bytes = memory_stream.ToArray();
						}
					}
				}
			}
			catch (Exception) { }
			string ret = return_on_error;
			try
			{
				if (bytes.Length > 0)
				{
					using var socket = OpenConnection(Config.docutoolbox_host, Config.docutoolbox_port, Config.socket_timeout);
					Aes aes = null;
					EnableKeepAliveMode(socket);
					// Encryption is negotiated first, so the OCR feature check and the transfer
					// use the returned aes, or null if encryption is not offered.
					if (IsFeatureSupported(socket, DocuToolbox.Remoting.SocketCommunication.Feature.MODUS_ENCRYPTION, null)) aes = EnableEncryption(socket);
					// ret keeps return_on_error unless the server reports OCR support.
					if (IsFeatureSupported(socket, DocuToolbox.Remoting.SocketCommunication.Feature.OPTICAL_CHARACTER_RECOGNITION, aes)) ret = GetTextFromImage(socket, bytes, true, min_text_length, return_on_error, aes);
					CloseConnection(socket, aes);
				}
			}
			catch (Exception) { }
			RunGC();
			return ret;
		}

		/// <summary>
		/// The bitmap's origin is the virtual screen's top-left, so the primary monitor starts at
		/// the absolute virtual offset, e.g. x=1920 when a 1920-wide monitor sits to its left; red
		/// strips frame it and the title goes into all four corners.
		/// </summary>
		private void addScreenshotInfos()
		{
			Size ps = SystemInformation.PrimaryMonitorSize;
			int primary_x = Math.Abs(SystemInformation.VirtualScreen.X);
			int primary_y = Math.Abs(SystemInformation.VirtualScreen.Y);
			g.FillRectangle(Brushes.Red, new Rectangle(primary_x, primary_y, ps.Width, ocr_border_h));
			g.FillRectangle(Brushes.Red, new Rectangle(primary_x, primary_y + ps.Height - ocr_border_h, ps.Width, ocr_border_h));
			g.FillRectangle(Brushes.Red, new Rectangle(primary_x, primary_y, ocr_border_w, ps.Height));
			g.FillRectangle(Brushes.Red, new Rectangle(primary_x + ps.Width - ocr_border_w, primary_y, ocr_border_w, ps.Height));
			SizeF sf = g.MeasureString(titel, font);
			g.DrawString(titel, font, Brushes.White, primary_x, primary_y);
			g.DrawString(titel, font, Brushes.White, primary_x, primary_y + ps.Height - sf.Height);
			g.DrawString(titel, font, Brushes.White, primary_x + ps.Width - sf.Width, primary_y);
			g.DrawString(titel, font, Brushes.White, primary_x + ps.Width - sf.Width, primary_y + ps.Height - sf.Height);
		}

		private void DesktopOCR_Shown(object sender, EventArgs e)
		{
			TopMost = true;
			FormToFront(this);
		}

		private void DesktopOCR_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				// Marks the dialog as cancelled for getText.
				start_pos = end_pos = invalid_point;
				Close();
			}
		}

		private void screenshot_pictureBox_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				// Start and end begin at the same point, so a click without a drag leaves a
				// zero-size selection.
				start_pos = new(e.X, e.Y);
				end_pos = new(e.X, e.Y);
				fix_coords(ref start_pos);
				fix_coords(ref end_pos);
				mouse_down = true;
			}
			if (e.Button == MouseButtons.Right)
			{
				start_pos = end_pos = invalid_point;
				Close();
			}
		}

		private void screenshot_pictureBox_MouseMove(object sender, MouseEventArgs e)
		{
			Size ps = SystemInformation.PrimaryMonitorSize;
			int primary_x = Math.Abs(SystemInformation.VirtualScreen.X);
			int primary_y = Math.Abs(SystemInformation.VirtualScreen.Y);
			// Positions are shown 1-based.
			string text = "(" + (e.X + 1) + "/" + (e.Y + 1) + ")";
			if (mouse_down)
			{
				end_pos = new(e.X, e.Y);
				fix_coords(ref end_pos);
				text = "";
				text += "(" + (start_pos.X + 1) + "/" + (start_pos.Y + 1) + ")";
				text += " -> ";
				text += "(" + (end_pos.X + 1) + "/" + (end_pos.Y + 1) + ")";
				text += " => ";
				text += "(" + (Math.Abs(start_pos.X - end_pos.X)) + "/" + (Math.Abs(start_pos.Y - end_pos.Y)) + ")";
			}
			SizeF text_len = g.MeasureString(text, font);
			// Paints over the previous coordinate text with red, using its stored size, before the
			// new centered text is drawn at the bottom edge.
			g.FillRectangle(Brushes.Red, (int)(primary_x + ps.Width / 2d - last_coords_text_sizef.Width / 2d), primary_y + ps.Height - ocr_border_h, last_coords_text_sizef.Width, ocr_border_h);
			g.DrawString(text, font, Brushes.White, (int)(primary_x + ps.Width / 2d - text_len.Width / 2d), primary_y + ps.Height - text_len.Height);
			last_coords_text_sizef = text_len;
			if (mouse_down) rahmen_handler(true);
			screenshot_pictureBox.Refresh();
		}

		private void screenshot_pictureBox_MouseUp(object sender, MouseEventArgs e)
		{
			if (mouse_down)
			{
				mouse_down = false;
				rahmen_handler(false);
				// A release with zero width or height keeps the dialog open for another attempt.
				if (start_pos == end_pos) return;
				if (start_pos.X == end_pos.X) return;
				if (start_pos.Y == end_pos.Y) return;
				Close();
			}
		}

		/// <summary>
		/// Clamps a point inside the red border, but only when the virtual screen has exactly the
		/// primary monitor's size.
		/// </summary>
		private void fix_coords(ref Point d)
		{
			if (SystemInformation.VirtualScreen.Size == SystemInformation.PrimaryMonitorSize)
			{
				if (d.X < ocr_border_w) d.X = ocr_border_w;
				if (d.Y < ocr_border_h) d.Y = ocr_border_h;
				if (d.X > b.Width - ocr_border_w) d.X = b.Width - ocr_border_w;
				if (d.Y > b.Height - ocr_border_h) d.Y = b.Height - ocr_border_h;
			}
		}

		/// <summary>
		/// Restores the previously saved pixels, then, if visible, inverts the four frame lines and
		/// saves each pixel's prior color first. Restoring in reverse order matters: the start
		/// corner is touched by two loops, and the second save holds the already inverted color, so
		/// the original color must be written last.
		/// </summary>
		private void rahmen_handler(bool visible)
		{
			for (int i = pixel.Count - 1; i >= 0; i--)
			{
				var p = pixel[i];
				b.SetPixel(p.x, p.y, p.color);
				pixel.RemoveAt(i);
			}
			if (visible)
			{
				for (int x = start_pos.X; x != end_pos.X; x += start_pos.X < end_pos.X ? 1 : -1)
				{
					pixel.Add(new Pixel { x = x, y = start_pos.Y, color = b.GetPixel(x, start_pos.Y) });
					var c = Tools.getInvColor(b.GetPixel(x, start_pos.Y));
					b.SetPixel(x, start_pos.Y, c);
				}
				for (int x = start_pos.X; x != end_pos.X; x += start_pos.X < end_pos.X ? 1 : -1)
				{
					pixel.Add(new Pixel { x = x, y = end_pos.Y, color = b.GetPixel(x, end_pos.Y) });
					var c = Tools.getInvColor(b.GetPixel(x, end_pos.Y));
					b.SetPixel(x, end_pos.Y, c);
				}
				for (int y = start_pos.Y; y != end_pos.Y; y += start_pos.Y < end_pos.Y ? 1 : -1)
				{
					pixel.Add(new Pixel { x = start_pos.X, y = y, color = b.GetPixel(start_pos.X, y) });
					var c = Tools.getInvColor(b.GetPixel(start_pos.X, y));
					b.SetPixel(start_pos.X, y, c);
				}
				for (int y = start_pos.Y; y != end_pos.Y; y += start_pos.Y < end_pos.Y ? 1 : -1)
				{
					pixel.Add(new Pixel { x = end_pos.X, y = y, color = b.GetPixel(end_pos.X, y) });
					var c = Tools.getInvColor(b.GetPixel(end_pos.X, y));
					b.SetPixel(end_pos.X, y, c);
				}
			}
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
			screenshot_pictureBox = new PictureBox();
			((System.ComponentModel.ISupportInitialize)screenshot_pictureBox).BeginInit();
			SuspendLayout();

			#region screenshot_pictureBox
			screenshot_pictureBox.Cursor = Cursors.Cross;
			screenshot_pictureBox.Dock = DockStyle.Fill;
			screenshot_pictureBox.Location = new(0, 0);
			screenshot_pictureBox.Name = "screenshot_pictureBox";
			screenshot_pictureBox.Size = new(284, 264);
			screenshot_pictureBox.TabIndex = 0;
			screenshot_pictureBox.TabStop = false;
			screenshot_pictureBox.MouseDown += new(screenshot_pictureBox_MouseDown);
			screenshot_pictureBox.MouseMove += new(screenshot_pictureBox_MouseMove);
			screenshot_pictureBox.MouseUp += new(screenshot_pictureBox_MouseUp);
			#endregion
			#region DesktopOCR
			AutoScaleDimensions = new(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new(284, 264);
			Controls.Add(screenshot_pictureBox);
			FormBorderStyle = FormBorderStyle.None;
			Name = "DesktopOCR";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = "Form2";
			Shown += new(DesktopOCR_Shown);
			KeyDown += new(DesktopOCR_KeyDown);
			((System.ComponentModel.ISupportInitialize)screenshot_pictureBox).EndInit();
			ResumeLayout(false);
			#endregion
		}

		/// <summary>
		/// One saved bitmap pixel with its position, used to undo the drag frame.
		/// </summary>
		private struct Pixel
		{
			public Color color;
			public int x, y;
		}
	}
}
