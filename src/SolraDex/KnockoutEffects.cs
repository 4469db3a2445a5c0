/*
 * Implements a knockout status for units, along with the melee hook that applies it.
 * MeleeEffectForWeight runs on weapon collisions. Against a unit whose blueprint mass multiplier
 * is at most targetMass, it spawns EffectPrefab under the target's root and calls DoEffect, or
 * Pings an existing effect of the same type. Effect_KnockOut then gathers the unit's components
 * and parents itself to the head. It raises the standing offset and disables wings for knockedFor
 * seconds, while Update keeps the eyes dizzy and attacks stopped until the coroutine clears
 * knockedOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landfall.TABS;

namespace SolraDex
{
	public class Effect_KnockOut : UnitEffectBase
	{
		private Unit unit;
		private StandingHandler stand;
		private DataHandler data;
		private ParticleSystem particle;
		/// <summary>
		/// Each NockEmOut run adds this to selfOffset and subtracts it again after knockedFor
		/// seconds.
		/// </summary>
		public float removedStand = 5f;
		bool knockedOut = true;
		public float knockedFor = 5f;
		public bool affectWings = true;
		GooglyEye[] eyes;
		public bool m_Initialized;
		Wings[] wings;
		public override void DoEffect()
        {
			if (!knockedOut) { knockedOut = true; }
			if (!m_Initialized)
            {
				m_Initialized = true;
				Init();
            } 
			
			StartCoroutine(NockEmOut());

        }
		public override void Ping()
        {
            if (particle != null)
            {
            particle.Play(); 
            }

        }
		private void Init()
        {

        
            particle = GetComponentInChildren<ParticleSystem>();
            UnityEngine.Random.InitState(transform.root.GetInstanceID());
			unit = base.transform.parent.GetComponentInChildren<Unit>();
			data = base.transform.parent.GetComponentInChildren<DataHandler>();
			stand = base.transform.parent.GetComponentInChildren<StandingHandler>();
			eyes = base.transform.parent.GetComponentsInChildren<GooglyEye>();
			if (affectWings) { wings = base.transform.parent.GetComponentsInChildren<Wings>(); }

			// Reparenting to the head makes the effect and its particles follow the head from here
			// on.
			Transform neck = base.transform.parent.GetComponentInChildren<Head>().transform;
			if (neck)
			{
				base.transform.position = neck.position;
				base.transform.rotation = neck.rotation;
				base.transform.parent = neck;
			}
		}
		private void Update()
        {
			if (knockedOut)
            {
				for (int i = 0; i < eyes.Length; i++)
					if (eyes[i].currentEyeState != GooglyEye.EyeState.Dizzy)
						eyes[i].SetState(GooglyEye.EyeState.Dizzy);

				if (unit.data.weaponHandler != null)
					unit.data.weaponHandler.StopAttacksFor(1f + Time.deltaTime);
            }
			if (unit.data.health <= 0f)
			{
				UnityEngine.Object.Destroy(base.gameObject);
				particle.Stop();
				StopCoroutine(NockEmOut());
			}
		}
		private IEnumerator NockEmOut()
        {
			yield return new WaitForSeconds(0.02f);

			if (stand)
				stand.selfOffset += removedStand;

            if (affectWings)
            {
				for (int i = 0; i < wings.Length; i++)
					if (wings[i].useWings) { wings[i].DiableFlight(); }
            }
            
			yield return new WaitForSeconds(knockedFor);

            if (stand) { 
			stand.selfOffset -= removedStand;
			}
			if (affectWings)
			{
				for (int i = 0; i < wings.Length; i++)
					if (!wings[i].useWings) { wings[i].EnableFlight(); }
			}
			if (knockedOut)
            {
				knockedOut = false;
				for (int i = 0; i < eyes.Length; i++)
					if (eyes[i].currentEyeState != GooglyEye.EyeState.Normal)
						eyes[i].SetState(GooglyEye.EyeState.Normal);

				if (unit.data.weaponHandler != null)
					unit.data.weaponHandler.StopAttacksFor(0f);

			}
		}
	}
	public class MeleeEffectForWeight : CollisionWeaponEffect
	{
		public float targetMass = 18f;
		public UnitEffectBase EffectPrefab;
		public bool ignoreTeamMates;
		public override void DoEffect(Transform hitTransform, Collision hit)
		{
			Unit self = base.transform.root.GetComponent<Unit>();
			Unit target = hitTransform.root.GetComponent<Unit>();

			// With targetMass 18, a blueprint with massMultiplier 18 qualifies, but one with 20
			// does not.
			if (target && target.unitBlueprint.massMultiplier <= targetMass)
			{
				if (ignoreTeamMates && self && self.Team == target.Team)
				{
					return;
				}
				// The lookup uses the prefab's runtime type, so any existing effect of that class
				// on the target counts, whichever prefab spawned it.
				UnitEffectBase effectBase = (UnitEffectBase)hitTransform.root.GetComponentInChildren(EffectPrefab.GetType());
					if (effectBase == null)
					{
						GameObject effectObject = UnityEngine.Object.Instantiate<GameObject>(EffectPrefab.gameObject, hitTransform.root);
						effectObject.transform.position = hitTransform.root.position;
					effectObject.GetComponent<UnitEffectBase>().DoEffect();
					}
                else
                {
					effectBase.Ping();
                }
				}
		}
	}
}
