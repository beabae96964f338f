using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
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
    }
}
