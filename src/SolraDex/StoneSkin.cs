/*
 * A component whose Start runs no code, so adding it to an object changes nothing at runtime.
 */
using UnityEngine;
using Landfall.TABS;

namespace SolraDex
{
	public class StoneSkin : MonoBehaviour
	{
		private Unit unit;
		private DataHandler data;
		private WeaponHandler weapon;
		private ParticleSystem part;

		static readonly string wip = "( 00) what r u looking for? Nothing to see here folks, unless...";

		public void Start()
		{

		}


	}
}
