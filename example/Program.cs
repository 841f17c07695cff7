using System;

/// <summary>
/// The start: one command a line from standard input, until the input ends or the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        Console.WriteLine("Town builder. " + Session.Help);
        Session session = new Session(Console.Out);
        string line;
        while (!session.HasQuit && (line = Console.ReadLine()) != null)
        {
            session.Execute(line);
        }
    }
}
