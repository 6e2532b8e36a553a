using System;
class Program { static int Main(string[] args) { Console.WriteLine("example"); return 0; } }
