using System;
using System.IO;
using Example;
using RoR2;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // A fresh world with the plugins loaded (once per process, as in the game) and a run as Kira.
    public class Game : IDisposable
    {
        public readonly StringWriter Output = new StringWriter();
        public readonly Host Host;

        public Game()
        {
            World.Reset();
            Host = new Host(Output);
            Host.Load();
            Host.StartRun();
        }

        public CharacterBody Kira => Host.Kira;
        public string Log => Output.ToString();

        public void Do(params string[] lines)
        {
            foreach (string line in lines) Host.Run(line);
        }

        public void Dispose() => Host.Dispose();
    }
}
