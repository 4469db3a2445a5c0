/*
 * Checks the plug-in's unit components by building units and weapons from live GameObjects and
 * driving time with Engine.Step. Each test calls an entry point such as DoEffect, AnimIn or Do,
 * then steps by amounts picked to fall before and after a delay. Engine's objects and Time.time
 * are static and carry over between tests, so each test counts time only from its own steps.
 */
using System;
using System.Collections.Generic;
using Landfall.TABS;
using LanneNo;
using SolraDex;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

namespace Tests
{
	/// <summary>
	/// Builds parts on live GameObjects, so Engine.Step runs their Awake, Start and Update.
	/// </summary>
	static class Parts
	{
		/// <summary>
		/// All four unit components share one GameObject; data must be set before WeaponHandler is
		/// read, because Unit.WeaponHandler reads through it.
		/// </summary>
		public static Unit MakeUnit(UnitBlueprint blueprint, Team team = Team.Red)
		{
			Unit unit = new GameObject("Unit").AddComponent<Unit>();
			unit.unitBlueprint = blueprint;
			unit.Team = team;
			unit.data = unit.gameObject.AddComponent<DataHandler>();
			unit.data.weaponHandler = unit.gameObject.AddComponent<WeaponHandler>();
			unit.data.mainRig = unit.transform;
			unit.holdingHandler = unit.gameObject.AddComponent<HoldingHandler>();
			return unit;
		}
		public static GameObject Child(string name, Transform parent)
		{
			GameObject child = new GameObject(name);
			child.transform.SetParent(parent, true);
			return child;
		}
		public static UnitEffectWithEvent EffectWithEvent(Action onPing)
		{
			UnitEffectWithEvent effect = new GameObject("Effect").AddComponent<UnitEffectWithEvent>();
			effect.pingEvent = new UnityEvent();
			effect.pingEvent.AddListener(onPing);
			return effect;
		}
		public static GameObject HeldWeapon(string name, Transform parent = null)
		{
			GameObject weapon = Child(name, parent);
			weapon.AddComponent<Weapon>();
			weapon.AddComponent<Holdable>();
			return weapon;
		}
	}

	/// <summary>
	/// Tests in one xUnit collection never run in parallel, which these tests need because they
	/// share Engine's static lists and Time.time.
	/// </summary>
	[Collection("Plugin")]
	public class ComponentTests
	{
		static Vector3 V(float x, float y, float z) => new Vector3(x, y, z);

		[Fact]
		public void KnockOutDizziesTheUnitForItsTimeThenDiesWithIt()
		{
			Unit unit = Parts.MakeUnit(new UnitBlueprint());
			GameObject head = Parts.Child("Head", unit.transform);
			head.transform.position = V(0f, 2f, 0f);
			head.AddComponent<Head>();
			GooglyEye eye = head.AddComponent<GooglyEye>();
			StandingHandler stand = unit.gameObject.AddComponent<StandingHandler>();
			Wings wings = unit.gameObject.AddComponent<Wings>();
			Effect_KnockOut effect = Parts.Child("KnockOut", unit.transform).AddComponent<Effect_KnockOut>();
			ParticleSystem stars = Parts.Child("Stars", effect.transform).AddComponent<ParticleSystem>();
			effect.knockedFor = 1f;

			effect.DoEffect();
			Engine.Step(0.05f);
			Assert.Same(head.transform, effect.transform.parent);
			Assert.Equal(head.transform.position, effect.transform.position);
			Assert.Equal(GooglyEye.EyeState.Dizzy, eye.currentEyeState);
			Assert.True(unit.WeaponHandler.attacksStoppedUntil > Time.time);
			Assert.Equal(5f, stand.selfOffset);
			Assert.False(wings.useWings);

			Engine.Step(1.1f);
			Assert.Equal(GooglyEye.EyeState.Normal, eye.currentEyeState);
			Assert.True(unit.WeaponHandler.attacksStoppedUntil <= Time.time);
			Assert.Equal(0f, stand.selfOffset);
			Assert.True(wings.useWings);

			effect.Ping();
			Assert.True(stars.isPlaying);
			unit.data.health = 0f;
			Engine.Step(0.02f);
			// A destroyed object keeps its reference but equals null through the engine's ==
			// operator, so Assert.True(effect == null) is used here rather than Assert.Null.
			Assert.True(effect == null);
		}

		[Fact]
		public void MeleeEffectReachesLightFoesOnceThenPings()
		{
			int pings = 0;
			// Engine.Copy clones components shallowly, so any copy of this prefab shares its
			// UnityEvent, and pings from copies reach this counter.
			UnitEffectWithEvent prefab = Parts.EffectWithEvent(() => pings++);
			Unit attacker = Parts.MakeUnit(new UnitBlueprint());
			MeleeEffectForWeight melee = Parts.Child("Club", attacker.transform).AddComponent<MeleeEffectForWeight>();
			melee.EffectPrefab = prefab;
			melee.ignoreTeamMates = true;
			// Mass multipliers of 18 and 18.5 sit on either side of the weight limit: the light
			// unit gets the effect and the heavy one does not.
			Unit light = Parts.MakeUnit(new UnitBlueprint { massMultiplier = 18f }, Team.Blue);
			Unit heavy = Parts.MakeUnit(new UnitBlueprint { massMultiplier = 18.5f }, Team.Blue);
			Unit mate = Parts.MakeUnit(new UnitBlueprint());

			// The first hit lands on a child limb and the second on the same unit's root. Five
			// hits in all give two pings. The light unit ends with one effect; the teammate shares
			// Team.Red with ignoreTeamMates set, and Ground has no unit.
			melee.DoEffect(Parts.Child("Arm", light.transform).transform, new Collision());
			melee.DoEffect(light.transform, new Collision());
			melee.DoEffect(heavy.transform, new Collision());
			melee.DoEffect(mate.transform, new Collision());
			melee.DoEffect(new GameObject("Ground").transform, new Collision());
			Assert.Equal(2, pings);
			Assert.Single(light.GetComponentsInChildren<UnitEffectWithEvent>());
			Assert.Empty(heavy.GetComponentsInChildren<UnitEffectWithEvent>());
			Assert.Empty(mate.GetComponentsInChildren<UnitEffectWithEvent>());
		}

		[Fact]
		public void HoldingAnimationSwapsDataAfterTheDelay()
		{
			HoldableDataInstance held = new HoldableDataInstance { forwardRotation = V(0f, 0f, 1f), upRotation = V(0f, 1f, 0f), relativePosition = V(0f, 0f, 1f), leftHand = V(-1f, 0f, 0f), rightHand = V(1f, 0f, 0f) };
			HoldableDataInstance raised = new HoldableDataInstance { forwardRotation = V(0f, 1f, 0f), upRotation = V(0f, 0f, -1f), relativePosition = V(0f, 2f, 0f) };
			GameObject staff = Parts.HeldWeapon("Staff");
			Holdable holdable = staff.GetComponent<Holdable>();
			holdable.holdableData = held;
			HoldingAnimationEvent animation = staff.AddComponent<HoldingAnimationEvent>();
			animation.newHoldingData = raised;
			animation.animatePosition = true;
			Engine.Step(0.02f);

			animation.AnimIn();
			Engine.Step(0.05f);
			Assert.Same(held, holdable.holdableData);
			// The swap lands after 0.05 s but by 0.15 s: raised then holds held's rotations and
			// hand positions and keeps its own relativePosition of (0, 2, 0).
			Engine.Step(0.1f);
			Assert.Same(raised, holdable.holdableData);
			Assert.Equal((held.forwardRotation, held.upRotation), (raised.forwardRotation, raised.upRotation));
			Assert.Equal(V(0f, 2f, 0f), raised.relativePosition);
			Assert.Equal((held.leftHand, held.rightHand), (raised.leftHand, raised.rightHand));

			animation.AnimOut();
			Engine.Step(0.2f);
			Assert.Same(held, holdable.holdableData);
		}

		[Fact]
		public void SwapWeaponGivesBothHandsTheirWeaponsAfterTheDelay()
		{
			Weapon sword = Parts.HeldWeapon("Sword").GetComponent<Weapon>();
			Weapon shield = Parts.HeldWeapon("Shield").GetComponent<Weapon>();
			(Unit, GameObject) Armed(bool twoHanded, HoldingHandler.HandActivity left)
			{
				Unit unit = Parts.MakeUnit(new UnitBlueprint { holdinigWithTwoHands = twoHanded });
				unit.holdingHandler.rightHandActivity = HoldingHandler.HandActivity.Weapon;
				unit.holdingHandler.leftHandActivity = left;
				GameObject held = Parts.HeldWeapon("Staff", unit.transform);
				held.AddComponent<ConfigurableJoint>();
				SwapWeaponByEvent swap = held.AddComponent<SwapWeaponByEvent>();
				swap.rightWeapon = sword;
				swap.leftWeapon = shield;
				// This step runs Start before Do, and it also makes the second unit's Do start
				// 0.02 s after the first one's.
				Engine.Step(0.02f);
				swap.Do();
				return (unit, held);
			}
			(Unit single, _) = Armed(false, HoldingHandler.HandActivity.Weapon);
			(Unit dual, GameObject staff) = Armed(true, HoldingHandler.HandActivity.None);

			// At 0.3 s the two-handed unit still has no right weapon. By 0.6 s both units hold
			// copies named Sword and Shield, because Engine copies keep their source's name.
			Engine.Step(0.3f);
			Assert.Null(dual.WeaponHandler.rightWeapon);
			Engine.Step(0.3f);
			Assert.Equal(("Sword", "Shield"), (single.WeaponHandler.rightWeapon.name, single.WeaponHandler.leftWeapon.name));
			Assert.Equal(HoldingHandler.HandActivity.Weapon, single.holdingHandler.leftHandActivity);
			Assert.Equal(("Sword", "Shield"), (dual.WeaponHandler.rightWeapon.name, dual.WeaponHandler.leftWeapon.name));
			// The two-handed unit's left hand turns to Holding, its left object's holderData
			// points at the unit's DataHandler, and the staff's ConfigurableJoint is destroyed.
			Assert.Equal(HoldingHandler.HandActivity.Holding, dual.holdingHandler.leftHandActivity);
			Assert.Same(dual.data, dual.holdingHandler.leftObject.holderData);
			Assert.True(staff.GetComponent<ConfigurableJoint>() == null);
		}

		[Fact]
		public void TombstonePieceFliesOffAndShrinksAway()
		{
			GameObject stone = new GameObject("Tombstone");
			GameObject chip = Parts.Child("Piece", stone.transform);
			chip.transform.position = V(1f, 0f, 0f);
			chip.transform.rotation = Quaternion.LookRotation(V(1f, 0f, 0f));
			TombstonePiece piece = chip.AddComponent<TombstonePiece>();
			piece.removeAfter = 1f;
			piece.m_forceForward = 2f;

			// Step(0) runs the piece's Start, and in the same step the Start of the components it
			// adds, with no time passing. The piece leaves its parent at (1, 0, 0) and gains
			// RemoveAfterSeconds (1 s plus up to 0.5 s) and AddForce with local force (0, 0, 2).
			Engine.Step(0f);
			Assert.True(chip.transform.parent == null);
			Assert.Equal(V(1f, 0f, 0f), chip.transform.position);
			RemoveAfterSeconds remove = chip.GetComponent<RemoveAfterSeconds>();
			Assert.Equal((true, 1f, 0.5f), (remove.shrink, remove.seconds, remove.extraRandom));
			AddForce force = chip.GetComponent<AddForce>();
			Assert.Equal((V(0f, 0f, 2f), true), (force.force, force.playOnStart));

			// AddForce turns (0, 0, 2) by the piece's +x heading into (2, 0, 0) per second, so 0.5
			// s moves x from 1 to 2.
			Engine.Step(0.5f);
			Assert.Equal(2f, chip.transform.position.x, 4);
			// At 0.95 s the piece is under the 1 s minimum and lives. At 1.55 s it is past the 1.5
			// s maximum, so it is gone whatever the random extra.
			Engine.Step(0.45f);
			Assert.True(chip);
			Engine.Step(0.6f);
			Assert.True(chip == null);
		}

		[Fact]
		public void LookUpSwitchLevelsTheForwardOnlyWhileOn()
		{
			// LookRotation toward (1, 1, 1), then a roll of 0.6 rad about the object's own forward
			// axis (the quaternion holds the half-angle 0.3).
			Quaternion tilted = Quaternion.LookRotation(V(1f, 1f, 1f)) * new Quaternion(0f, 0f, MathF.Sin(0.3f), MathF.Cos(0.3f));
			LookUpSwitch look = new GameObject("Look").AddComponent<LookUpSwitch>();
			look.transform.rotation = tilted;
			Engine.Step(0.02f);
			Vector3 forward = look.transform.forward;
			Vector3 up = look.transform.rotation * V(0f, 1f, 0f);
			// With lookUp on, one step levels the forward while it still heads 45 degrees between
			// +x and +z, and the up side points straight up.
			Assert.Equal(0f, forward.y, 4);
			Assert.Equal(forward.x, forward.z, 4);
			Assert.True(forward.x > 0f);
			Assert.Equal(1f, up.y, 4);

			look.lookUp = false;
			look.transform.rotation = tilted;
			Engine.Step(0.02f);
			Assert.Equal(tilted, look.transform.rotation);
		}

		[Fact]
		public void UnitEffectWithEventRaisesPingOnEffectAndPing()
		{
			int raised = 0;
			UnitEffectWithEvent effect = Parts.EffectWithEvent(() => raised++);
			effect.DoEffect();
			effect.Ping();
			Assert.Equal(2, raised);
		}

		class Crate
		{
			int hidden = 1;
			int Times(int value) => hidden * value;
		}

		[Fact]
		public void ReflectionHelpersReachPrivateMembers()
		{
			// SetField returns the object, so calls chain, and an unknown field name is passed
			// over; GetField then gives null for it, and InvokeMethod reaches the private Times: 7
			// × 2 = 14.
			Crate crate = new Crate().SetField("hidden", 7).SetField("missing", 3);
			Assert.Equal(7, crate.GetField("hidden"));
			Assert.Null(crate.GetField("missing"));
			Assert.Equal(14, crate.InvokeMethod("Times", 2));
		}
	}
}
