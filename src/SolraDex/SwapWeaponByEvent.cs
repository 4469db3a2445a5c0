/*
 * Swaps a unit's held weapons when Do is called, after swapDelay seconds. Start caches the unit
 * and this Weapon, and turns m_isDualWield on for blueprints held with two hands. The coroutine
 * gives rightWeapon to a right hand holding a weapon, and gives leftWeapon to a left hand holding
 * one when not dual-wielding. When dual-wielding with an empty left hand, it removes this weapon's
 * ConfigurableJoint, places leftWeapon in the left hand and marks that hand as Holding.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Landfall.TABS;

namespace SolraDex
{
	public class SwapWeaponByEvent : MonoBehaviour
	{
		private void Start()
		{
			this.unit = base.transform.GetComponentInParent<Unit>();
			this.self = base.GetComponent<Weapon>();
			if (this.unit.unitBlueprint.holdinigWithTwoHands && !this.m_isDualWield)
			{
				this.m_isDualWield = true;
			}
		}
		public void Do()
        {
			// Death is checked only when Do is called, not again after the delay.
			if (!unit.dead) { StartCoroutine(GiveWeapons()); }
        }
		private IEnumerator GiveWeapons()
		{
			yield return new WaitForSeconds(this.swapDelay);
			if (unit.WeaponHandler) { unit.WeaponHandler.fistRefernce = null; }
			if (this.unit.holdingHandler.rightHandActivity == HoldingHandler.HandActivity.Weapon)
			{	
				this.unit.unitBlueprint.SetWeapon(this.unit, this.unit.Team, this.rightWeapon.gameObject, new PropItemData(), HoldingHandler.HandType.RightHand, this.unit.data.mainRig.rotation, new List<GameObject>(), false);
			}
			if (this.unit.holdingHandler.leftHandActivity == HoldingHandler.HandActivity.Weapon && !this.m_isDualWield)
			{
				this.unit.unitBlueprint.SetWeapon(this.unit, this.unit.Team, this.leftWeapon.gameObject, new PropItemData(), HoldingHandler.HandType.LeftHand, this.unit.data.mainRig.rotation, new List<GameObject>(), false);
			}
			if (this.unit.holdingHandler.leftHandActivity == HoldingHandler.HandActivity.None && this.m_isDualWield)
			{
				ConfigurableJoint joint = this.self.GetComponent<ConfigurableJoint>();
				if (joint)
				{
					UnityEngine.Object.Destroy(joint);
				}
				this.unit.unitBlueprint.SetWeapon(this.unit, this.unit.Team, this.leftWeapon.gameObject, new PropItemData(), HoldingHandler.HandType.LeftHand, this.unit.data.mainRig.rotation, new List<GameObject>(), false);
				this.unit.holdingHandler.leftHandActivity = HoldingHandler.HandActivity.Holding;
				// The left object's holderData is filled from the unit's DataHandler only when it
				// is missing.
				if (!this.unit.holdingHandler.leftObject.holderData)
				{
					this.unit.holdingHandler.leftObject.holderData = this.unit.GetComponentInChildren<DataHandler>();
				}
			}
		}
		public float swapDelay = 0.5f;
		private Unit unit;
		public Weapon rightWeapon;
		public Weapon leftWeapon;
		public bool m_isDualWield;
		private Weapon self;
	}
}
