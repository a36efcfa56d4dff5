using System;
using FileOps;

// shuffle <source> <output> <separator>
// order <SortByTag> <separator> <source> <output>
var fileOps = new FileOps.FileOps();
if (args[0] == "shuffle")
{
    Console.WriteLine(fileOps.ShuffleFiles(args[1], args[2], args[3]));
}
else if (args[0] == "order")
{
    Console.WriteLine(fileOps.OrderFiles(Enum.Parse<SortByTag>(args[1]), args[2], args[3], args[4]));
}
