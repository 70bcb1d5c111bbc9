// Stand-in for the operating system's open-file dialog: it prints the title, folder and file
// patterns and reads the chosen path from standard input.
using System;

public enum FileType { Images, Videos }

public enum KnownFolder { Pictures, Videos }

public static class FileOperations
{
    /// <summary>The chosen path; "" on an empty line or the end of input, which is a cancel.</summary>
    public static string Open(string title, string initialDirectory, FileType type)
    {
        string patterns = type == FileType.Images ? "*.png *.jpg *.jpeg" : "*.mp4 *.mov *.avi *.webm";
        Console.WriteLine(title + " in " + initialDirectory + " (" + patterns + "):");
        return (Console.ReadLine() ?? "").Trim();
    }
}
