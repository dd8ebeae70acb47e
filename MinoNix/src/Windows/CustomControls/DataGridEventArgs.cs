using System;

namespace MinoNix.Windows.CustomControls
{
    /// <summary>
    /// Arguments of FormatCellEventHandler.
    /// </summary>
    public class DataGridFormatCellEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Arguments of BoolValueChangedEventHandler.
    /// </summary>
    public class BoolValueChangedEventArgs : EventArgs
    {
    }
}
