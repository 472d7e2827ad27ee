// Stand-in for Windows Installer's msiexec.exe, a host program that is not rebuilt here: it prints
// its command line and reports success (exit code 0), so that Install's calls can run and be seen.
using System;

namespace Msiexec
{
	class Program
	{
		static int Main(string[] args)
		{
			Console.WriteLine("msiexec " + string.Join(" ", args));
			return 0;
		}
	}
}
