using System;
using System.Collections.Generic;
namespace SaveParser
{
	public static class Rebuilders
	{
		// The struct body of a parsed tree, the inverse of StructItem: written in issue 3.
		public static List<byte> StructOutput(CoreItem item)
		{
			throw new NotImplementedException();
		}
	}
}
