/*
 * Abstract base for band content panels, visible on creation.
 */
using System.Windows.Forms;

namespace OutlookBar
{
	public abstract class ContentPanel : Panel
	{
		public OutlookBar outlookBar;

		public ContentPanel()
		{
			Visible = true;
		}
	}
}
