/*
 * Sets up a BepInEx plugin that adds Halloween content from an asset bundle to the game's unit
 * database. Awake starts a coroutine that waits until a ServiceLocator exists and returns an
 * ISaveLoaderService, then creates a hidden, persistent GameObject carrying ModContentManager. The
 * static constructor of ModContentManager loads the bundle from the folder of the executing
 * assembly. Start then sets the specter patch's statics, merges sound bank categories, copies
 * localization tables, registers units and factions, and appends assets to the database's private
 * lists through reflection. Harmony patching comes last, so the Hit prefix is installed only after
 * its statics are assigned.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using BepInEx;
using System.Collections;
using System.Collections.Generic;
using Landfall.TABS;
using System.Linq;
using HarmonyLib;

using LanneNo;
using SolraDex;

namespace Obletix
{
	[BepInPlugin("obletix.modHalloweenUnits", "HarrensHalloweenMod", "0.1.0")]
	public class ModInit : BaseUnityPlugin
	{
		private static readonly string code_credit = "Thanks to Alder Quill who were around during developement's beggining, Brook Fenn, Corvin Ash and the others for various types of help. Without their assistance this couldn't work";
		private void Awake()
        {
			StartCoroutine(WaitForService());
        }
		private static IEnumerator WaitForService()
		{
			yield return new WaitUntil(() => FindObjectOfType<ServiceLocator>() != null);
			yield return new WaitUntil(() => ServiceLocator.GetService<ISaveLoaderService>() != null);

			// HideAndDontSave hides the object from the hierarchy and keeps it out of saved
			// scenes, while DontDestroyOnLoad keeps it and the manager alive across scene loads.
			GameObject managerObject = new GameObject("HollowWeiner")
			{
				hideFlags = HideFlags.HideAndDontSave
			};
			DontDestroyOnLoad(managerObject);
			managerObject.AddComponent<ModContentManager>();
		}
    }
	public class ModContentManager : MonoBehaviour
	{
		/// <summary>
		/// This runs once, before the type is first used, so the bundle is loaded by the time
		/// AddComponent creates the manager. LoadFromFile returns null when the file is missing,
		/// and Start checks for that.
		/// </summary>
		static ModContentManager()
        {
			spookifiedContent = AssetBundle.LoadFromFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "spookifiedcontent"));
		}
		public void Start()
        {
			// Returning here skips all registration and the Harmony patching at the end of Start,
			// so the Hit prefix is never installed without its assets.
			if (!spookifiedContent) { Debug.LogError("\n\n---Spookified Mod: missing assetbundle file!!!\n> ---Please keep 'spookifiedcontent' file in same directory as mod DLL file in plugins folder. \n> Re-download mod from thunderstore if file is missing on your computer. \n> If nothing helped somehow, please contact mod author on discord (ModMaker#0001)\n\n" ); return; }

			Debug.Log("---Spookified Mod: loading sounds and localization...");
			LandfallUnitDatabase game = LandfallUnitDatabase.GetDatabase();
			HalloweenModAssetDatabase modContent = spookifiedContent.LoadAsset<GameObject>("HalloweenModDatabase").GetComponent<HalloweenModAssetDatabase>();
			// Non-public instance flags let GetField reach LandfallUnitDatabase's private lists in
			// the loops below.
			BindingFlags flags = BindingFlags.Instance | BindingFlags.NonPublic;

			// Find gives the first unit whose entity name contains the substring, or null if none
			// does.
			SpecterProjectilePhase.hitBP = modContent.m_units.Find(x => x.Entity.Name.Contains("UNIT_SPECTER"));
			SpecterProjectilePhase.hitPoof = spookifiedContent.LoadAsset("VFX_SpecterEffect") as GameObject;

			// Arrays can't grow, so each bank's categories are copied to a list, extended and
			// written back. A game bank of 10 categories plus a mod bank of 3 becomes 13.
			foreach (SoundBank modSoundBank in spookifiedContent.LoadAllAssets<SoundBank>())
			{
				SoundBank gameSoundBank = ServiceLocator.GetService<SoundPlayer>().soundBank;
				List<SoundBankCategory> gameCategories = gameSoundBank.Categories.ToList();
				gameCategories.AddRange(modSoundBank.Categories);
				gameSoundBank.Categories = gameCategories.ToArray();
			}

			GameObject localizationObject = new GameObject();
			localizationObject.name = "Flopper the Translator";
			localizationObject.hideFlags = HideFlags.HideAndDontSave;
			localizationObject.AddComponent<ModLocalizationReader>();

			// Each language table is copied from the bundle's reference reader onto the newly
			// created reader.
			ModLocalizationReader currentLocalization = localizationObject.GetComponent<ModLocalizationReader>();
			ModLocalizationReader modLocalization = spookifiedContent.LoadAsset<GameObject>("LocalizationObject_Reference").GetComponent<ModLocalizationReader>();

			if (currentLocalization) 
			{
				currentLocalization.m_chinese = modLocalization.m_chinese;
				currentLocalization.m_deutsch = modLocalization.m_deutsch;
				currentLocalization.m_english = modLocalization.m_english;
				currentLocalization.m_french = modLocalization.m_french;
				currentLocalization.m_italian = modLocalization.m_italian;
				currentLocalization.m_japanese = modLocalization.m_japanese;
				currentLocalization.m_portuguese = modLocalization.m_portuguese;
				currentLocalization.m_russian = modLocalization.m_russian;
				currentLocalization.m_spanish = modLocalization.m_spanish;
				currentLocalization.m_exsecrabilis_eng = modLocalization.m_exsecrabilis_eng;
			}



			Debug.Log("---Spookified Mod: assigned localization, starting content management...");

			for (int i = 0; i < modContent.m_units.Count; i++)
			{
				UnitBlueprint unit = modContent.m_units[i];

				// A placeholder base name is replaced by the game's base of the given name. Find
				// yields null if no game base has that name.
				if (unit.UnitBase.name == "HOLDER_STIFFY")
				{
					unit.UnitBase = game.UnitBaseList.ToList().Find(x => x.name == "Stiffy_1 Prefabs_VB");
				}

				// Units already in UnitList are skipped, so only new ones are given an ID.
				if (!game.UnitList.Contains(unit))
				{
					// AddItem is a Harmony extension that returns a new sequence, so its result is
					// discarded and UnitList itself is unchanged; AddUnitWithID is what registers
					// the unit.
					game.UnitList.AddItem(unit);
					game.AddUnitWithID(unit);
				}
			}
			// Factions get no such check. Each is registered by ID and appended to the private
			// DefaultHotbarFactions list.
			for (int i = 0; i < modContent.m_factions.Count; i++)
			{
				Faction faction = modContent.m_factions[i];

				game.FactionList.AddItem(faction);
				game.AddFactionWithID(faction);

				// GetValue returns the list itself, so Add already changes the database. SetValue
				// then writes the same reference back.
				List<Faction> hotbarFactions = (List<Faction>)typeof(LandfallUnitDatabase).GetField("DefaultHotbarFactions", flags).GetValue(game);
				hotbarFactions.Add(faction);
				typeof(LandfallUnitDatabase).GetField("DefaultHotbarFactions", flags).SetValue(game, hotbarFactions);
			}
			// The same read-append-write pattern follows for each private list. Every field name
			// string must exactly match a private field, or GetField returns null and the call
			// throws.
			foreach (GameObject unitBase in modContent.m_unitBases)
			{
				List<GameObject> unitBases = (List<GameObject>)typeof(LandfallUnitDatabase).GetField("UnitBases", flags).GetValue(game);
				unitBases.Add(unitBase);
				typeof(LandfallUnitDatabase).GetField("UnitBases", flags).SetValue(game, unitBases);
			}
			foreach (GameObject weapon in modContent.m_weapons)
			{
				List<GameObject> weapons = (List<GameObject>)typeof(LandfallUnitDatabase).GetField("Weapons", flags).GetValue(game);
				weapons.Add(weapon);
				typeof(LandfallUnitDatabase).GetField("Weapons", flags).SetValue(game, weapons);
			}
			foreach (GameObject projectile in modContent.m_projectiles)
			{
				List<GameObject> projectiles = (List<GameObject>)typeof(LandfallUnitDatabase).GetField("Projectiles", flags).GetValue(game);
				projectiles.Add(projectile);
				typeof(LandfallUnitDatabase).GetField("Projectiles", flags).SetValue(game, projectiles);
			}
			foreach (GameObject combatMove in modContent.m_combatMoves)
			{
				List<GameObject> combatMoves = (List<GameObject>)typeof(LandfallUnitDatabase).GetField("CombatMoves", flags).GetValue(game);
				combatMoves.Add(combatMove);
				typeof(LandfallUnitDatabase).GetField("CombatMoves", flags).SetValue(game, combatMoves);
			}
			foreach (GameObject prop in modContent.m_props)
			{
				List<GameObject> props = (List<GameObject>)typeof(LandfallUnitDatabase).GetField("CharacterProps", flags).GetValue(game);
				props.Add(prop);
				typeof(LandfallUnitDatabase).GetField("CharacterProps", flags).SetValue(game, props);
			}
			foreach (VoiceBundle voiceBundle in modContent.m_voiceBundles)
			{
				List<VoiceBundle> voiceBundles = (List<VoiceBundle>)typeof(LandfallUnitDatabase).GetField("VoiceBundles", flags).GetValue(game);
				voiceBundles.Add(voiceBundle);
				typeof(LandfallUnitDatabase).GetField("VoiceBundles", flags).SetValue(game, voiceBundles);
			}
			foreach (FactionIcon factionIcon in modContent.m_factionIcons)
			{
				List<FactionIcon> factionIcons = (List<FactionIcon>)typeof(LandfallUnitDatabase).GetField("FactionIcons", flags).GetValue(game);
				factionIcons.Add(factionIcon);
				typeof(LandfallUnitDatabase).GetField("FactionIcons", flags).SetValue(game, factionIcons);
			}

			// PatchAll applies every [HarmonyPatch] class in this assembly, SpecterProjectilePhase
			// among them.
			Harmony patches = new Harmony("HarmonizingWithTheHomies");
			patches.PatchAll();

			Debug.Log("---Spookified Mod: everything's up and running!");
		}
		public static AssetBundle spookifiedContent;
		public static readonly string note = "Please be careful with text strings, one mistake and mod will explode";
	}
}
