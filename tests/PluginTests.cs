/*
 * Boots the plug-in once through a shared xUnit collection fixture, then checks its hidden
 * manager, the content it registers, the localized texts and the projectile behaviour, all against
 * one game database. Boot adds ModInit and steps two frames with no services, records whether the
 * manager already exists, then adds the services and steps five more frames. Every test reads that
 * single booted state, so parallel runs are disabled, and the test that changes static state puts
 * it back.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Landfall.TABS;
using LanneNo;
using Localization.Events;
using Obletix;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	/// <summary>Boots the plug-in once, as BepInEx and the game do, for the tests of its content.</summary>
	public class Boot
	{
		/// <summary>
		/// Holds whether "HollowWeiner" existed after the two frames without services; the first
		/// test expects false.
		/// </summary>
		public readonly bool managerBeforeServices;
		/// <summary>
		/// Starts with only "Default", so a second category can only come from loading.
		/// </summary>
		public readonly SoundBank bank = new SoundBank { Categories = new[] { new SoundBankCategory { CategoryName = "Default" } } };
		public Boot()
		{
			new GameObject("BepInEx_Manager").AddComponent<ModInit>();
			Engine.Step(0.02f);
			Engine.Step(0.02f);
			managerBeforeServices = Engine.objects.Any(o => o.name == "HollowWeiner");
			new GameObject("ServiceLocator").AddComponent<ServiceLocator>();
			new GameObject("SaveLoader").AddComponent<SaveLoaderService>();
			new GameObject("SoundPlayer").AddComponent<SoundPlayer>().soundBank = bank;
			// These five frames come after the services exist, so the manager can appear and load
			// here.
			for (int frame = 0; frame < 5; frame++) Engine.Step(0.02f);
		}
	}

	[CollectionDefinition("Plugin")]
	public class PluginCollection : ICollectionFixture<Boot> { }

	[Collection("Plugin")]
	public class PluginTests
	{
		readonly Boot boot;
		readonly LandfallUnitDatabase game = LandfallUnitDatabase.GetDatabase();
		public PluginTests(Boot boot) => this.boot = boot;

		/// <summary>
		/// Single throws if the name is absent or registered twice, so double registration fails
		/// every test that uses it.
		/// </summary>
		UnitBlueprint Registered(string name) => game.UnitList.Single(u => u.Entity.Name == name);

		[Fact]
		public void ModInitWaitsForTheServicesThenMakesOneHiddenManager()
		{
			Assert.False(boot.managerBeforeServices);
			GameObject manager = Engine.objects.Single(o => o.name == "HollowWeiner");
			Assert.Equal((HideFlags.HideAndDontSave, true), (manager.hideFlags, manager.keptOnLoad));
			Assert.NotNull(manager.GetComponent<ModContentManager>());
		}

		[Fact]
		public void LoadingRegistersTheBundleContent()
		{
			Assert.Same(game.UnitBaseList.First(), Registered("UNIT_SPECTER").UnitBase);
			Assert.Equal("PumpkinHead_Base", Registered("UNIT_PUMPKIN_HEAD").UnitBase.name);
			Faction faction = Assert.Single(game.FactionList);
			Assert.Same(faction, Assert.Single((List<Faction>)game.GetField("DefaultHotbarFactions")));
			// The order matters too: the Specter base must come first, as the first assertion also
			// checks.
			Assert.Equal(new[] { "Stiffy_1 Prefabs_VB", "PumpkinHead_Base" }, game.UnitBaseList.Select(o => o.name));
			foreach (string list in new[] { "Weapons", "Projectiles", "CombatMoves", "CharacterProps", "VoiceBundles", "FactionIcons" })
				Assert.Single((System.Collections.IList)game.GetField(list));
			Assert.Equal(new[] { "Default", "Halloween" }, boot.bank.Categories.Select(c => c.CategoryName));
		}

		[Fact]
		public void MissingBundleLogsItsErrorAndRegistersNothing()
		{
			// The bundle and the error writer are put back before any assertion, so a failing
			// assertion cannot leave later tests without the bundle.
			AssetBundle bundle = ModContentManager.spookifiedContent;
			TextWriter errors = Console.Error;
			StringWriter log = new StringWriter();
			Console.SetError(log);
			ModContentManager.spookifiedContent = null;
			new GameObject("SecondManager").AddComponent<ModContentManager>();
			Engine.Step(0.02f);
			ModContentManager.spookifiedContent = bundle;
			Console.SetError(errors);
			Assert.Contains("missing assetbundle", log.ToString());
			// The counts stay at two units, one faction and two sound categories, so the second
			// manager added nothing.
			Assert.Equal(2, game.UnitList.Count());
			Assert.Single(game.FactionList);
			Assert.Equal(2, boot.bank.Categories.Length);
		}

		[Fact]
		public void EveryLanguageGetsItsTexts()
		{
			// One text per Localizer.Language value, in enum order; "Espectro" is expected for two
			// different languages.
			Assert.Equal(new[] { "Specter", "Призрак", "幽灵", "Gespenst", "Spectre", "亡霊", "Espectro", "Spettro", "Espectro" },
				Enum.GetValues<Localizer.Language>().Select(l => Localizer.GetText("UNIT_SPECTER", l)));
			Assert.Equal("Dia das Bruxas", Localizer.GetText("FACTION_HALLOWEEN", Localizer.Language.ptb));
		}

		[Fact]
		public void ProjectilesPassThroughSpectersOnly()
		{
			Unit specter = Parts.MakeUnit(Registered("UNIT_SPECTER"));
			ProjectileHit arrow = new GameObject("Arrow").AddComponent<ProjectileHit>();
			arrow.transform.position = new Vector3(3f, 4f, 5f);
			arrow.Hit(new RaycastHit { transform = specter.transform });
			Engine.Step(0.02f);
			// The Specter keeps 100 health, the arrow survives, and one effect spawns at the
			// arrow's position.
			Assert.Equal(100f, specter.data.health);
			Assert.True(arrow);
			Assert.Equal(new Vector3(3f, 4f, 5f), Engine.objects.Single(o => o.name == "VFX_SpecterEffect").transform.position);

			Unit pumpkin = Parts.MakeUnit(Registered("UNIT_PUMPKIN_HEAD"));
			arrow.Hit(new RaycastHit { transform = pumpkin.transform });
			Engine.Step(0.02f);
			// The Pumpkin Head ends at 90 health and the arrow is destroyed, with no second
			// effect.
			Assert.Equal(90f, pumpkin.data.health);
			Assert.True(arrow == null);
			Assert.Single(Engine.objects, o => o.name == "VFX_SpecterEffect");
		}
	}
}
