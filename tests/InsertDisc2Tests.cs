/*
 * Runs InsertDisc2, presses Return in its Change Disc window, and expects the program to end.
 */
using Xunit;

namespace Tests
{
	public class InsertDisc2Tests
	{
		[Fact]
		public void PromptsForDiscTwoAndEndsOnOk()
		{
			var p = Programs.Start("MultiUtility/InsertDisc2/InsertDisc2.exe", "", Programs.Bin);
			Programs.Key("Change Disc", "Return", 0);
			Programs.Exits(p);
		}
	}
}
