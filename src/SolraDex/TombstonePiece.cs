/*
 * On Start, the piece detaches from its parent while keeping its world pose. It then adds a
 * shrinking RemoveAfterSeconds, set to removeAfter seconds plus up to 0.5 random, and an AddForce
 * of (0, 0, m_forceForward) that plays on start.
 */
using UnityEngine;
using Landfall.TABS;

namespace SolraDex
{
	public class TombstonePiece : MonoBehaviour
	{
		private void Start()
        {
			Go();
		}
		public void Go()
        {
			parent = base.transform.parent.gameObject;
			base.transform.SetParent(null, true);
			RemoveAfterSeconds remove = base.gameObject.AddComponent<RemoveAfterSeconds>();
			remove.shrink = true;
			remove.extraRandom = 0.5f;
			remove.seconds = removeAfter;
			AddForce add = base.gameObject.AddComponent<AddForce>();
			add.force = new Vector3(0f, 0f, m_forceForward);
			add.playOnStart = true;
		}
		private GameObject parent;
		public float removeAfter = 2f;
		public float m_forceForward = 5f;
	}
}
