/*
 * Decides which game features are available for the content version the server reports.
 * SetContentsVersion stores that version, and IsOpenedContents compares it with each type's
 * minimum version in m_OpenVersions. Until SetContentsVersion is called the stored version is 0,
 * so every type reads as closed, because the lowest minimum is 1.0.
 */
using System.Collections.Generic;

namespace Utility
{
	// 콘텐츠 버전(서버의 ContentVersion)에 따라 열리는 콘텐츠.
	public static class GameContens
	{
		public enum EContensType
		{
			EC_Medicine,
			EC_ExpMedicine,
			EC_ExpandInventory,
			EC_QuestSystem,
			EC_TimeAttack,
			EC_Badge,
			EC_EvolutionPoint,
			EC_GuildBattle,
			EC_HeroSoulMaster,
			EC_Item_Transcendence,
			EC_SMCostume,
		}

		// 각 콘텐츠가 열리는 콘텐츠 버전.
		private static readonly Dictionary<EContensType, float> m_OpenVersions = new Dictionary<EContensType, float>
		{
			{ EContensType.EC_Medicine, 1.0f },
			{ EContensType.EC_ExpMedicine, 1.0f },
			{ EContensType.EC_ExpandInventory, 1.0f },
			{ EContensType.EC_QuestSystem, 1.0f },
			{ EContensType.EC_TimeAttack, 1.0f },
			{ EContensType.EC_Badge, 1.1f },
			{ EContensType.EC_EvolutionPoint, 1.1f },
			{ EContensType.EC_GuildBattle, 1.1f },
			{ EContensType.EC_HeroSoulMaster, 1.2f },
			{ EContensType.EC_Item_Transcendence, 1.2f },
			{ EContensType.EC_SMCostume, 1.2f },
		};

		private static float m_fContentsVersion;

		public static void SetContentsVersion(float fVersion)
		{
			m_fContentsVersion = fVersion;
		}

		public static bool IsOpenedContents(EContensType eType)
		{
			// The 0.0001 margin absorbs float rounding: a stored 1.0999999 still opens 1.1
			// content. Every enum member has an entry, so the lookup does not throw for any
			// defined value.
			return m_fContentsVersion + 0.0001f >= m_OpenVersions[eType];
		}
	}
}
