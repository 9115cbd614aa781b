using System;
using System.Collections.Generic;
using System.IO;
using Moefan.Player;
using UnityEngine;

namespace Moefan.Tests
{
	/// <summary>Tests that play the game through the Player, each on a device with nothing saved yet.</summary>
	public abstract class PlayerTests : IDisposable
	{
		/// <summary>The exceptions the game logged since the test began.</summary>
		protected readonly List<string> Exceptions = new List<string>();

		protected PlayerTests()
		{
			// A fresh engine and no saved folders, so every test starts on a device with no
			// account.
			EngineHost.Reset();
			foreach (var dir in Directory.GetDirectories(TestEnvironment.DataPath)) {
				Directory.Delete(dir, true);
			}
			Start();
		}

		/// <summary>The Player started on a reset engine, as the app starts; the exceptions it logs kept.</summary>
		protected void Start()
		{
			Host.Start(null);
			Application.logMessageReceived += (message, stackTrace, type) => {
				if (type == LogType.Exception) {
					Exceptions.Add(message);
				}
			};
		}

		public virtual void Dispose()
		{
			// SignUp changes the step new users start at; it is set back for the next test.
			TestServer.Host.State.NewUserTutorialStatus = "Story1";
			EngineHost.Reset();
		}

		/// <summary>Typed commands, as a person types them; what the Player printed.</summary>
		internal static string Run(params string[] commands)
		{
			// One writer for all the commands, so the output of each is kept in order.
			var output = new StringWriter();
			foreach (var command in commands) {
				Host.Execute(command, output);
			}
			return output.ToString();
		}
	}
}
