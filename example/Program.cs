// The start: does the engine's part (builds the scene, sets what a scene would serialize, sends the
// engine's messages) and prints what the game's own code did.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using Game;
using Game.GameData;
using Game.UI;
using OEIFormats.FlowCharts;
using UnityEngine;
using UnityEngine.AI;

public static class Program
{
    /// <summary>
    /// Finds the field on the target's runtime type, public or not. A name that isn't found there
    /// gives null from GetField, so SetValue then throws.
    /// </summary>
    private static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }

    /// <summary>
    /// The objects that the time loop in Main sends Update to, in the order they were added. Link's
    /// objects and the crossing are never put in this list.
    /// </summary>
    private static readonly List<GameObject> s_scene = new List<GameObject>();

    /// <summary>
    /// Names the new object after the component type and adds it to s_scene, so the frame loop
    /// updates it.
    /// </summary>
    private static T Add<T>() where T : Component, new()
    {
        GameObject gameObject = new GameObject(typeof(T).Name);
        s_scene.Add(gameObject);
        return gameObject.AddComponent<T>();
    }

    // A character as its prefab would hold it, with its stats data from the game data file.
    private static CharacterStats Character(string data, bool partyMember)
    {
        // Kept inactive while its components are added, so that Unity runs their Awake only on
        // activation, after the stats data has been set.
        GameObject gameObject = new GameObject(data);
        s_scene.Add(gameObject);
        gameObject.SetActive(false);
        gameObject.AddComponent<Health>();
        gameObject.AddComponent<Mover>();
        gameObject.AddComponent<AIController>();
        if (partyMember)
        {
            gameObject.AddComponent<PartyMember>();
        }
        CharacterStats stats = gameObject.AddComponent<CharacterStats>();
        // Takes the first character in the game data whose DebugName equals the given name. Find
        // gives null when none matches.
        Set(stats, "m_characterStatsData", GameDataFile.Data.Characters.Find(character => character.DebugName == data));
        gameObject.SetActive(true);
        // Main runs no engine loop, so Start is sent by hand. Health is filled only after this,
        // once the stats are initialized.
        gameObject.SendMessage("Start");
        gameObject.GetComponent<Health>().CurrentHealth = stats.GetMaxHealth();
        return stats;
    }

    private static void Print(CharacterStats stats)
    {
        // "0.##" prints up to two decimals and drops trailing zeros, so 57.5 prints as "57.5" and
        // 60 as "60". The chant radius always prints two decimals.
        Console.WriteLine(stats.name + " (" + stats.CharacterClassTitle + "): max health " + stats.GetMaxHealth().ToString("0.##") + ", armor bonus " + stats.DifficultyArmorBonus
            + ", empower " + stats.EmpowerPoints.ToStringObfuscate() + ", regen " + stats.HealthRegenerationRate + ", chant radius " + stats.GetChantRadius().ToString("0.00")
            + ", recovery " + stats.RecoveryTimer + ", recovery paused " + stats.GetPauseRecoveryTimer());
    }

    /// <summary>
    /// Each end gets its own transform object and the link works both ways. None of these objects
    /// is added to s_scene.
    /// </summary>
    private static OffMeshLink Link(string name, Vector3 start, Vector3 end)
    {
        OffMeshLink link = new GameObject(name).AddComponent<OffMeshLink>();
        link.startTransform = new GameObject(name + " start").transform;
        link.startTransform.position = start;
        link.endTransform = new GameObject(name + " end").transform;
        link.endTransform.position = end;
        link.biDirectional = true;
        return link;
    }

    public static void Main()
    {
        // Navigation: a crossing edged by two links, and two paths over network vertices.
        OffMeshLink start = Link("left link", new Vector3(0, 0, 0), new Vector3(0, 0, 6));
        // The two links run parallel, 4 apart along x and each 6 long along z. The crossing uses
        // the left link as its start and the right as its end.
        OffMeshLink end = Link("right link", new Vector3(4, 0, 0), new Vector3(4, 0, 6));
        OffMeshArea area = new GameObject("crossing").AddComponent<OffMeshArea>();
        // These private fields are what a scene would serialize, so they are written directly.
        Set(area, "m_areaStart", start);
        Set(area, "m_areaEnd", end);
        Set(area, "m_areaLinks", new[] { start, end });
        Console.WriteLine("area start " + area.StartSideLeft + " " + area.StartSideRight + ", end " + area.EndSideLeft + " " + area.EndSideRight + ", links " + area.Links.Length + ", bidirectional " + area.BiDirectional);

        // The complete path goes through all three vertices: a segment of 6, then one of 10 (8
        // across and 6 along), 16 in all.
        List<PathingNetwork.Vertex> vertices = new List<PathingNetwork.Vertex>
        {
            new PathingNetwork.Vertex(new Vector3(0, 0, 0), false),
            new PathingNetwork.Vertex(new Vector3(0, 0, 6), true),
            new PathingNetwork.Vertex(new Vector3(8, 0, 12), false),
        };
        NavigationPath complete = new NavigationPath();
        complete.InitializeNavigationPathComplete(vertices);
        Console.WriteLine("complete path: " + complete.Status + ", " + complete.NavigationCorners.Count + " corners, distance " + complete.PathDistance);
        complete.DrawDebug();

        NavigationPath partial = new NavigationPath();
        // The partial path keeps the first two vertices. Its unreachable target lies 5 from the
        // last one: 3 across and 4 along.
        partial.InitializeNavigationPathPartial(vertices.GetRange(0, 2), new PathingNetwork.Vertex(new Vector3(3, 0, 10), false));
        Console.WriteLine("partial path: " + partial.Status + ", closest unreachable " + partial.ClosestUnreachablePosition + ", gap " + partial.ClosestPossibleDistance);

        // Time and scripts: the managers, a timer whose finished event logs, and a scheduled global script.
        Add<GameState>();
        // Each manager sits on its own object in s_scene, so every frame in the loop below updates
        // it.
        Add<WorldTime>();
        Add<SceneLoadManager>();
        Add<UIDebug>();
        Add<TimeBasedScriptingManager>();
        List<ZoneGameData> zones = GameDataFile.Data.Zones;
        // The first map of the first zone is loaded before the timer and the scheduled scripts are
        // set up.
        SceneLoadManager.Instance.LoadMap(zones[0].Maps[0]);
        GameObject timerObject = Add<ScriptEvent>().gameObject;
        // The script table a scene would hold: when the timer finishes, the event calls
        // UnityEngine.Debug.Log with one text parameter.
        Set(timerObject.GetComponent<ScriptEvent>(), "m_scripts", new Dictionary<ScriptEvent.ScriptEvents, List<ScriptCallData>>
        {
            { ScriptEvent.ScriptEvents.OnTimerFinished, new List<ScriptCallData> { new ScriptCallData { Function = "UnityEngine.Debug.Log", Parameters = { "The timer rang." } } } },
        });
        // The Timer goes on the same object as the ScriptEvent, after the script table is already
        // in place.
        Timer timer = timerObject.AddComponent<Timer>();
        timer.SetDelay(3.0f);
        timer.StartTimer();
        // The ID of the first global script in the game data. It is scheduled twice: with 5.0 and
        // the flag false, and with 60.0 and the flag true.
        Guid tide = GameDataFile.Data.GlobalScripts[0].ID;
        TimeBasedScriptingManager.Instance.Add(tide, new GameTimeInterval(5.0), false);
        TimeBasedScriptingManager.Instance.Add(tide, new GameTimeInterval(60.0), true);
        TimeBasedScriptingManager.ShowDebug = true;
        // Six frames of 1.0 each: more than the timer's 3 and the 5.0 interval, but less than
        // 60.0. The characters are created only after this loop.
        for (int frame = 1; frame <= 6; ++frame)
        {
            Time.deltaTime = 1.0f;
            s_scene.ForEach(gameObject => gameObject.SendMessage("Update"));
            // Newlines in the debug text are replaced so that each frame prints on one line.
            Console.WriteLine("t=" + WorldTime.Instance.CurrentTime.TotalSeconds + " " + UIDebug.Instance.GetText("TimeBasedScriptingManager").Replace("\n", " | "));
        }
        // After the second zone's map loads, SaveJson writes the scheduled scripts that are still
        // pending into the builder.
        SceneLoadManager.Instance.LoadMap(zones[1].Maps[0]);
        StringBuilder pending = new StringBuilder();
        TimeBasedScriptingManager.Instance.SaveJson(pending);
        Console.WriteLine("after loading " + SceneLoadManager.Instance.GetActiveSceneType().DebugName + ": " + pending);

        // Characters: an enemy and a party character, before and after a status effect and a turn.
        GameState.Instance.Difficulty = GameDifficulty.Hard;
        CharacterStats enemy = Character("Bandit", false);
        CharacterStats companion = Character("Companion", true);
        // A positive value also records 4.0 as each character's total recovery.
        enemy.RecoveryTimer = 4.0f;
        companion.RecoveryTimer = 4.0f;
        Print(enemy);
        Print(companion);
        // Both effects are built on the spot with fresh IDs and a value of 1.5, and only the enemy
        // gets them. The first use of StatusEffectManager subscribes the enemy's stats to its
        // change event.
        foreach (StatusEffectType type in new[] { StatusEffectType.MaxHealthMultiplier, StatusEffectType.Stunned })
        {
            StatusEffectGameData effect = new StatusEffectGameData { ID = Guid.NewGuid(), DebugName = type.ToString(), StatusEffectType = type, Value = 1.5f };
            enemy.StatusEffectManager.ApplyStatusEffect(new StatusEffectInstance(effect));
        }
        // With tactical mode on, frame updates skip OnTimeElapsed, so the characters' recovery
        // timers don't count down between frames.
        TacticalModeManager.IsTacticalModeEnabled = true;
        TacticalModeManager.BeginTurn(enemy);
        TacticalModeManager.BeginTurn(companion);
        Console.WriteLine("after a stun and a health multiplier on the enemy, and a turn each:");
        Print(enemy);
        Print(companion);

        // The ability bar for the party character: a selector over the bar and one button set.
        GameObject hud = new GameObject("hud");
        s_scene.Add(hud);
        UIParentSelector<CharacterStats> selector = hud.AddComponent<UIParentSelector<CharacterStats>>();
        GameObject bar = new GameObject("bar");
        bar.transform.SetParent(hud.transform);
        bar.AddComponent<UIAbilityBar>();
        bar.AddComponent<UIAtlasManager>();
        bar.AddComponent<PartyManager>();
        GameObject setObject = new GameObject("set");
        setObject.transform.SetParent(hud.transform);
        UIAbilityBarButtonSet set = setObject.AddComponent<UIAbilityBarButtonSet>();
        set.ParentObject = setObject;
        // The level is written after Start, so HandleStartingProgression has already given the
        // starting classes level 1.
        Set(companion, "m_level", 3);
        // Equipping index 0 creates the first weapon set and puts the greatsword in it as the
        // primary weapon.
        companion.gameObject.AddComponent<Equipment>().EquipWeaponSet(0, new Equippable { Icon = "greatsword", PermittedEquipmentSlot = PermittedEquipmentSlot.BothPrimaryAndSecondary }, null);
        selector.SelectedObject = companion;
        // Tactical mode is turned off before the buttons are built, then the button groups are
        // added in this order.
        TacticalModeManager.IsTacticalModeEnabled = false;
        set.AddMiscButtons(false);
        set.AddWeaponSetButtons(0);
        set.AddModalGroupPopoutButtons();
        set.AddAllSpellLevelPopoutButtons();
        // One frame of 0.1, sent to every object found in the scene, not only those in s_scene.
        Time.deltaTime = 0.1f;
        Array.ForEach(UnityEngine.Object.FindObjectsOfType<GameObject>(), gameObject => gameObject.SendMessage("Update"));
        // Buttons are read by index until the first null.
        for (int i = 0; set.GetButtonByIndex(i) != null; ++i)
        {
            UIAbilityBarButton button = set.GetButtonByIndex(i);
            string counters = "";
            if (button is UIAbilityBarButtonSubmenuSpells spells)
            {
                // Only spell submenu buttons list their counter labels, giving the text and color
                // of each active one.
                Array.ForEach(spells.Labels, label => counters += label.gameObject.activeSelf ? " " + label.text + " " + label.color : "");
            }
            Console.WriteLine("button " + i + ": " + button.Action + ", icon " + button.Icon.spriteName + " alpha " + button.Icon.alpha + ", label '" + button.CountLabel.text + "'" + (button.IsRadio ? ", radio" : "") + counters);
        }
    }
}
