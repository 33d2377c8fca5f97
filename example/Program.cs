using System;
using System.IO;
using Example;

// dotnet run --project example [FILE]: the commands come from FILE, else from standard input.
using var host = new Host(Console.Out) { Echo = args.Length > 0 || Console.IsInputRedirected };
using TextReader input = args.Length > 0 ? File.OpenText(args[0]) : Console.In;
try { host.Load(); host.StartRun(); }
catch (InvalidOperationException e) { Console.WriteLine(e.Message); return 1; }
for (string line = input.ReadLine(); line != null && host.Run(line); line = input.ReadLine()) { }
return 0;
