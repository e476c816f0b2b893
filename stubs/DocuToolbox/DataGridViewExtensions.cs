/*
 * Stand-in for DocuToolbox.Shared.DataGridViewExtensions (the DocuToolbox library's grid columns):
 * a button column whose cells can be disabled; a disabled button paints greyed.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

namespace DocuToolbox.Shared.DataGridViewExtensions
{
	public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
	{
		public DataGridViewDisableButtonColumn()
		{
			CellTemplate = new DataGridViewDisableButtonCell();
		}
	}



	public class DataGridViewDisableButtonCell : DataGridViewButtonCell
	{
		public bool Enabled { get; set; } = true;

		/// <summary>
		/// Monos DataGridViewButtonCell lehnt Popup ab (Ausnahme); Popup wird daher flach gezeichnet.
		/// </summary>
		public new FlatStyle FlatStyle
		{
			get => base.FlatStyle;
			set => base.FlatStyle = (value == FlatStyle.Popup) ? FlatStyle.Flat : value;
		}

		public override object Clone()
		{
			DataGridViewDisableButtonCell cell = (DataGridViewDisableButtonCell)base.Clone();
			cell.Enabled = Enabled;
			return cell;
		}

		protected override void Paint(Graphics graphics, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates elementState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
		{
			if (Enabled)
			{
				base.Paint(graphics, clipBounds, cellBounds, rowIndex, elementState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);
				return;
			}

			// Deaktiviert: Hintergrund, Rahmen und ein ausgegrauter Button
			using (SolidBrush hintergrund = new SolidBrush(cellStyle.BackColor))
			{
				graphics.FillRectangle(hintergrund, cellBounds);
			}
			PaintBorder(graphics, clipBounds, cellBounds, cellStyle, advancedBorderStyle);
			Rectangle button = new Rectangle(cellBounds.X + 2, cellBounds.Y + 2, cellBounds.Width - 4, cellBounds.Height - 4);
			ButtonRenderer.DrawButton(graphics, button, PushButtonState.Disabled);
			TextRenderer.DrawText(graphics, formattedValue as string, cellStyle.Font, button, SystemColors.GrayText);
		}
	}
}
