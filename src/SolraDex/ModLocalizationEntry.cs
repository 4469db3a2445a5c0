/*
 * Holds parallel string lists, pairing the key at each index with the value at that index.
 */
using System;
using System.Collections.Generic;
using Localization.Events;
using LanneNo;
using Landfall.TABS;
using UnityEngine;

namespace SolraDex
{
	[Serializable]
    public class ModLocalizationEntry : MonoBehaviour
    {
		public List<string> m_key;
		public List<string> m_value;
	}
}
