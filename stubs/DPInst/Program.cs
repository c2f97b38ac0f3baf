// Stand-in for Windows' DPInst, the driver package installer, which can't be had here. It waits for
// one line on standard input, or its end, as the real one waits for its wizard to be clicked
// through, then reports each .inf file of the /PATH folder as installed and exits with their count.
using System;
using System.IO;

Console.ReadLine();
string[] infs = Directory.GetFiles(args[Array.IndexOf(args, "/PATH") + 1], "*.inf");
foreach (string inf in infs)
{
    Console.WriteLine("Installed " + inf);
}
return infs.Length;
