/*
 * Drives Timer, TimeBasedScriptCall and TimeBasedScriptingManager through simulated frames. The
 * tests check when finished and due scripts run, which calls survive a map or zone change, and how
 * each type round-trips through binary Save/Load and SaveJson. Script calls name static methods of
 * TimerScripts, which count rings in a shared static field. The constructor zeroes that field and
 * adds GameState and WorldTime, and Dispose resets the static flags and clears the scene, so each
 * test starts from the same state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Game;
using Game.GameData;
using OEIFormats.FlowCharts;
using OEIFormats.GlobalScripts;
using Xunit;

namespace Tests
{
    // The script functions that the tests' script calls name.
    public static class TimerScripts
    {
        /// <summary>
        /// Sum of every Ring argument since the constructor last zeroed it; the call data carries
        /// each argument as a string such as "1".
        /// </summary>
        public static int Rings;
        /// <summary>
        /// Must be set before a script calls Restart, since Restart rearms this timer.
        /// </summary>
        public static Timer Restarted;

        public static void Ring(int times)
        {
            Rings += times;
        }

        public static void Restart()
        {
            // A 1-second delay lets the restarted timer finish within one more 1-second frame.
            Restarted.SetDelay(1.0f);
            Restarted.StartTimer();
        }
    }

    public class TimeTests : IDisposable
    {
        private static int Rings
        {
            get { return TimerScripts.Rings; }
        }

        public TimeTests()
        {
            TimerScripts.Rings = 0;
            Scene.Add<GameState>("game state");
            Scene.Add<WorldTime>("world time");
        }

        public void Dispose()
        {
            GameState.IsLoading = false;
            TimeBasedScriptingManager.ShowDebug = false;
            Scene.Clear();
        }

        private static ScriptCallData Call(string function, params string[] parameters)
        {
            return new ScriptCallData { Function = function, Parameters = new List<string>(parameters) };
        }

        private static Timer TimerRunning(params ScriptCallData[] onFinished)
        {
            ScriptEvent scriptEvent = Scene.Add<ScriptEvent>("timer");
            // Only OnTimerFinished gets scripts, and the Timer added next shares this object, so
            // its finish runs these calls.
            Scene.Set(scriptEvent, "m_scripts", new Dictionary<ScriptEvent.ScriptEvents, List<ScriptCallData>> { { ScriptEvent.ScriptEvents.OnTimerFinished, new List<ScriptCallData>(onFinished) } });
            Timer timer = scriptEvent.gameObject.AddComponent<Timer>();
            timer.SetDelay(2.0f);
            timer.StartTimer();
            return timer;
        }

        private static string Json(Action<StringBuilder> save)
        {
            StringBuilder json = new StringBuilder();
            save(json);
            return json.ToString();
        }

        private static void Reload(Action<BinaryWriter> save, Action<BinaryReader> load)
        {
            MemoryStream stream = new MemoryStream();
            save(new BinaryWriter(stream));
            // Rewind so the load reads from the first byte written.
            stream.Position = 0;
            load(new BinaryReader(stream));
        }

        [Fact]
        public void TimerRunsItsFinishedScriptsOnceAtZero()
        {
            TimerRunning(Call("Tests.TimerScripts.Ring", "1"));
            // After 1.5 s there is 0.5 s left; the next 0.5 s reaches zero and rings once, and a
            // further 5 s rings nothing more.
            Scene.Frame(1.5f);
            Assert.Equal(0, Rings);
            Scene.Frame(0.5f);
            Assert.Equal(1, Rings);
            Scene.Frame(5.0f);
            Assert.Equal(1, Rings);
        }

        [Fact]
        public void TimerRestartedFromItsFinishedEventKeepsRunning()
        {
            TimerScripts.Restarted = TimerRunning(Call("Tests.TimerScripts.Restart"), Call("Tests.TimerScripts.Ring", "1"));
            // The 2-second frame finishes the timer, so Restart rearms it with 1 s and Ring counts
            // 1. The 1-second frame finishes it again for the second ring.
            Scene.Frame(2.0f);
            Scene.Frame(1.0f);
            Assert.Equal(2, Rings);
        }

        [Fact]
        public void TimerDoesNotCountWhenStoppedOrWhileLoading()
        {
            Timer timer = TimerRunning(Call("Tests.TimerScripts.Ring", "1"));
            GameState.IsLoading = true;
            // Three seconds would pass the 2-second delay, yet neither the loading frame nor the
            // stopped frame rings.
            Scene.Frame(3.0f);
            GameState.IsLoading = false;
            timer.StopTimer();
            Scene.Frame(3.0f);
            Assert.Equal(0, Rings);
        }

        [Fact]
        public void TimerSavesAndLoadsItsDelayAndRunningState()
        {
            Timer saved = TimerRunning();
            Timer loaded = Scene.Add<Timer>("loaded");
            Reload(saved.Save, reader => loaded.Load(reader, Timer.SaveVersion));
            // SaveJson writes the members without outer braces, so the braces are added before
            // comparing.
            Assert.Equal("{\"Delay\":2,\"m_running\":true}", "{" + Json(loaded.SaveJson) + "}");
            // Assert.Throws needs exactly Exception, not a subclass, for version 2 on an empty
            // stream.
            Assert.Throws<Exception>(() => loaded.Load(new BinaryReader(new MemoryStream()), 2));
        }
    
        [Fact]
        public void ScriptCallSavesAndLoadsEachValueWithItsVersion()
        {
            Guid script = Guid.NewGuid();
            TimeBasedScriptCall saved = new TimeBasedScriptCall { TimeNeededToPass = new GameTimeInterval(30), TimeScriptAdded = new GameDateTime(12.5), ScriptID = script, DeleteOnZoneTransition = true };
            TimeBasedScriptCall loaded = new TimeBasedScriptCall();
            Reload(saved.Save, reader => loaded.Load(reader, TimeBasedScriptCall.SaveVersion));
            Assert.Equal(30, loaded.TimeNeededToPass.TotalSeconds);
            Assert.Equal(12.5, loaded.TimeScriptAdded.TotalSeconds);
            Assert.Equal(script, loaded.ScriptID);
            Assert.True(loaded.DeleteOnZoneTransition);
            Assert.Equal("\"IntervalSeconds\":30,\"DateTimeSeconds\":12.5,\"ScriptID\":\"" + script + "\",\"DeleteOnZoneTransition\":true", Json(loaded.SaveJson));
            Assert.Throws<Exception>(() => Reload(w => w.Write(2), reader => new GameTimeInterval().Load(reader, 2)));
        }

        /// <summary>
        /// Registers a global script in the shared game data and returns its ID for the manager.
        /// </summary>
        private static Guid Script(params ScriptCallData[] calls)
        {
            GlobalScriptData script = new GlobalScriptData { ID = Guid.NewGuid(), ScriptCalls = new List<ScriptCallData>(calls) };
            GameDataFile.Data.GlobalScripts.Add(script);
            return script.ID;
        }

        [Fact]
        public void ManagerRunsEachDueScriptOnceEvenPastAFailingCall()
        {
            TimeBasedScriptingManager manager = Scene.Add<TimeBasedScriptingManager>("scripts");
            // The first call's unknown type makes it fail, yet the same script's Ring call still
            // runs.
            manager.Add(Script(Call("Tests.NoSuchType.Call"), Call("Tests.TimerScripts.Ring", "1")), new GameTimeInterval(2), false);
            manager.Add(Script(Call("Tests.TimerScripts.Ring", "10")), new GameTimeInterval(3), false);
            // At 1.5 s nothing is due. At 2.0 s the first script rings 1, and at 3.0 s the second
            // adds 10 for 11. At 4.0 s neither runs again.
            Scene.Frame(1.5f);
            Assert.Equal(0, Rings);
            Scene.Frame(0.5f);
            Assert.Equal(1, Rings);
            Scene.Frame(1.0f);
            Scene.Frame(1.0f);
            Assert.Equal(11, Rings);
        }

        [Fact]
        public void ZoneChangeOrMainMenuDropsTheCallsThatAskIt()
        {
            List<ZoneGameData> zones = GameDataFile.Data.Zones;
            SceneLoadManager scenes = Scene.Add<SceneLoadManager>("scenes");
            scenes.LoadMap(zones[0].Maps[0]);
            TimeBasedScriptingManager manager = Scene.Add<TimeBasedScriptingManager>("scripts");
            Guid script = Script(Call("Tests.TimerScripts.Ring", "1"));
            manager.Add(script, new GameTimeInterval(1), true);
            manager.Add(script, new GameTimeInterval(1), false);
            manager.Add(script, new GameTimeInterval(1), true);
            scenes.LoadMap(zones[0].Maps[1]);
            // Another map of the same zone keeps all three calls, and moving to zone 1 drops the
            // two added with true, leaving 1.
            Assert.Equal(3, CountCalls(manager));
            scenes.LoadMap(zones[1].Maps[0]);
            Assert.Equal(1, CountCalls(manager));
            manager.Add(script, new GameTimeInterval(1), true);
            scenes.LoadMap(null);
            // Loading null drops the new flagged call and leaves the unflagged one. No frame runs,
            // so none of the 1-second calls fires.
            Assert.Equal(1, CountCalls(manager));
        }

        private static int CountCalls(TimeBasedScriptingManager manager)
        {
            // Each call writes one ScriptID key, and splitting on it yields one more piece than
            // there are keys.
            return Json(manager.SaveJson).Split("ScriptID").Length - 1;
        }

        [Fact]
        public void ManagerLoadReplacesItsPendingCalls()
        {
            TimeBasedScriptingManager saved = Scene.Add<TimeBasedScriptingManager>("saved");
            Assert.Equal("\"m_timedScriptCalls\":[]", Json(saved.SaveJson));
            saved.Add(Guid.Empty, new GameTimeInterval(5), true);
            TimeBasedScriptingManager loaded = Scene.Add<TimeBasedScriptingManager>("loaded");
            loaded.Add(Guid.Empty, new GameTimeInterval(9), false);
            // The loaded manager's 9-second call is replaced, not kept, so both managers serialize
            // alike with the 5-second call.
            Reload(saved.Save, reader => loaded.Load(reader, TimeBasedScriptingManager.SaveVersion));
            Assert.Equal(Json(saved.SaveJson), Json(loaded.SaveJson));
            Assert.StartsWith("\"m_timedScriptCalls\":[{\"IntervalSeconds\":5,", Json(loaded.SaveJson));
        }

        [Fact]
        public void ShowDebugListsTheRemainingTimeOfEachCall()
        {
            UIDebug debug = Scene.Add<UIDebug>("debug");
            TimeBasedScriptingManager manager = Scene.Add<TimeBasedScriptingManager>("scripts");
            manager.Add(Guid.Empty, new GameTimeInterval(90), false);
            TimeBasedScriptingManager.ShowDebug = true;
            Scene.Frame(30.0f);
            // After 30 of 90 seconds, 60 remain, shown as 00:01:00. Guid.Empty needs no registered
            // script because nothing becomes due.
            Assert.Equal("-- Time Based Scripts Debug --\n" + Guid.Empty + " 00:01:00", debug.GetText("TimeBasedScriptingManager"));
            TimeBasedScriptingManager.ShowDebug = false;
            Assert.Null(debug.GetText("TimeBasedScriptingManager"));
        }
    }
}
