/*
 * Event data carrying a single IsInternal flag that is fixed when the arguments are constructed.
 */
using System;

namespace ECMCommander.UI.Preview
{
	public class PageIndexChangedEventArgs : EventArgs
	{
		public PageIndexChangedEventArgs(bool isInternal)
		{
			this.IsInternal = isInternal;
		}

		public bool IsInternal { get; private set; }
	}
}
