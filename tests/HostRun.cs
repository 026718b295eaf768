using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    // One run of the program as a player starts it: the game, the stand-ins and the host are loaded anew,
    // so that no static state passes from one run to the next. Commands go in as lines; what the program
    // prints, its log included, comes back as text.
    public sealed class HostRun : IDisposable
    {
        /// <summary>
        /// Collectible, so Unload can release this run's assemblies and their static state.
        /// </summary>
        private sealed class RunContext : AssemblyLoadContext
        {
            private static readonly string[] OWN = { "Host", "Game", "Stubs" };

            public RunContext() : base(isCollectible: true) { }

            protected override Assembly Load(AssemblyName i_Name)
            {
                // Only the program's own assemblies are loaded anew from the build folder. Null
                // leaves the rest to the default context, shared with the tests.
                return Array.IndexOf(OWN, i_Name.Name) >= 0 ? LoadFromAssemblyPath(Path.Combine(AppContext.BaseDirectory, i_Name.Name + ".dll")) : null;
            }
        }

        // Runs are seeded, so that a test plays the same match each time.
        private const int SEED = 1;

        private readonly RunContext m_Context = new RunContext();
        private readonly object m_Host;
        private readonly MethodInfo m_Execute;
        private readonly StringWriter m_Output = new StringWriter();
        /// <summary>
        /// Field initialisers run before the constructor, so this is the console writer as it was
        /// before the redirection.
        /// </summary>
        private readonly TextWriter m_Console = Console.Out;
        private int m_Read;

        public string SavePath { get; }

        public HostRun(string i_SavePath = null)
        {
            SavePath = i_SavePath ?? Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(SavePath);
            // Console.Out is process-wide, which is why this assembly turns off parallel tests. It
            // is redirected before the host exists, so boot output is caught too.
            Console.SetOut(m_Output);

            Type hostType = m_Context.LoadFromAssemblyName(new AssemblyName("Host")).GetType("GameHost");
            m_Host = Activator.CreateInstance(hostType, (TextWriter)m_Output);
            m_Execute = hostType.GetMethod("Execute");
            hostType.GetMethod("Boot").Invoke(m_Host, new object[] { SavePath, SEED });
        }

        // Runs the commands and returns what was printed since the last call.
        public string Do(params string[] i_Lines)
        {
            foreach (string line in i_Lines)
                m_Execute.Invoke(m_Host, new object[] { line });
            string all = m_Output.ToString();
            // m_Read marks what earlier calls already returned. If the first call saw 120
            // characters, the next one returns from character 120 on.
            string fresh = all.Substring(m_Read);
            m_Read = all.Length;
            return fresh;
        }

        public string Transcript => m_Output.ToString();

        public bool HasQuit => (bool)m_Host.GetType().GetProperty("HasQuit").GetValue(m_Host);

        // A type of this run's own game, host or stand-ins.
        public Type GameType(string i_Name)
        {
            foreach (Assembly assembly in m_Context.Assemblies)
            {
                Type type = assembly.GetType(i_Name);
                if (type != null)
                    return type;
            }
            return null;
        }

        public void Dispose()
        {
            // Quit runs before the console is restored, so its output still lands in the
            // transcript. Unload comes last, after the host is done.
            m_Execute.Invoke(m_Host, new object[] { "quit" });
            Console.SetOut(m_Console);
            m_Context.Unload();
        }
    }
}
