using System.Collections.Concurrent;
using LANNOLOR.TriangleMesh.Data;
using Xunit;

namespace LANNOLOR.TriangleMesh.Data.Tests
{
    public class LauncherTests
    {
        /// <summary>
        /// An engine that is a shell script beside its setup file; $1 is the setup file and $b its
        /// name without extension.
        /// </summary>
        class ScriptRun
        {
            public readonly string Folder = Domain.TempFolder();
            public readonly LannolorEngineSimpleLauncher Launcher;
            public readonly ConcurrentQueue<string> Events = new ConcurrentQueue<string>();
            public readonly ManualResetEventSlim Started = new ManualResetEventSlim(), Ended = new ManualResetEventSlim();

            public ScriptRun(string script)
            {
                File.WriteAllText(Path.Combine(Folder, "engine.sh"), "b=\"${1%.*}\"\n" + script);
                File.WriteAllText(Path.Combine(Folder, "setup.input"), "");
                Launcher = new LannolorEngineSimpleLauncher(Path.Combine(Folder, "setup.input"), "/bin/sh") { UpdateFrequencyMilliSeconds = 50 };
                Launcher.ExtraArguments.Add("engine.sh");
                Launcher.EngineRTInfoCB += (type, lines) => { foreach (var l in lines) Events.Enqueue(type + ":" + l); };
                Launcher.EngineStatusCB += type =>
                {
                    Events.Enqueue(type.ToString());
                    (type == LannolorEngineSimpleLauncher.EngineStatusType.SimStart ? Started : Ended).Set();
                };
                Launcher.Start();
                Assert.True(Started.Wait(10000));
            }

            public string Log => File.ReadAllText(Path.Combine(Folder, "setup.log"));
        }

        [Fact]
        public void RunReportsLogProgressAndStatus()
        {
            var run = new ScriptRun("echo \"in $PWD with $1\" >> \"$b.log\"\necho 50 >> \"$b._spi_\"\nsleep 0.2\necho done >> \"$b.log\"\necho 100 >> \"$b._spi_\"\n");
            Assert.True(run.Ended.Wait(10000));
            var events = run.Events.ToList();

            Assert.Equal("SimStart", events.First());
            Assert.Equal("SimEnd", events.Last());
            Assert.Contains("LogUpdate:in " + run.Folder + " with setup.input", events);
            Assert.Contains("LogUpdate:done", events);
            Assert.True(events.IndexOf("ProgreUpdate:50") < events.IndexOf("ProgreUpdate:100"));
            Assert.True(run.Launcher.IsEngineExit);
            Assert.True(SpinWait.SpinUntil(() => !File.Exists(Path.Combine(run.Folder, "setup._spi_")), 5000));
            Thread.Sleep(100);
            run.Launcher.StopMonitor();
        }

        [Fact]
        public void SoftEndAsksTheEngineAndHardEndKillsIt()
        {
            var soft = new ScriptRun("while [ ! -f \"$b._kill_\" ]; do sleep 0.05; done\necho stopped >> \"$b.log\"\n");
            soft.Launcher.End(true);
            Assert.True(soft.Ended.Wait(10000));
            Assert.Contains("stopped", soft.Log);

            var hard = new ScriptRun("sleep 30\n");
            hard.Launcher.End(false);
            Assert.True(hard.Ended.Wait(10000));
            Assert.True(hard.Launcher.IsEngineExit);
        }

        [Fact]
        public void StartAgainEndsTheRunningEngineAndStartsANewOne()
        {
            var run = new ScriptRun("echo run >> \"$b.log\"\nsleep 30\n");
            run.Launcher.Start();
            Assert.True(SpinWait.SpinUntil(() => run.Events.Count(e => e == "SimStart") == 2, 10000));
            Assert.Equal(new[] { "SimStart", "SimEnd", "SimStart" }, run.Events.Where(e => e.StartsWith("Sim")));
            Assert.False(run.Launcher.IsEngineExit);
            run.Launcher.End(false);
            Assert.True(SpinWait.SpinUntil(() => run.Events.Count(e => e == "SimEnd") == 2, 10000));
        }

        [Fact]
        public void SuspendStopsTheEngineUntilResume()
        {
            var run = new ScriptRun("while [ ! -f \"$b._kill_\" ]; do echo tick >> \"$b.log\"; sleep 0.05; done\n");
            run.Launcher.PrcPriority = 2;
            Assert.Equal(2, run.Launcher.PrcPriority);
            Thread.Sleep(300);
            run.Launcher.Suspend();
            run.Launcher.Suspend();
            Assert.False(run.Launcher.IsEngineRunning);
            Thread.Sleep(300);
            int suspended = run.Log.Length;
            Thread.Sleep(500);
            Assert.Equal(suspended, run.Log.Length);

            run.Launcher.Resume();
            Assert.True(run.Launcher.IsEngineRunning);
            Thread.Sleep(500);
            Assert.True(run.Log.Length > suspended);
            run.Launcher.End(true);
            Assert.True(run.Ended.Wait(10000));
        }

        [Fact]
        public void FileMonitorReadsOnlyWhatWasAppended()
        {
            string file = Path.Combine(Domain.TempFolder(), "engine.log");
            var monitor = new FileMonitor(file);
            Assert.Empty(monitor.ReadFile());
            File.WriteAllText(file, "one\ntwo\n");
            Assert.Equal(new[] { "one", "two", "" }, monitor.ReadFile());
            Assert.Empty(monitor.ReadFile());
            File.AppendAllText(file, "three");
            Assert.Equal(new[] { "three" }, monitor.ReadFile());
            monitor.CloseFile();
        }
    }
}
