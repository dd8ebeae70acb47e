namespace OutlookBar
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// The clickable image of one icon slot in an IconPanel. Its Tag is itself, as the Tag of the
	/// slot's label is, so a click handler finds the icon through either.
	/// </summary>
	public class PanelIcon : PictureBox
	{
		private int index;

		public PanelIcon(IconPanel panel, Image image, int index, EventHandler onClick)
		{
			this.index = index;
			Image = image;
			Size = image.Size;
			// Centred over the slot's label, at the slot's top.
			Location = new Point((panel.Size.Width - image.Size.Width) / 2, panel.Margin + index * panel.IconSpacing);
			Tag = this;
			Visible = true;
			Click += onClick;
		}

		public int Index
		{
			get { return index; }
		}
	}
}
