/*
 * Holds serialized lists of game assets: units, factions, unit bases, weapons, projectiles, props,
 * combat moves, voice bundles, faction icons, maps, campaign levels and campaigns. The class has
 * no methods and does nothing with these lists itself.
 */
using System;
using System.Collections.Generic;
using Landfall.TABS;
using Landfall.TABS.Workshop;
using UnityEngine;

namespace SolraDex {
	[Serializable]
	public class HalloweenModAssetDatabase : MonoBehaviour {
		/// <summary>
		/// Every list starts empty rather than null, so code that reads it can loop over it before
		/// anything is assigned.
		/// </summary>
		public List<UnitBlueprint> m_units = new List<UnitBlueprint>();
		public List<Faction> m_factions = new List<Faction>();
		public List<GameObject> m_unitBases = new List<GameObject>();
		public List<GameObject> m_weapons = new List<GameObject>();
		public List<GameObject> m_projectiles = new List<GameObject>();
		public List<GameObject> m_props = new List<GameObject>();
		public List<GameObject> m_combatMoves = new List<GameObject>();
		public List<VoiceBundle> m_voiceBundles = new List<VoiceBundle>();
		public List<FactionIcon> m_factionIcons = new List<FactionIcon>();
		public List<MapAsset> m_maps = new List<MapAsset>();
		public List<TABSCampaignLevelAsset> m_campaignLevels = new List<TABSCampaignLevelAsset>();
		public List<TABSCampaignAsset> m_campaign = new List<TABSCampaignAsset>();
	}
}
