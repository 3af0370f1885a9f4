using System;
using System.IO;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Game.Tests.Options
{
    /// <summary>
    /// Base of the options tests: the game's settings singleton (CustomQuality.Instance) is put
    /// back as it was after each test, and the string and time-trial assets that the game caches
    /// in statics are read afresh, so test order does not matter.
    /// </summary>
    public abstract class OptionsWorld : IDisposable
    {
        private readonly string settings = JsonConvert.SerializeObject(CustomQuality.Instance);

        protected OptionsWorld()
        {
            typeof(StringLanguageLibrary).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(TimeTrialTimes).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        public void Dispose()
        {
            JsonConvert.PopulateObject(settings, CustomQuality.Instance,
                new JsonSerializerSettings { ObjectCreationHandling = ObjectCreationHandling.Replace });
        }

        /// <summary>An option selector as the options panel holds it: children "Arrows" and "Text".</summary>
        protected static OptionSelector Selector(string name)
        {
            GameObject go = new GameObject(name);
            new GameObject("Arrows").transform.SetParent(go.transform, false);
            GameObject text = new GameObject("Text");
            text.transform.SetParent(go.transform, false);
            text.AddComponent<Text>();
            return go.AddComponent<OptionSelector>();
        }

        protected static Text Label(GameObject owner)
        {
            return owner.GetComponentInChildren<Text>();
        }

        /// <summary>Files written on a worker thread (SaveSystem.Save): wait until they are whole.</summary>
        protected static string ReadWhenWritten(string path)
        {
            for (int i = 0; i < 200; i++)
            {
                if (File.Exists(path))
                {
                    try
                    {
                        string text = File.ReadAllText(path);
                        JToken.Parse(text);
                        return text;
                    }
                    catch (Exception e) when (e is IOException || e is JsonReaderException)
                    {
                    }
                }
                Thread.Sleep(10);
            }
            throw new TimeoutException("Not written: " + path);
        }

        protected static string DataFile(string name)
        {
            return Path.Combine(Application.persistentDataPath, name);
        }
    }

    /// <summary>What the game prints (Debug.Log, the GameAnalytics stand-in) while it is alive.</summary>
    public sealed class ConsoleCapture : IDisposable
    {
        private readonly TextWriter original = Console.Out;
        private readonly StringWriter writer = new StringWriter();

        public ConsoleCapture()
        {
            Console.SetOut(TextWriter.Synchronized(writer));
        }

        public string Text
        {
            get { return writer.ToString(); }
        }

        public void Dispose()
        {
            Console.SetOut(original);
        }
    }
}
