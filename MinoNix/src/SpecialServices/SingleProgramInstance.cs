using System;
using System.Diagnostics;
using System.Threading;
using System.Reflection;
using System.Runtime.InteropServices;

namespace MinoNix.SpecialServices
{
	/// <summary>
	/// Claims a named mutex per executable name (plus an optional identifier); IsSingleInstance is
	/// true only for the copy that created and owns it.
	/// </summary>
	public class SingleProgramInstance : IDisposable
	{
		const int SW_RESTORE = 9;

		Mutex _processSync;
		bool _owned = false;

		[DllImport("user32.dll")]
		static extern bool SetForegroundWindow(IntPtr hWnd);

		[DllImport("User32.DLL")]
		static extern bool ShowWindowAsync(
			IntPtr hWnd,
			int nCmdShow);

		[DllImport("user32.DLL")]
		static extern bool IsIconic(IntPtr hWnd);

		public SingleProgramInstance()
		{
			_processSync = new System.Threading.Mutex(
				true,
				Assembly.GetExecutingAssembly().GetName().Name,
				out _owned);
		}

		public SingleProgramInstance(string identifier)
		{
			_processSync = new System.Threading.Mutex(
				true,
				Assembly.GetExecutingAssembly().GetName().Name + identifier,
				out _owned);
		}

		/// <summary>
		/// The finalizer runs on a thread other than the one that acquired the mutex, where
		/// ReleaseMutex throws, so it only closes the handle; Dispose releases the mutex.
		/// </summary>
		~SingleProgramInstance()
		{
			_processSync.Close();
		}

		public bool IsSingleInstance
		{
			get
			{
				return _owned;
			}
		}

		/// <summary>
		/// Brings the main window of the other running copy of this program forward, and restores
		/// it first when it is minimized.
		/// </summary>
		public void RaiseOtherProcess()
		{
			int currentId = Process.GetCurrentProcess().Id;
			// The other copy is found by the executing assembly's name, as the mutex is named.
			foreach (Process other in Process.GetProcessesByName(Assembly.GetExecutingAssembly().GetName().Name))
			{
				if (other.Id != currentId)
				{
					IntPtr hWnd = other.MainWindowHandle;
					if (IsIconic(hWnd))
					{
						ShowWindowAsync(hWnd, SW_RESTORE);
					}
					SetForegroundWindow(hWnd);
					return;
				}
			}
		}

		void Release()
		{
			//If owned, cleanup mutex
			if (_owned)
			{
				//Release here and now, so appl with out clean will still work
				_processSync.ReleaseMutex();
				// Cleared so that Dispose followed by the finalizer, or a repeated Dispose,
				// releases the mutex only once.
				_owned = false;
			}
		}

		#region IDisposable Members

		public void Dispose()
		{
			Release();
			_processSync.Close();

			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
