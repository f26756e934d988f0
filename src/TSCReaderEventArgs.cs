using System;

namespace TallyConsoleApplication
{
	/// <summary>
	/// TSCReaderEventArgs。封装读写器读取状态
	/// </summary>
	public class TSCReaderEventArgs : EventArgs
	{
		/// <summary>
		/// Set only in the constructor and exposed read-only, so every listener of one event sees
		/// the same status.
		/// </summary>
		private ReadStatus _readStatus;

		/// <summary>
		/// 构造
		/// </summary>
		public TSCReaderEventArgs(ReadStatus status)
		{
			this._readStatus = status;
		}

		/// <summary>
		/// 读取状态状态
		/// </summary>
		public ReadStatus Status
		{
			get
			{
				return this._readStatus;
			}
		}

	}
}
