// The host example: it does what Unity does at launch and no more. It makes the launch object with
// LaunchManager (its loading prefab is the LaunchLogic prefab from Resources), runs frames, and reads
// typed commands from standard input, one a line:
//   wait S                  run S seconds of game time
//   key NAME                the key (a KeyCode name, e.g. Escape) goes down for one frame
//   call PATH METHOD [ARG]  GameObject.Find(PATH).SendMessage(METHOD, ARG): what a button or event
//                           wired in the scene does; ARG is an int, a float, true/false or a word
// At the end of input it ends. A command that fails prints why, and the next one runs.
using System;
using System.Globalization;
using UnityEngine;

static class Program
{
    static void Main()
    {
        GameObject launch = new GameObject("Launch");
        launch.AddComponent<LaunchManager>()._loadingPrefab = Resources.Load<LaunchLogic>("LaunchLogic").gameObject;

        string line;
        while (!EngineRunner.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) continue;
            try
            {
                Run(words);
            }
            catch (Exception e)
            {
                Console.WriteLine("[host] " + line + ": " + e.Message);
            }
        }
        PlayerPrefs.Save();
    }

    static void Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                EngineRunner.RunSeconds(float.Parse(words[1], CultureInfo.InvariantCulture));
                break;
            case "key":
                EngineRunner.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            case "call":
                GameObject target = GameObject.Find(words[1]);
                if (target == null) throw new ArgumentException("no active object " + words[1]);
                target.SendMessage(words[2], words.Length > 3 ? Argument(words[3]) : null);
                break;
            default:
                throw new ArgumentException("unknown command; use wait S, key NAME or call PATH METHOD [ARG]");
        }
    }

    static object Argument(string word)
    {
        int i;
        float f;
        bool b;
        if (int.TryParse(word, NumberStyles.Integer, CultureInfo.InvariantCulture, out i)) return i;
        if (float.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out f)) return f;
        if (bool.TryParse(word, out b)) return b;
        return word;
    }
}
