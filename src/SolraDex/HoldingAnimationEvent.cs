/*
 * Swaps a Holdable's holding data between the value it had at Start and a configured alternative,
 * each swap taking effect after a delay. Start must run before AnimIn or AnimOut, because it
 * fetches the components they use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SolraDex {
	public class HoldingAnimationEvent : MonoBehaviour {

		public HoldableDataInstance newHoldingData;
		HoldableDataInstance defaultHoldingData;
		Weapon weapon;
		Holdable holdable;
		public bool animateRotation;
		public bool animatePosition;
		public float delay = 0.1f;

		void Start() {
			weapon = GetComponent<Weapon>();
			holdable = GetComponent<Holdable>();
			defaultHoldingData = holdable.holdableData;
			// inherit from original values if needed
			if (!animateRotation) {
				newHoldingData.forwardRotation = holdable.holdableData.forwardRotation;
				newHoldingData.upRotation = holdable.holdableData.upRotation;
			}
			if (!animatePosition) {
				newHoldingData.relativePosition = holdable.holdableData.relativePosition;
			}
			// Hand settings are always copied, so they never differ between the two states.
			newHoldingData.leftHand = holdable.holdableData.leftHand;
			newHoldingData.rightHand = holdable.holdableData.rightHand;
		}
		public void AnimIn() {
			// Each call starts its own coroutine, and both kinds wait the same delay, so the later
			// call wins. With delay 0.1, calling AnimIn at 0 and AnimOut at 0.05 applies the new
			// data at 0.1 and the default at 0.15.
			StartCoroutine(AnimateIn());
		}

		public void AnimOut() {
			StartCoroutine(AnimateOut());
		}

		IEnumerator AnimateIn() {
			yield return new WaitForSeconds(delay);
			holdable.holdableData = newHoldingData;
		}
		IEnumerator AnimateOut() {
			yield return new WaitForSeconds(delay);
			holdable.holdableData = defaultHoldingData;
		}

	}
}
