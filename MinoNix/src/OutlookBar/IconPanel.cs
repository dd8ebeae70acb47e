/*
 * Stacks clickable icons in a scrolling column, each with a centered caption label wired to the
 * same click handler.
 */
namespace OutlookBar
{
	using System;
	using System.Windows.Forms;
	using System.Drawing;

	public class IconPanel : ContentPanel
	{
		protected int iconSpacing;
		protected int margin;

		public int IconSpacing
		{
			get { return iconSpacing; }
		}

		public int Margin
		{
			get { return margin; }
		}

		public IconPanel()
		{
			margin = 10;
			iconSpacing = 67;
			BackColor = System.Drawing.Color.FromArgb(176, 196, 222);
			AutoScroll = true;
		}

		public void AddIcon(string caption, Image image, EventHandler onClickEvent)
		{
			// Each icon adds two controls, so half the count is the next slot; six controls give
			// index 3.
			int iconIndex = Controls.Count / 2;

			PanelIcon icon = new PanelIcon(this, image, iconIndex, onClickEvent);
			Controls.Add(icon);

			Label title = new Label();
			title.Text = caption;
			title.Visible = true;
			// With margin 10, a 32-pixel image and index 1, the caption's y is 10 + 32 + 67 = 109.
			title.Location = new Point(0, margin + image.Size.Height + iconIndex * iconSpacing);
			title.Size = new System.Drawing.Size(Size.Width, 18);
			title.TextAlign = ContentAlignment.TopCenter;
			title.Click += onClickEvent;
			title.Tag = icon;
			Controls.Add(title);
		}
	}
}
