// Stands in for a person at the Xbox 360 pad: plays a script on the virtual pad. Used through
// DOTNET_STARTUP_HOOKS; acts only when KINGSWING_PAD names a script and the game is KingSwing.

#region Using Statements

using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
using Microsoft.Xna.Framework.Input;
using Stubs.Gamepad;

#endregion

/// <summary>
/// Startup hook that plays the script KINGSWING_PAD names on a background thread. One command a
/// line, # starts a comment: wait SECONDS, press BUTTON [SECONDS], down BUTTON, up BUTTON,
/// stick X Y.
/// </summary>
internal class StartupHook
{
    #region Fields

    private static readonly string[] sButtonNames = new string[]
    {
        "A", "B", "X", "Y", "Back", "Start", "LeftShoulder", "RightShoulder", "LeftStick", "RightStick",
        "DPadUp", "DPadDown", "DPadLeft", "DPadRight", "LeftTrigger", "RightTrigger"
    };

    #endregion

    #region Methods

    public static void Initialize()
    {
        string script = Environment.GetEnvironmentVariable("KINGSWING_PAD");
        if (string.IsNullOrEmpty(script) || Assembly.GetEntryAssembly()?.GetName().Name != "KingSwing")
            return;

        Thread thread = new Thread(() => Play(File.ReadAllLines(script)));
        thread.IsBackground = true;
        thread.Start();
    }

    /// <summary>
    /// Attaches the pad once MonoGame has initialized SDL, then plays the lines in order, writing
    /// each to standard error. A line it cannot read is reported and skipped.
    /// </summary>
    private static void Play(string[] lines)
    {
        VirtualGamepad.Attach();

        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Split('#')[0].Trim();
            if (line.Length == 0)
                continue;

            Action command = Parse(line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
            if (command == null)
            {
                Console.Error.WriteLine("pad: line " + (i + 1) + " not understood, skipped: " + lines[i]);
                continue;
            }
            Console.Error.WriteLine("pad: " + line);
            command();
        }
    }

    /// <summary>
    /// The command a line's words make, or null when they make none.
    /// </summary>
    private static Action Parse(string[] words)
    {
        float x = 0.15f, y;
        Buttons button = default(Buttons);
        bool isButton = words.Length > 1 && Array.IndexOf(sButtonNames, words[1]) >= 0 && Enum.TryParse(words[1], out button);

        switch (words[0])
        {
            case "wait":
                if (words.Length == 2 && TryParse(words[1], out x))
                    return () => Thread.Sleep(TimeSpan.FromSeconds(x));
                break;
            case "press":
                if (isButton && (words.Length == 2 || (words.Length == 3 && TryParse(words[2], out x))))
                    return () => VirtualGamepad.Press(button, x);
                break;
            case "down":
                if (isButton && words.Length == 2)
                    return () => VirtualGamepad.Down(button);
                break;
            case "up":
                if (isButton && words.Length == 2)
                    return () => VirtualGamepad.Up(button);
                break;
            case "stick":
                if (words.Length == 3 && TryParse(words[1], out x) && TryParse(words[2], out y))
                    return () => VirtualGamepad.Stick(x, y);
                break;
        }
        return null;
    }

    private static bool TryParse(string word, out float value)
    {
        return float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
    }

    #endregion
}
