/*
 * A unit effect that sends both DoEffect and Ping to pingEvent, so either call runs the event's
 * listeners.
 */
using System;
using Landfall.TABS;
using UnityEngine;
using UnityEngine.Events;

namespace SolraDex
{
	[Serializable]
	public class UnitEffectWithEvent : UnitEffectBase
	{
		public override void DoEffect() {
			Ping();
		}
		public override void Ping() {
			pingEvent.Invoke();
		}

		public UnityEvent pingEvent;
	}
}
