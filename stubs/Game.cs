// Stand-in for the game's own types that the plug-in calls (Landfall.TABS, Landfall.TABS.Workshop,
// Localization.Events), each with plain behaviour: a unit database, sound bank and text table, and
// the unit parts that the plug-in's components drive. Not the game: no battles, AI or art.
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Landfall.TABS;
using UnityEngine;

public class Weapon : MonoBehaviour { }

public class Holdable : MonoBehaviour
{
	public HoldableDataInstance holdableData;
	public DataHandler holderData;
}

public class HoldableDataInstance
{
	public Vector3 forwardRotation, upRotation, relativePosition, leftHand, rightHand;
}

namespace Landfall.TABS
{
	public class ServiceLocator : MonoBehaviour
	{
		public static T GetService<T>() where T : class => Engine.Find(typeof(T)) as T;
	}

	public interface ISaveLoaderService { }

	public class SaveLoaderService : MonoBehaviour, ISaveLoaderService { }

	public class SoundPlayer : MonoBehaviour
	{
		public SoundBank soundBank;
	}

	public class SoundBank : ScriptableObject
	{
		public SoundBankCategory[] Categories = new SoundBankCategory[0];
	}

	public class SoundBankCategory
	{
		public string CategoryName;
	}

	public class DatabaseEntity
	{
		public string Name, GUID;
	}

	public class Faction : ScriptableObject { }

	public class FactionIcon : ScriptableObject { }

	public class VoiceBundle : ScriptableObject { }

	public class PropItemData { }

	public enum Team { Red, Blue }

	public class LandfallUnitDatabase
	{
		static readonly LandfallUnitDatabase database = new LandfallUnitDatabase();
		readonly List<UnitBlueprint> Units = new List<UnitBlueprint>();
		readonly List<Faction> Factions = new List<Faction>();
		List<Faction> DefaultHotbarFactions = new List<Faction>();
		List<GameObject> UnitBases = new List<GameObject> { new GameObject("Stiffy_1 Prefabs_VB", false) };
		List<GameObject> Weapons = new List<GameObject>();
		List<GameObject> Projectiles = new List<GameObject>();
		List<GameObject> CombatMoves = new List<GameObject>();
		List<GameObject> CharacterProps = new List<GameObject>();
		List<VoiceBundle> VoiceBundles = new List<VoiceBundle>();
		List<FactionIcon> FactionIcons = new List<FactionIcon>();

		public static LandfallUnitDatabase GetDatabase() => database;
		public IEnumerable<UnitBlueprint> UnitList => Units;
		public IEnumerable<GameObject> UnitBaseList => UnitBases;
		public IEnumerable<Faction> FactionList => Factions;
		public void AddUnitWithID(UnitBlueprint unit) => Units.Add(unit);
		public void AddFactionWithID(Faction faction) => Factions.Add(faction);
	}

	public class UnitBlueprint : ScriptableObject
	{
		public DatabaseEntity Entity = new DatabaseEntity();
		public GameObject UnitBase;
		public float massMultiplier = 1f;
		public bool holdinigWithTwoHands;

		/// <summary>Puts a copy of the weapon in the unit's hand.</summary>
		public void SetWeapon(Unit unit, Team team, GameObject weapon, PropItemData propData, HoldingHandler.HandType hand, Quaternion rotation, List<GameObject> props, bool isProp)
		{
			GameObject copy = Instantiate(weapon, unit.transform);
			copy.transform.rotation = rotation;
			HoldingHandler holding = unit.holdingHandler;
			if (hand == HoldingHandler.HandType.RightHand)
			{
				holding.rightObject = copy.GetComponent<Holdable>();
				holding.rightHandActivity = HoldingHandler.HandActivity.Weapon;
				unit.WeaponHandler.rightWeapon = copy.GetComponent<Weapon>();
			}
			else
			{
				holding.leftObject = copy.GetComponent<Holdable>();
				holding.leftHandActivity = HoldingHandler.HandActivity.Weapon;
				unit.WeaponHandler.leftWeapon = copy.GetComponent<Weapon>();
			}
		}
	}

	public class Unit : MonoBehaviour
	{
		public UnitBlueprint unitBlueprint;
		public Team Team;
		public bool dead;
		public DataHandler data;
		public HoldingHandler holdingHandler;
		public WeaponHandler WeaponHandler => data.weaponHandler;
	}

	public class DataHandler : MonoBehaviour
	{
		public float health = 100f;
		public WeaponHandler weaponHandler;
		public Transform mainRig;
	}

	public class WeaponHandler : MonoBehaviour
	{
		public GameObject fistRefernce;
		public Weapon rightWeapon, leftWeapon;
		public float attacksStoppedUntil;
		public void StopAttacksFor(float seconds) => attacksStoppedUntil = Time.time + seconds;
	}

	public class HoldingHandler : MonoBehaviour
	{
		public enum HandActivity { None, Weapon, Holding }
		public enum HandType { RightHand, LeftHand }
		public HandActivity rightHandActivity, leftHandActivity;
		public Holdable rightObject, leftObject;
	}

	public class StandingHandler : MonoBehaviour
	{
		public float selfOffset;
	}

	public class GooglyEye : MonoBehaviour
	{
		public enum EyeState { Normal, Dizzy }
		public EyeState currentEyeState;
		public void SetState(EyeState state) => currentEyeState = state;
	}

	public class Wings : MonoBehaviour
	{
		public bool useWings = true;
		public void DiableFlight() => useWings = false;
		public void EnableFlight() => useWings = true;
	}

	public class Head : MonoBehaviour { }

	public abstract class UnitEffectBase : MonoBehaviour
	{
		public abstract void DoEffect();
		public abstract void Ping();
	}

	public abstract class CollisionWeaponEffect : MonoBehaviour
	{
		public abstract void DoEffect(Transform hitTransform, Collision hit);
	}

	public class RemoveAfterSeconds : MonoBehaviour
	{
		public float seconds, extraRandom;
		public bool shrink;
		float end;
		void Start() => end = Time.time + seconds + Random.Range(0f, extraRandom);
		void Update()
		{
			if (Time.time >= end) Destroy(gameObject);
		}
	}

	/// <summary>Moves its object along the force, turned by the object's rotation, every frame.</summary>
	public class AddForce : MonoBehaviour
	{
		public Vector3 force;
		public bool playOnStart;
		Vector3 velocity;
		void Start()
		{
			if (playOnStart) velocity = transform.rotation * force;
		}
		void Update() => transform.position += velocity * Time.deltaTime;
	}

	public class ProjectileHit : MonoBehaviour
	{
		public float damage = 10f;
		// Not inlined, so the Harmony patch on it always runs.
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Hit(RaycastHit sentHit)
		{
			Unit unit = sentHit.transform.root.GetComponentInChildren<Unit>();
			if (unit) unit.data.health -= damage;
			Destroy(gameObject);
		}
	}
}

namespace Landfall.TABS.Workshop
{
	public class MapAsset : ScriptableObject { }

	public class TABSCampaignLevelAsset : ScriptableObject { }

	public class TABSCampaignAsset : ScriptableObject { }
}

namespace Localization.Events
{
	public static class Localizer
	{
		public enum Language { eng, rus, chs, deu, fra, jp, esp, ita, ptb }
		static readonly Dictionary<Language, Dictionary<string, string>> m_localization =
			System.Enum.GetValues<Language>().ToDictionary(language => language, language => new Dictionary<string, string>());
		public static string GetText(string key, Language language) => m_localization[language].TryGetValue(key, out string text) ? text : key;
	}
}
