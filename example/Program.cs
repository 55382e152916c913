// The start: plays the Unity player's part. It builds the main scene, runs the player loop and reads typed commands.
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
    /// <summary>
    /// Builds the scene and prints every dialog open and close to the console. It then runs the
    /// loop for half a second and reads commands one line at a time until end of input, an
    /// application quit request or "quit". Each outcome returns 0.
    /// </summary>
    public static int Main(string[] args)
    {
        var scene = SceneBuilder.Build();
        UIManager.instance.showDialog.AddListener(id => Console.WriteLine("[dialog opened] " + id));
        UIManager.instance.closeDialog.AddListener(id => Console.WriteLine("[dialog closed] " + id));
        Host.Run(0.5f);
        Console.WriteLine("Ready. Commands: click X Y | tap NAME | drag X1 Y1 X2 Y2 | press NAME | hover NAME | key NAME | wait SECONDS | quit");
        string line;
        // Application.quitRequested is checked before each read, so a quit that a command triggers
        // ends the loop at the next pass.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            // The words after the command, joined by single spaces. For example, "hover Close
            // Button" gives "Close Button". A one-word line gives an empty string, because the
            // count is 0.
            string name = string.Join(" ", words, 1, words.Length - 1);
            // Parses with the invariant culture, so "0.5" reads the same on any locale. A missing
            // word throws IndexOutOfRangeException and a bad number throws FormatException; both
            // are reported by the catch below.
            float F(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
            try
            {
                switch (words[0])
                {
                    case "click": Host.Click(F(1), F(2)); break;
                    case "drag": Host.Drag(F(1), F(2), F(3), F(4)); break;
                    case "tap": if (!Host.Tap(name)) Console.WriteLine("no object to tap: " + name); break;
                    case "press": if (!Host.PressUI(name)) Console.WriteLine("no UI element: " + name); break;
                    case "hover": if (!Host.HoverUI(name)) Console.WriteLine("no UI element: " + name); break;
                    // Parses the key name without regard to case, so "key escape" matches
                    // KeyCode.Escape. An unknown name throws ArgumentException, which is caught
                    // below.
                    case "key": Host.Key((KeyCode)Enum.Parse(typeof(KeyCode), name, true)); break;
                    case "wait": Host.Run(F(1)); break;
                    case "quit": return 0;
                    default: Console.WriteLine("unknown command: " + words[0]); break;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine("bad command: " + line.Trim() + " (" + e.Message + ")");
            }
            // Runs two frames after every command, failed ones included, before the next line is
            // read.
            Host.Frames(2);
        }
        return 0;
    }
}
