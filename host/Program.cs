// The start: does Unity's part of running the game. Starts the server stand-in on loopback, loads the title scene,
// runs the frame loop and reads typed commands from standard input or a file.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        var dataDir = Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? Path.Combine(Environment.CurrentDirectory, "data");
        Directory.CreateDirectory(dataDir);
        var url = GameServerHost.Start(0, Path.Combine(dataDir, "server.json"));
        Console.WriteLine("server stand-in: " + url);
        HostGame.Boot(url, dataDir);

        // With an argument, commands are read from that file; otherwise they come from standard
        // input.
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        // Engine.QuitRequested is checked before each read. The loop also ends at end of input, or
        // when Command returns false.
        while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            // An exception is printed and the loop goes on, so a bad command such as "tap 5" (no
            // w[2]) does not end the session.
            try { if (!Command(line)) break; }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
        PlayerPrefs.Save();
        GameServerHost.Stop();
        return 0;
    }

    // One typed command; false ends the loop.
    public static bool Command(string line)
    {
        // Repeated spaces are dropped. The line is already trimmed and non-empty, so w[0] always
        // exists.
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // The invariant culture reads "0.5" with a dot whatever the system locale.
        float F(int i) { return float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture); }
        switch (w[0])
        {
            case "tap": Input.Tap(new Vector2(F(1), F(2))); Engine.Run(0.5f); break;
            case "hold":
                // A hold is a drag that starts and ends at one point, lasting F(3) seconds as a
                // frame count. The engine then runs 0.2 s past the hold.
                Input.Drag(new Vector2(F(1), F(2)), new Vector2(F(1), F(2)), (int)(F(3) / Engine.FrameTime));
                Engine.Run(F(3) + 0.2f); break;
            case "swipe":
                // Without a duration, a swipe takes 6 frames and the engine runs 0.5 s.
                Input.Drag(new Vector2(F(1), F(2)), new Vector2(F(3), F(4)), w.Length > 5 ? (int)(F(5) / Engine.FrameTime) : 6);
                Engine.Run(w.Length > 5 ? F(5) + 0.2f : 0.5f); break;
            case "click":
                {
                    var go = HostGame.FindActive(w[1]);
                    if (go == null) { Console.WriteLine("no active object " + w[1]); break; }
                    if (!go.GetComponent<Button>().Click()) Console.WriteLine(w[1] + " is not interactable");
                    Engine.Run(0.5f);
                    break;
                }
            case "press":
                {
                    // The label is the rest of the line, so "press Start Game" looks for "Start
                    // Game". A line break in a label is written " / ".
                    var label = line.Substring(w[0].Length).Trim();
                    var button = HostGame.ButtonLabelled(label);
                    if (button == null) { Console.WriteLine("no button labelled " + label); break; }
                    if (!button.Click()) Console.WriteLine(label + " is not interactable");
                    Engine.Run(0.5f);
                    break;
                }
            case "type":
                {
                    var go = HostGame.FindActive(w[1]);
                    if (go == null) { Console.WriteLine("no active object " + w[1]); break; }
                    // Every word after the name is joined with single spaces, so runs of spaces in
                    // the text collapse.
                    go.GetComponent<InputField>().text = string.Join(" ", w.Skip(2));
                    break;
                }
            case "wait": Engine.Run(F(1)); break;
            case "scene": UnityEngine.SceneManagement.SceneManager.LoadScene(w[1]); Engine.Run(0.5f); break;
            case "look": Console.Write(HostGame.Look()); break;
            case "quit": Application.Quit(); return false;
            default: Console.WriteLine("commands: tap X Y | hold X Y S | swipe X1 Y1 X2 Y2 [S] | click NAME | press LABEL | type NAME TEXT | wait S | scene NAME | look | quit"); break;
        }
        return true;
    }
}
