using System;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Moefan.Tests
{
    // Set once for the whole test assembly, before any test touches the game: FileStorageManager reads
    // Application.persistentDataPath in a static initializer, so every test shares this data folder.
    public static class TestEnvironment
    {
        /// <summary>
        /// A new folder for each run, so saved accounts from other runs are never read.
        /// </summary>
        public static readonly string DataPath = Path.Combine(Path.GetTempPath(), "moefan-tests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Runs when the test assembly loads, before any test or game class is used.
        /// </summary>
        [ModuleInitializer]
        internal static void Initialize()
        {
            Directory.CreateDirectory(DataPath);
            Application.persistentDataPath = DataPath;
        }
    }
}
