/*
 * Drives SRHM through the host example as a user at its console would: each test starts a new
 * host (a fresh engine with the plug-in loaded and the lobby up), types commands and reads what
 * the host printed. The engine stand-in is static, so the tests run one at a time.
 */
using System;
using System.IO;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SRHM.Tests
{
    public abstract class HostTest
    {
        protected const string Menu = "Speedrun Routing Helper Mod";
        private readonly StringWriter _output = new StringWriter();
        private readonly GameHost _host;

        protected HostTest()
        {
            Console.SetOut(_output);
            _host = new GameHost();
            _host.Start();
        }

        protected static PlayerController Player => PlayerController.PlayerClient.Value;

        /// <summary>Runs the commands and returns what they printed.</summary>
        protected string Run(params string[] commands)
        {
            int start = _output.GetStringBuilder().Length;
            foreach (string command in commands)
            {
                _host.Run(command);
            }
            return _output.ToString().Substring(start);
        }

        /// <summary>All that the host has printed, its start included.</summary>
        protected string Printed => _output.ToString();

        protected string OpenMenu() => Run("key RightShift", "frame");

        protected static object Field(object target, string name) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);

        protected static void AssertAt(Vector3 expected, Vector3 actual)
        {
            Assert.Equal(expected.x, actual.x, 3);
            Assert.Equal(expected.y, actual.y, 3);
            Assert.Equal(expected.z, actual.z, 3);
        }
    }
}
