using System.Drawing;

namespace MinoNix.AntiHook.RulesEditor
{
	/// <summary>
	/// Reads the icon that a file shows in the shell.
	/// </summary>
	public class IconReader
	{
		public enum EnumIconSize
		{
			Large = 0,
			Small = 1
		}

		private IconReader()
		{
		}

		/// <summary>
		/// The file's own associated icon, 32 or 16 pixels square. No link overlay is drawn.
		/// </summary>
		public static Icon GetFileIcon(string path, EnumIconSize size, bool linkOverlay)
		{
			int side = (size == EnumIconSize.Small) ? 16 : 32;
			using (Icon icon = Icon.ExtractAssociatedIcon(path))
			{
				return new Icon(icon, side, side);
			}
		}
	}
}
