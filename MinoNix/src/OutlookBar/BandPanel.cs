/*
 * Builds a band as a panel holding a caption button and its content panel. BandTagInfo pairs the
 * owning OutlookBar with the band's index, and clicking the button passes that index to
 * OutlookBar.SelectBand.
 */
namespace OutlookBar
{
	using System;
	using System.Windows.Forms;

	internal class BandTagInfo
	{
		public OutlookBar outlookBar;
		public int index;

		public BandTagInfo(OutlookBar ob, int index)
		{
			outlookBar = ob;
			this.index = index;
		}
	}

	internal class BandPanel : Panel
	{
		public BandPanel(string caption, ContentPanel content, BandTagInfo bti)
		{
			BandButton title = new BandButton(caption, bti);
			Controls.Add(title);
			Controls.Add(content);
		}
	}

	internal class BandButton : Button
	{
		private BandTagInfo bti;

		public BandButton(string caption, BandTagInfo bti)
		{
			Text = caption;
			FlatStyle = FlatStyle.Standard;
			Visible = true;
			this.bti = bti;
			// Clicking selects this band by its stored index.
			Click += new EventHandler(SelectBand);
		}

		private void SelectBand(object sender, EventArgs e)
		{
			bti.outlookBar.SelectBand(bti.index);
		}
	}
}
