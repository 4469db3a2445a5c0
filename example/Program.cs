// The host's part: boots the plug-in as BepInEx and the game would, then prints what the game holds.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx;
using Landfall.TABS;
using LanneNo;
using Localization.Events;
using Obletix;
using UnityEngine;

LandfallUnitDatabase game = LandfallUnitDatabase.GetDatabase();
string[] lists = { "UnitBases", "Weapons", "Projectiles", "CombatMoves", "CharacterProps", "VoiceBundles", "FactionIcons" };
// Counts each private list of the database through the GetField helper before the plug-in loads,
// so the loop at the end can print how many entries the plug-in added to each.
int[] before = lists.Select(list => ((System.Collections.ICollection)game.GetField(list)).Count).ToArray();

// ModInit must carry BepInPlugin: without it GetCustomAttribute returns null and the next line
// throws.
BepInPlugin plugin = typeof(ModInit).GetCustomAttribute<BepInPlugin>();
Console.WriteLine($"BepInEx: loading {plugin.Name} {plugin.Version} ({plugin.GUID})");
// The GameObject is live, so AddComponent runs any Awake of ModInit at once, while its Start waits
// for the first Engine.Step.
new GameObject("BepInEx_Manager").AddComponent<ModInit>();
for (int frame = 1; frame <= 3; frame++)
{
	Engine.Step(0.02f);
	Console.WriteLine($"frame {frame}: plug-in waiting for the game's services, manager started: {UnityEngine.Object.FindObjectOfType<ModContentManager>() != null}");
}

Console.WriteLine("game: services up");
// Only from here on do Engine.Find and FindObjectOfType return a ServiceLocator, SaveLoaderService
// and SoundPlayer; the five frames below give the plug-in's waiting code time to find them.
new GameObject("ServiceLocator").AddComponent<ServiceLocator>();
new GameObject("SaveLoader").AddComponent<SaveLoaderService>();
SoundBank bank = new SoundBank { Categories = new[] { new SoundBankCategory { CategoryName = "Default" } } };
new GameObject("SoundPlayer").AddComponent<SoundPlayer>().soundBank = bank;
for (int frame = 0; frame < 5; frame++) Engine.Step(0.02f);

foreach (UnitBlueprint unit in game.UnitList)
	Console.WriteLine($"unit {unit.Entity.Name} on base {unit.UnitBase.name}: " + string.Join(", ", Enum.GetValues<Localizer.Language>().Select(l => $"{l} {Localizer.GetText(unit.Entity.Name, l)}")));
Console.WriteLine("hotbar factions: " + string.Join(", ", ((List<Faction>)game.GetField("DefaultHotbarFactions")).Select(f => f.name)));
for (int i = 0; i < lists.Length; i++)
	Console.WriteLine($"{lists[i]}: {((System.Collections.ICollection)game.GetField(lists[i])).Count - before[i]} added");
Console.WriteLine("sound bank categories: " + string.Join(", ", bank.Categories.Select(c => c.CategoryName)));
