using System.Collections.Generic;
using UnityEngine;
using BepInEx;
using System.Reflection;
using Localization.Events;
using HarmonyLib;
using SolraDex;

namespace Obletix
{
    /// <summary>
    /// Adds the nine languages' texts to the game's text table on Start. A key already in the table
    /// takes the mod's text, so running Start twice is harmless.
    /// </summary>
    public class ModLocalizationReader : MonoBehaviour
    {
		public static readonly string a_credit = "Huge thanks to Sam Placeholder for help with localization code";

		public ModLocalizationEntry m_english;
		public ModLocalizationEntry m_russian;
		public ModLocalizationEntry m_chinese;
		public ModLocalizationEntry m_deutsch;
		public ModLocalizationEntry m_french;
		public ModLocalizationEntry m_japanese;
		public ModLocalizationEntry m_spanish;
		public ModLocalizationEntry m_italian;
		public ModLocalizationEntry m_portuguese;
		public ModLocalizationEntry m_exsecrabilis_eng;

		public void Start()
        {
			// Reads the private static table through reflection. This is outside the try, so if
			// the field is not found the cast of null passes and the first indexing throws.
			Dictionary<Localizer.Language, Dictionary<string, string>> m_localization = (Dictionary<Localizer.Language, Dictionary<string, string>>)typeof(Localizer).GetField("m_localization", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			// A missing language or an m_value shorter than m_key throws, and the empty catch then
			// silently skips every later entry and language.
			try
			{
				for (int i = 0; i < m_english.m_key.Count; i++)
				{
					m_localization[Localizer.Language.eng][m_english.m_key[i]] = m_english.m_value[i];
				}
				for (int i = 0; i < m_russian.m_key.Count; i++)
				{
					m_localization[Localizer.Language.rus][m_russian.m_key[i]] = m_russian.m_value[i];
				}
				for (int i = 0; i < m_chinese.m_key.Count; i++)
				{
					m_localization[Localizer.Language.chs][m_chinese.m_key[i]] = m_chinese.m_value[i];
				}
				for (int i = 0; i < m_deutsch.m_key.Count; i++)
				{
					m_localization[Localizer.Language.deu][m_deutsch.m_key[i]] = m_deutsch.m_value[i];
				}
				for (int i = 0; i < m_french.m_key.Count; i++)
				{
					m_localization[Localizer.Language.fra][m_french.m_key[i]] = m_french.m_value[i];
				}
				for (int i = 0; i < m_japanese.m_key.Count; i++)
				{
					m_localization[Localizer.Language.jp][m_japanese.m_key[i]] = m_japanese.m_value[i];
				}
				for (int i = 0; i < m_spanish.m_key.Count; i++)
				{
					m_localization[Localizer.Language.esp][m_spanish.m_key[i]] = m_spanish.m_value[i];
				}
				for (int i = 0; i < m_italian.m_key.Count; i++)
				{
					m_localization[Localizer.Language.ita][m_italian.m_key[i]] = m_italian.m_value[i];
				}
				for (int i = 0; i < m_portuguese.m_key.Count; i++)
				{
					m_localization[Localizer.Language.ptb][m_portuguese.m_key[i]] = m_portuguese.m_value[i];
				}
			}
			catch
			{
			}

		}

    }
}
