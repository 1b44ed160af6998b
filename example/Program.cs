// The program's start: Unity loads SceneQuest and runs the frames; the commands come one a line
// from the file named as the argument, or from standard input.
using System;
using System.IO;

public static class Program
{
    public static int Main(string[] args)
    {
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while ((line = input.ReadLine()) != null)
        {
            try
            {
                if (!Host.Execute(line)) break;
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("error: " + e.Message);
            }
        }
        return 0;
    }
}
