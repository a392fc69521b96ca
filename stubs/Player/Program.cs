// Stand-in for the Unity player: runs the scene's frames, paced to the wall clock, and reads typed commands.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        /// <summary>The active object of that name, "(Clone)" ignored.</summary>
        public static GameObject Named(string _sName)
        {
            return GameObject.Find(_sName) ?? GameObject.Find(_sName + "(Clone)");
        }

        /// <summary>Each active screen with its labels, the game state and the run's figures.</summary>
        public static string Show()
        {
            string sText = string.Empty;
            foreach (GUI_Base scrptScreen in UnityEngine.Object.FindObjectsOfType<GUI_Base>())
            {
                sText += "[" + scrptScreen.name.Replace("(Clone)", string.Empty) + "]";
                foreach (UILabel lbl in scrptScreen.gameObject.GetComponentsInChildren<UILabel>().Where(l => l.gameObject.activeInHierarchy && l.text != string.Empty))
                {
                    sText += " " + lbl.name + "=\"" + lbl.text + "\"";
                }
                foreach (UIButtonMessage btn in scrptScreen.gameObject.GetComponentsInChildren<UIButtonMessage>().Where(b => b.gameObject.activeInHierarchy))
                {
                    sText += " button:" + btn.name.Replace("(Clone)", string.Empty);
                }
                sText += "\n";
            }
            GST_GameManager scrptGameManager = GST_StaticFunctions.GetGameManager();
            return sText + "state=" + scrptGameManager.state + " distance=" + scrptGameManager.GetTotalDistance() + " score=" + scrptGameManager.GetScore() + " timeScale=" + Time.timeScale;
        }

        /// <summary>Runs one command line; returns the number of frames it asks to run.</summary>
        public static int Execute(string _sLine)
        {
            string[] tWords = _sLine.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
            GameObject go = tWords.Length > 1 ? Named(tWords[1]) : null;
            switch (tWords[0])
            {
                case "wait":
                    return (int)Math.Round(float.Parse(tWords[1], CultureInfo.InvariantCulture) * Time.captureFramerate);
                case "fps":
                    Time.captureFramerate = int.Parse(tWords[1]);
                    break;
                case "key":
                    Input.PressKey(Enum.Parse<KeyCode>(tWords[1]));
                    return 1;
                case "send" when go != null && tWords.Length > 2:
                    go.SendMessage(tWords[2], tWords.Length > 3 ? Argument(_sLine.Split(' ', 4)[3]) : null);
                    break;
                case "type" when go != null:
                    go.GetComponent<UIInput>().text = _sLine.Split(' ', 3).ElementAtOrDefault(2) ?? string.Empty;
                    break;
                case "show":
                    Console.WriteLine(Show());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.WriteLine("Unknown command or object: " + _sLine);
                    break;
            }
            return 0;
        }

        private static object Argument(string _sText)
        {
            if (int.TryParse(_sText, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i)) return i;
            if (float.TryParse(_sText, NumberStyles.Float, CultureInfo.InvariantCulture, out float f)) return f;
            if (bool.TryParse(_sText, out bool b)) return b;
            return _sText;
        }

        public static void Main(string[] _tArgs)
        {
            bool bFast = _tArgs.Contains("--fast");
            BlockingCollection<string> qLines = new BlockingCollection<string>();
            new Thread(() =>
            {
                string sLine;
                while ((sLine = Console.ReadLine()) != null) qLines.Add(sLine);
                qLines.CompleteAdding();
            }) { IsBackground = true }.Start();

            Scene.Build();
            Stopwatch swClock = Stopwatch.StartNew();
            double dNextFrame = 0;
            int iFramesToRun = 0;
            while (!Application.isQuitRequested)
            {
                if (iFramesToRun == 0)
                {
                    // Fast: frames run only for wait; paced: the game goes on between commands.
                    string sLine = null;
                    if (bFast ? !qLines.TryTake(out sLine, Timeout.Infinite) : !qLines.TryTake(out sLine) && qLines.IsCompleted) break;
                    sLine = sLine?.Split('#')[0].Trim();
                    if (!string.IsNullOrEmpty(sLine))
                    {
                        iFramesToRun = Execute(sLine);
                        continue;
                    }
                    if (bFast) continue;
                }
                PlayerLoop.Step();
                if (iFramesToRun > 0) iFramesToRun--;
                // Frames are slept to the wall clock so that game time keeps pace with real time;
                // Unity's player does not slow its frames to match captureFramerate.
                if (!bFast)
                {
                    dNextFrame = Math.Max(dNextFrame + 1.0 / Time.captureFramerate, swClock.Elapsed.TotalSeconds - 0.1);
                    double dSleep = dNextFrame - swClock.Elapsed.TotalSeconds;
                    if (dSleep > 0) Thread.Sleep(TimeSpan.FromSeconds(dSleep));
                }
            }
        }
    }
}
