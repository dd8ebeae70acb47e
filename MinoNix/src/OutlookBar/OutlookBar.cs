namespace OutlookBar
{
	using System.Windows.Forms;

	/// <summary>
	/// A bar of bands, each a title button over its content. The selected band's content fills
	/// the bar below the titles above it; the other bands show only their titles.
	/// </summary>
	public class OutlookBar : Panel
	{
		private int buttonHeight;
		private int selectedBand;

		public void Initialize()
		{
			buttonHeight = 25;
			selectedBand = 0;
		}

		public void AddBand(string caption, ContentPanel content)
		{
			content.outlookBar = this;
			BandTagInfo bti = new BandTagInfo(this, Controls.Count);
			Controls.Add(new BandPanel(caption, content, bti));
			// Lays the new band out at once, so its content has the bar's width before it is
			// filled.
			SelectBand(selectedBand);
		}

		public void SelectBand(int index)
		{
			selectedBand = index;
			int top = 0;
			for (int i = 0; i < Controls.Count; i++)
			{
				Control band = Controls[i];
				int height = buttonHeight;
				if (i == index)
				{
					height = ClientSize.Height - (Controls.Count - 1) * buttonHeight;
				}
				band.SetBounds(0, top, ClientSize.Width, height);
				// BandPanel adds its button first and its content second.
				band.Controls[0].SetBounds(0, 0, ClientSize.Width, buttonHeight);
				band.Controls[1].SetBounds(0, buttonHeight, ClientSize.Width, height - buttonHeight);
				band.Controls[1].Visible = (i == index);
				top += height;
			}
		}
	}
}
