/*
 * A Harmony prefix on ProjectileHit.Hit. When the struck object's root holds a unit whose
 * blueprint GUID equals hitBP's, it spawns hitPoof at the projectile and returns false, which
 * skips the original Hit.
 */
using System;
using Landfall.TABS;
using UnityEngine;
using HarmonyLib;

namespace LanneNo
{
	[HarmonyPatch(typeof(ProjectileHit))]
	[HarmonyPatch("Hit")]
	internal class SpecterProjectilePhase
	{
		public static bool Prefix(ProjectileHit __instance, RaycastHit sentHit)
		{
			Unit target = sentHit.transform.root.GetComponentInChildren<Unit>();
			if (target != null && target.unitBlueprint.Entity.GUID == hitBP.Entity.GUID)
			{
				UnityEngine.Object.Instantiate<GameObject>(hitPoof, __instance.transform.position, Quaternion.identity);
				return false;
			}
			return true;
		}
		/// <summary>
		/// Both statics are set by ModContentManager.Start before it applies the Harmony patches.
		/// </summary>
		public static GameObject hitPoof;
		public static UnitBlueprint hitBP;
	}
}
