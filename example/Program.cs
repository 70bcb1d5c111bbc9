using System;

/// <summary>
/// The start: builds the scene (with the argument "alpha" the plane is in alpha mode), runs the
/// first frame and prints its state, then carries out one command a line from standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scene scene = new Scene(args.Length > 0 && args[0] == "alpha");
        Console.WriteLine(scene.State());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim().Length == 0)
            {
                continue;
            }
            try
            {
                Console.WriteLine(scene.Do(line));
            }
            catch (Exception e)
            {
                Console.WriteLine("cannot do that: " + e.Message);
            }
        }
    }
}
