/*
 * Each frame that lookUp is true, keeps the object's heading but removes its pitch and roll.
 */
using UnityEngine;

namespace SolraDex
{
	public class LookUpSwitch : MonoBehaviour
	{
		public bool lookUp = true;

		void Update()
		{
			if (lookUp)
			{
                transform.rotation = Quaternion.LookRotation(new Vector3(transform.forward.x, 0, transform.forward.z));
            }

		}
	}

}
