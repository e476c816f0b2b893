/*
 * Stand-in for DocuToolbox.Shared.Form_InfoBox (the DocuToolbox library's info dialog):
 * program name, version and icon, and a button that closes it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace DocuToolbox.Shared
{
	public class Form_InfoBox : Form
	{
		public Form_InfoBox(DocuToolbox.Remoting.Version version, Icon icon, string zusatztext)
		{
			Text = "Info - " + version.programname;
			Icon = icon;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			StartPosition = FormStartPosition.CenterScreen;
			ClientSize = new Size(320, 110);

			PictureBox icon_pictureBox = new PictureBox { Image = icon.ToBitmap(), Location = new Point(12, 12), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.Zoom };
			Label version_label = new Label { Text = version.ToString(version.programname + " V{M}.{m}.{b}.{r}") + ((zusatztext != null) ? "\n" + zusatztext : ""), Location = new Point(72, 12), Size = new Size(236, 48) };
			Button schliessen_button = new Button { Text = "Schließen", Location = new Point(220, 75), Size = new Size(88, 24), DialogResult = DialogResult.OK };
			schliessen_button.Click += (s, e) => Close();

			Controls.AddRange(new Control[] { icon_pictureBox, version_label, schliessen_button });
			AcceptButton = schliessen_button;
		}
	}
}
