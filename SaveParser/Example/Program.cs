using System;
using SaveParser;

// Reads a save, prints the root's properties and writes the tree back: Example <save file> <output file>
if (args.Length != 2) {
	Console.Error.WriteLine("usage: Example <save file> <output file>");
	return 1;
}
ReadFile save = new ReadFile(args[0]);
if (save.err) {
	Console.Error.WriteLine("not a save file: " + args[0]);
	return 1;
}
foreach (SaveObject stat in save.TheSubs[0].TheStats) {
	Console.WriteLine(stat.PropertyName + "\t" + stat.PropertyType + "\t" + stat.Value);
}
save.BuildFile(args[1]);
return 0;
