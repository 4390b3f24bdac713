/*
 * Bit flags for up-down and left-right conversion; they combine, so 3 means both.
 */
using System;

namespace ActiveCamera {
	[Flags]
	public enum ConvertDirection {
		None = 0,
		UpDown = 1,
		LeftRight = 2
	}
}
