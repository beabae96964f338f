using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The engine stand-in is one process-wide world, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts each test on a fresh world and keeps what the game prints on standard output.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        readonly TextWriter console = Console.Out;
        readonly StringWriter output = new StringWriter();
        protected readonly List<MessageBase> messages = new List<MessageBase>();

        protected GameTest()
        {
            PlayerLoop.Reset();
            Console.SetOut(output);
            MessageBroker.Default.Receive<MessageBase>().Subscribe(messages.Add);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            Assert.Empty(PlayerLoop.Errors);
        }

        /// <summary>The lines printed so far.</summary>
        protected string[] Lines { get { return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray(); } }

        protected string[] LinesStarting(string prefix) { return Lines.Where(l => l.StartsWith(prefix)).ToArray(); }

        protected IEnumerable<MessageBase> Sent(int id) { return messages.Where(m => m.id == id); }

        /// <summary>Starts the game as the start does: the scenes registered, "Menu" loaded, a first frame.</summary>
        protected void StartGame()
        {
            Program.RegisterScenes();
            SceneManager.LoadScene("Menu");
            PlayerLoop.Frame();
        }

        /// <summary>Types device commands, as on the start's standard input.</summary>
        protected void Do(params string[] commands)
        {
            foreach (string command in commands) Device.Execute(command);
        }

        protected static GameObject Object(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).First(go => go.name == name);
        }

        protected static bool Active(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
        }

        protected static string TextOf(string name) { return Object(name).GetComponent<Text>().text; }

        /// <summary>The answer to a parents' question such as "7-8=?" or "7 - 8=?".</summary>
        protected static string AnswerTo(string question)
        {
            question = question.Replace(" ", "");
            int a = question[0] - '0', b = question[2] - '0';
            return (question[1] == '+' ? a + b : a - b).ToString();
        }
    }
}
