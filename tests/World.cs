using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one world per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Gives each test a fresh engine world in its own run folder.
    /// </summary>
    public abstract class World : IDisposable
    {
        protected readonly string RunFolder;

        protected World()
        {
            RunFolder = Path.Combine(Path.GetTempPath(), "is-tests", Guid.NewGuid().ToString("N"));
            Host.Reset(RunFolder);
        }

        /// <summary>
        /// What the engine's log printed while act ran.
        /// </summary>
        protected static string CaptureLog(Action act)
        {
            var saved = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                act();
            }
            finally
            {
                Console.SetOut(saved);
            }
            return log.ToString();
        }

        public virtual void Dispose()
        {
            Host.Reset(RunFolder);
            try
            {
                Directory.Delete(RunFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
