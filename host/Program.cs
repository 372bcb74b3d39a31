namespace Host { static class Program { static int Main(string[] args) { if (args.Length == 2 && args[0] == "--tool") return Tools.Run(args[1]); return 0; } } }
