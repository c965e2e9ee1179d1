using System;
using System.IO;
using Player;
using UnityEngine;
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

        public Session(bool inMain = false)
        {
            Console.SetOut(_output);
            UnityEngine.Random.InitState(7);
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
        /// The named object's component, inactive objects included.
        /// </summary>
        public static T Get<T>(string name) where T : Component
        {
            foreach (GameObject root in Engine.RootObjects)
                foreach (T component in root.GetComponentsInChildren<T>(true))
                    if (component.name == name) return component;
            throw new InvalidOperationException("No " + typeof(T).Name + " named " + name);
        }

        public void AssertNoErrors()
        {
            Assert.DoesNotContain("Error:", Output);
            Assert.DoesNotContain("Exception:", Output);
        }

        public void Dispose() => Console.SetOut(_console);
    }
}
