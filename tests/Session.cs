using System;
using System.IO;
using System.Linq;
using Code.Audio;
using Code.TypingLogic;
using Player;
using TMPro;
using UnityEngine;
using Zenject;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A player started as a user starts it, with its output and the game's log captured.
    /// </summary>
    public sealed class Session : IDisposable
    {
        private readonly StringWriter _output = new StringWriter();
        private readonly TextWriter _console = Console.Out;

        public Session(bool inMain = false, int seed = 7)
        {
            Console.SetOut(_output);
            UnityEngine.Random.InitState(seed);
            Player = new GamePlayer(_output);
            Player.Start();
            if (inMain) Run("click StartButton");
        }

        public GamePlayer Player { get; }
        public string Output => _output.ToString();

        public string Run(params string[] commands)
        {
            int start = _output.GetStringBuilder().Length;
            foreach (string command in commands) Player.Execute(command);
            return _output.ToString().Substring(start);
        }

        public static GameObject Find(string name) => GamePlayer.Find(name);

        /// <summary>
        /// The named object's component: an active one first, else an inactive one.
        /// </summary>
        public static T Get<T>(string name) where T : Component
        {
            GameObject active = Find(name);
            if (active != null && active.TryGetComponent(out T found)) return found;
            foreach (GameObject root in Engine.RootObjects)
                foreach (T component in root.GetComponentsInChildren<T>(true))
                    if (component.name == name) return component;
            throw new InvalidOperationException("No " + typeof(T).Name + " named " + name);
        }

        public static string Text(string name) => GamePlayer.Shown(Get<TMP_Text>(name));

        public static T Resolve<T>() => Get<SceneContext>("Main").Container.Resolve<T>();

        /// <summary>
        /// The voices of AudioService now playing that clip.
        /// </summary>
        public static AudioSource[] Playing(string clip) =>
            Get<AudioService>("AudioService").gameObject.GetComponentsInChildren<AudioSource>().Where(source => source.clip != null && source.clip.name == clip && source.isPlaying).ToArray();

        /// <summary>
        /// Types the text to its end as a player would: confirming the flow tutorial, declining a
        /// call that opens by itself and going back to the laptop.
        /// </summary>
        public void TypeWholeText()
        {
            var reader = new Code.TypingLogic.TextReader(18);
            string text = string.Concat(Enumerable.Range(0, reader.RowCount).Select(reader.GetRow));
            var comparer = Resolve<TextComparer>();
            for (int attempt = 0; attempt < 200 && comparer.TypedCharacterCount < text.Length; attempt++)
            {
                if (Find("FlowConfirmButton") != null) Run("click FlowConfirmButton");
                if (Find("MotherCallPanel") != null) Run("click DeclineButton");
                if (Find("TypingPanel") == null) Run("click LaptopButton");
                if (Find("TypingPanel") == null) Run("wait 1");
                else Run("type " + text.Substring(comparer.TypedCharacterCount, Math.Min(30, text.Length - comparer.TypedCharacterCount)));
            }
        }

        public void AssertNoErrors()
        {
            Assert.DoesNotContain("Error:", Output);
            Assert.DoesNotContain("Exception:", Output);
        }

        public void Dispose() => Console.SetOut(_console);
    }
}
