using UnityEngine;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Holds the asset list and a lazily created static instance. Each public entry point works on that
/// shared instance, and each setter writes into another manager's GetInst() or Instance. The loader
/// therefore has no parsed state of its own. Everything it produces lives in those managers.
/// </summary>
public class CsvManager
{
     // 유니티 에셧의 CSV 리스트
     public Object[] m_pCsvs;

     // 해당 CsvManager 클래스의 인스턴스 레퍼런스.
     private static CsvManager m_pInst;
     
     // 해당 CsvManager 클래스의 인스턴스의 레퍼런스를 가져온다.
     public static CsvManager GetInst()
     {
          // The instance is created on the first call and reused after that. Callers that fetch it
          // before and after Destroy get two different objects. The new one starts with m_pCsvs
          // unset, so the asset list must be assigned again before CsvFileRead.
          if (m_pInst == null)
          {
               m_pInst = new CsvManager();
          }
          return m_pInst;
     }
     
     // 싱글턴을 소멸시킨다.
     public void Destroy()
     {
          // Only the static reference is dropped. The data already pushed into the other managers
          // stays there, and the old instance keeps its m_pCsvs for anyone still holding it.
          m_pInst = null;
     }

	// 실제 CSV 파일 읽어오기
	public void CsvFileRead()
	{
		// Tables are processed strictly in this order. Nothing in this class makes one setter
		// depend on another's output. The order matters only because no setter catches exceptions:
		// a bad cell or missing asset stops the loop, and every table after it stays unloaded. A
		// table added here also needs a matching case label below and an asset with exactly this
		// name.
		string[] Files =
			{ "language_system"
			, "language_item"
			, "language_monster"
			, "global"
			, "maps"
			, "map_themas"
			, "map_stages"
			, "map_unlock_conditions"
			, "shelter_rooms"
			, "shelter_room_levels"
			, "shelter_room_slots"
			, "shelter_floors"
			, "shelter_floors_unlock_conditions"
			, "items"
			, "item_recipes"
			, "item_grades"
			, "item_suits"
			, "item_masks"
			, "item_bots"
			, "character_ability_cons"
			, "character_ability_dexs"
			, "character_ability_strs"
			, "character_ability_lucks"
			, "character_default_gens"
			, "character_mutation_gens"
			, "character_mutation_gachas"
			, "character_mutation_pollution_levels"
			, "character_citizen_gens"
			, "character_citizen_gachas"
			, "character_citizen_nameds"
			, "character_citizen_named_gachas"
			, "character_citizen_hp_plus_happiness"
			, "character_citizen_happiness_product"
			, "character_citizen_happiness_desire"
			, "character_mutation_cure_cnts"
			, "character_citizen_levels"
			, "character_citizen_rare_types"
			, "character_hairs"
			, "character_faces"
			, "character_first_names"
			, "character_last_names"
			, "buffs"
			, "buff_packs"
			, "monsters"
			, "missions"
			, "missions_open_condition"
			, "inventory_levels"
			, "missiles"
			, "packages"
			, "reward_packages"
			, "reward_gachas"
			, "product_cnts"
			, "market_sales"
			, "stage_monster_sets"
			, "guides"
			, "daily_rewards"
			, "occupations"
			, "pvp_rank_rewards"
			, "prepare_buffs"
			, "ingame_ad_boxs"
			, "guide_steps"
		};

		// One asset lookup and one setter call per name. With N names and M assets, the lookups
		// cost about N times M name comparisons in the worst case.
		for(int i = 0; i < Files.Length; i++)
		{
			// A missing name, or an asset of another type under that name, yields null here. The
			// setter then fails as soon as it reads csvFile.text, which ends the whole load.
			TextAsset pCsv = FindCsv(Files[i]);

			// The switch compares whole strings exactly, including case. A name in the list that
			// matches no label passes through without any setter being called.
			switch(Files[i])
			{
			// The three language tables all write into the same eight per-language dictionaries.
			// Their ids must therefore be unique across all three files, not just within one.
			case "language_system" : LanguageSystemSetting(pCsv); break;
			case "language_item" : LanguageItemSetting(pCsv); break;
			case "language_monster" : LanguageMonsterSetting(pCsv); break;
			// The global table fills a key/value map. It comes after the language tables but reads
			// nothing from them.
			case "global" : GlobalSetting(pCsv); break;
			// Maps, themas, shelter floors and missions each also fill a tutorial copy in
			// TutorialManager. Loading them therefore needs TutorialManager.Instance to be
			// available, not just the main managers.
			case "maps" : MapsSetting(pCsv); break;
			case "map_themas" : MapThemasSetting(pCsv); break;
			case "map_stages" : MapStagesSetting(pCsv); break;
			case "map_unlock_conditions" : MapUnlockConditionsSetting(pCsv); break;
			case "shelter_rooms" : ShelterRoomSetting(pCsv); break;
			case "shelter_room_levels" : ShelterRoomLevelsSetting(pCsv); break;
				case "shelter_room_slots" : ShelterRoomSlotsSetting(pCsv); break;
			case "shelter_floors" : ShelterDefaultFloorsSetting(pCsv); break;
			case "shelter_floors_unlock_conditions" : ShelterFloorsUnlockConditions(pCsv); break;
			case "items" : ItemsSetting(pCsv); break;
			case "item_recipes" : ItemRecipesSetting(pCsv); break;
			case "item_grades" : ItemGradeSetting(pCsv); break;
			case "item_suits" : ItemSuitsSetting(pCsv); break;
			case "item_masks" : ItemMasksSetting(pCsv); break;
			case "item_bots" : ItemBotsSetting(pCsv); break;
				case "character_ability_cons" : CharacterAbilityConSetting(pCsv); break;
					case "character_ability_dexs" : CharacterAbilityDexSetting(pCsv); break;
						case "character_ability_strs" : CharacterAbilityStrSetting(pCsv); break;
							case "character_ability_lucks" : CharacterAbilityLuckSetting(pCsv); break;
								case "character_default_gens" : CharacterDefaultGenSetting(pCsv); break;
									case "character_mutation_gens" : CharacterMutationGenSetting(pCsv); break;
										case "character_mutation_gachas" : CharacterMutationGachaSetting(pCsv); break;
											case "character_mutation_pollution_levels" : CharacterMutationPollutionLevelSetting(pCsv); break;
												case "character_citizen_gens" : CharacterCitizenGenSetting(pCsv); break;
													case "character_citizen_gachas" : CharacterCitizenGachaSetting(pCsv); break;
														case "character_citizen_nameds" : CharacterCitizenNamedSetting(pCsv); break;
															case "character_citizen_named_gachas" : CharacterCitizenNamedGachaSetting(pCsv); break;
																case "character_citizen_hp_plus_happiness" : CharacterCitizenHpPlusHappinessSetting(pCsv); break;
						case "character_citizen_happiness_product" : CharacterCitizenHappinessCreateSetting(pCsv); break;
						case "character_citizen_happiness_desire" : CharacterCitizenHappinessDesireSetting(pCsv); break;
																		case "character_mutation_cure_cnts" : CharacterMutationCureSetting(pCsv); break;
																			case "character_citizen_levels" : CharacterCitizenLevelSetting(pCsv); break;
																				case "character_citizen_rare_types" : CharacterCitizenRareTypeSetting(pCsv); break;
																					case "character_hairs" : CharacterHairsSetting(pCsv); break;
																						case "character_faces" : CharacterFacesSetting(pCsv); break;
																							case "character_first_names" : CharacterFirstNamesListSetting(pCsv); break;
																								case "character_last_names" : CharacterLastNamesListSetting(pCsv); break;
			case "buffs" : BuffSetting(pCsv); break;
			case "buff_packs" : BuffPackSetting(pCsv); break;
			case "monsters" : MonsterSetting(pCsv); break;
			case "missions" : MissionSetting(pCsv); break;
			case "missions_open_condition" : MissionOpenConditionSetting(pCsv); break;
			case "inventory_levels" : InventorySetting(pCsv); break;
			case "missiles" : MissileSetting(pCsv); break;
			case "reward_packages" : RewardPackageSetting(pCsv); break;
			case "reward_gachas" : RewardGachaSetting(pCsv); break;
			case "product_cnts" : ProductionSetting(pCsv); break;
			case "market_sales" : MarketSaleSetting(pCsv); break;
			case "stage_monster_sets" : MonsterSetSetting(pCsv); break;
			case "guides" : GuideSetting(pCsv); break;
			case "daily_rewards" : DailyRewardSetting(pCsv); break;
			case "occupations" : OccupationSetting(pCsv); break;
			case "pvp_rank_rewards" : PvPRankRewardsSetting(pCsv); break;
			case "prepare_buffs" : PrepareBuffSetting(pCsv); break;
			case "ingame_ad_boxs" : InGameAdBoxSetting(pCsv); break;
			case "guide_steps" : GuideStepSetting(pCsv); break;
			}
		}
	}

	/// <summary>
	/// Linear search of the inspector-assigned assets by their Unity object name. A name that
	/// occurs twice resolves to the earliest one in the array.
	/// </summary>
	private TextAsset FindCsv(string name)
	{
		// m_pCsvs must be assigned before any load. Its Length is read without a check, so a null
		// array throws here on the first table.
		for(int i = 0; i < m_pCsvs.Length; i++)
		{
			// string.Equals is an ordinal, case-sensitive comparison. "Items" would therefore not
			// match "items".
			if (m_pCsvs[i].name.Equals(name))
			{
				// The as-cast returns null instead of throwing when the matched object is not a
				// TextAsset.
				return m_pCsvs[i] as TextAsset;
			}
		}
        
		// Reached only when no asset carries the name. The caller receives null and does no check
		// of its own.
		return null;
	}

	/// <summary>
	/// Adds one entry per row to each of eight language dictionaries, all keyed by the row's id
	/// string. Unlike every other setter, nothing is cleared first. A second CsvFileRead on the
	/// same LanguageManager would re-add the same ids.
	/// </summary>
	private void LanguageSystemSetting(TextAsset csvFile)
	{
		// "\n"[0] is the char '\n', so this splits exactly like the new char[]{'\n'} form used by
		// the other setters. A file saved with CRLF endings keeps a '\r' at the end of each line's
		// last cell.
		string[] field_arr = csvFile.text.Split("\n"[0]);
		// The header row becomes a map from column name to index. Every name looked up below
		// ("id", "korean", "english" and so on) must appear in it, or the dictionary indexer
		// throws KeyNotFoundException.
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		
		// Row 0 is the header, so data starts at index 1. A file with only a header adds nothing.
		for (int i = 1; i < field_arr.Length; i++)
		{
			// Cells are split on ';' with no quoting support. A translation that contains a
			// semicolon shifts every later cell by one column.
			string[] data_arr = field_arr[i].Split(";"[0]);
			
			// A row whose first cell is empty is skipped. This covers blank lines and the empty
			// piece after the file's final newline. The test reads the first column, not the "id"
			// column.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
			   continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			// The id stays a string here, unlike the numeric ids in the other tables. "001" and
			// "1" are therefore different keys.
			string id = data_arr[field_line["id"]];

			// Dictionary.Add throws ArgumentException on a repeated key. A duplicate id in any of
			// the three language files stops the load at that row. The dictionaries added to
			// before it keep the new entry; the ones after it do not.
			LanguageManager.GetInst().m_dKorean.Add(id, data_arr[field_line["korean"]]);
			LanguageManager.GetInst().m_dEnglish.Add(id, data_arr[field_line["english"]]);
			LanguageManager.GetInst().m_dGerman.Add(id, data_arr[field_line["german"]]);
			LanguageManager.GetInst().m_dTurkish.Add(id, data_arr[field_line["turkish"]]);
			LanguageManager.GetInst().m_dPortuguese.Add(id, data_arr[field_line["portuguese"]]);
			LanguageManager.GetInst().m_dSpanish.Add(id, data_arr[field_line["spanish"]]);
			LanguageManager.GetInst().m_dRussian.Add(id, data_arr[field_line["russian"]]);
			LanguageManager.GetInst().m_dFrench.Add(id, data_arr[field_line["french"]]);
		}
	}

	/// <summary>
	/// Same parsing as the system language table, into the same dictionaries. Its ids must not
	/// collide with any system or monster language id.
	/// </summary>
	private void LanguageItemSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split("\n"[0]);
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);

		for (int i = 1; i < field_arr.Length; i++)
		{
			string[] data_arr = field_arr[i].Split(";"[0]);

			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			// The lookup depends on the item language file's own header, so its column order may
			// differ from the system file's.
			string id = data_arr[field_line["id"]];

			LanguageManager.GetInst().m_dKorean.Add(id, data_arr[field_line["korean"]]);
			LanguageManager.GetInst().m_dEnglish.Add(id, data_arr[field_line["english"]]);
			LanguageManager.GetInst().m_dGerman.Add(id, data_arr[field_line["german"]]);
			LanguageManager.GetInst().m_dTurkish.Add(id, data_arr[field_line["turkish"]]);
			LanguageManager.GetInst().m_dPortuguese.Add(id, data_arr[field_line["portuguese"]]);
			LanguageManager.GetInst().m_dSpanish.Add(id, data_arr[field_line["spanish"]]);
			LanguageManager.GetInst().m_dRussian.Add(id, data_arr[field_line["russian"]]);
			LanguageManager.GetInst().m_dFrench.Add(id, data_arr[field_line["french"]]);
		}
	}

	/// <summary>
	/// The third writer into the shared language dictionaries. Because it runs after the system and
	/// item tables, a duplicate id here fails with those tables already loaded.
	/// </summary>
	private void LanguageMonsterSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split("\n"[0]);
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);

		for (int i = 1; i < field_arr.Length; i++)
		{
			string[] data_arr = field_arr[i].Split(";"[0]);

			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			string id = data_arr[field_line["id"]];

			LanguageManager.GetInst().m_dKorean.Add(id, data_arr[field_line["korean"]]);
			LanguageManager.GetInst().m_dEnglish.Add(id, data_arr[field_line["english"]]);
			LanguageManager.GetInst().m_dGerman.Add(id, data_arr[field_line["german"]]);
			LanguageManager.GetInst().m_dTurkish.Add(id, data_arr[field_line["turkish"]]);
			LanguageManager.GetInst().m_dPortuguese.Add(id, data_arr[field_line["portuguese"]]);
			LanguageManager.GetInst().m_dSpanish.Add(id, data_arr[field_line["spanish"]]);
			LanguageManager.GetInst().m_dRussian.Add(id, data_arr[field_line["russian"]]);
			LanguageManager.GetInst().m_dFrench.Add(id, data_arr[field_line["french"]]);
		}
	}

	/// <summary>
	/// Builds a flat string-to-string map from the key and value columns. The id column is present
	/// but not read, so uniqueness is required only on "key".
	/// </summary>
	private void GlobalSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);           // "id;key;value"
		
		// 글로벌 매니저 초기화
		GlobalManager.GetInst().m_dGlobalMap.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			// 해당 인덱스 가져오기
			string name = data_arr[field_line["key"]];
			// Both name and value stay raw strings. Consumers of m_dGlobalMap do their own
			// conversion. A CRLF file leaves '\r' on the value when it is the last column.
			string text = data_arr[field_line["value"]];

			// Add throws on a repeated key, so two rows with the same key stop the load. The map
			// was cleared above, so reloading does not hit this for keys from an earlier load.
			GlobalManager.GetInst().m_dGlobalMap.Add(name, text);
		}
	}

	/// <summary>
	/// Parses the map table twice with identical field handling. The first pass fills MapManager
	/// and the second fills the tutorial list, so each list gets its own separately built MapData
	/// per row. Each pass reads more columns than the header note lists, and all of them must exist
	/// in the header.
	/// </summary>
	private void MapsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;nextId;name;themaId;isActive;level;stage;unlockConditionId
		
		// 맵 데이타를 초기화시킨다.
		MapManager.GetInst().m_lMapDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			// A fresh MapData per row. The constructor's defaults cover only the members not
			// assigned below.
			MapManager.MapData data = new MapManager.MapData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iNextId = int.Parse(data_arr[field_line["nextId"]]);
			data.m_strName = data_arr[field_line["name"]];
			data.m_iThemaId = int.Parse(data_arr[field_line["themaId"]]);
			// Only the exact value 1 counts as true. A cell of 2 or -1 gives false, while a
			// non-numeric cell throws.
			data.m_isActive = (int.Parse(data_arr[field_line["isActive"]]) == 1) ? true : false;
			// The three challenge columns become int arrays through the shared helper, and the
			// text format they need is the helper's.
			data.m_aChallengeRecordData = SubUtill.GetIntOneArrayStr(data_arr[field_line["challengeRecord"]]);
			data.m_aChallengeJob = SubUtill.GetIntOneArrayStr(data_arr[field_line["challengeJob"]]);
			data.m_aChallengeLockPrepareBuff = SubUtill.GetIntOneArrayStr(data_arr[field_line["challengeLockPrepareBuff"]]);
			data.m_iChallengeMask = int.Parse(data_arr[field_line["challengeMask"]]);
			data.m_iChallengeSuit = int.Parse(data_arr[field_line["challengeSuit"]]);
			data.m_iChallengeBot = int.Parse(data_arr[field_line["challengeBot"]]);
			
			// 세팅
			data.m_iNowChallengeRecord = 0;
			data.m_iNowStar = 0;
			
			data.m_iLevel = int.Parse(data_arr[field_line["level"]]);
			data.m_aStageData = SubUtill.GetIntOneArrayStr(data_arr[field_line["stage"]]);
			// Every map starts locked and uncleared no matter what the file says. m_isDefault,
			// read just below from isDefaultUnlock, is the table's own flag for default unlocking.
			data.m_isLock = true;
			data.m_isClear = false;
			
			data.m_aUnlockCondition = SubUtill.GetIntOneArrayStr(data_arr[field_line["unlockConditionId"]]);
			data.m_iUnlockGold = int.Parse(data_arr[field_line["unlockGold"]]);
			data.m_isDefault = (int.Parse(data_arr[field_line["isDefaultUnlock"]]) == 1) ? true : false;
			data.m_iAdBoxRate = int.Parse(data_arr[field_line["adBoxRate"]]);
			// Rate tables come in as two-dimensional int arrays with 2 passed as the width. The
			// same width is used for the first and second clear item tables below.
			data.m_aAdBoxSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["adBoxSetRate"]], 2);
			data.m_iBossRate = int.Parse(data_arr[field_line["bossMonsterRate"]]);
			data.m_iBossId = int.Parse(data_arr[field_line["bossMonsterId"]]);
			data.m_iBossClearGachaId = int.Parse(data_arr[field_line["bossClearGachaId"]]);
			data.m_aFirstClearItemCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["firstClearItemCountRate"]], 2);
			data.m_aFirstClearItemSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["firstClearItemSetRate"]], 2);
			data.m_aSecondClearItemCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["secondClearItemCountRate"]], 2);
			data.m_aSecondClearItemSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["secondClearItemSetRate"]], 2);
			
			// Rows are appended in file order. Any later lookup by position depends on that order,
			// while a lookup by m_iId does not.
			MapManager.GetInst().m_lMapDataList.Add(data);
		}
		
		// -------------------------------------------
		
		// 튜토 맵 데이타를 초기화시킨다.
		TutorialManager.Instance.m_lTutoMapData.Clear();
		
		// The second pass reparses the same split lines rather than copying the first list.
		// Tutorial entries are therefore distinct objects from the main entries, even though they
		// start with identical values.
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			// Built independently of the first pass. A change to one list's entries made elsewhere
			// does not rely on the other list sharing objects.
			MapManager.MapData data = new MapManager.MapData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iNextId = int.Parse(data_arr[field_line["nextId"]]);
			data.m_strName = data_arr[field_line["name"]];
			data.m_iThemaId = int.Parse(data_arr[field_line["themaId"]]);
			data.m_isActive = (int.Parse(data_arr[field_line["isActive"]]) == 1) ? true : false;
			data.m_aChallengeRecordData = SubUtill.GetIntOneArrayStr(data_arr[field_line["challengeRecord"]]);
			data.m_aChallengeJob = SubUtill.GetIntOneArrayStr(data_arr[field_line["challengeJob"]]);
			data.m_aChallengeLockPrepareBuff = SubUtill.GetIntOneArrayStr(data_arr[field_line["challengeLockPrepareBuff"]]);
			data.m_iChallengeMask = int.Parse(data_arr[field_line["challengeMask"]]);
			data.m_iChallengeSuit = int.Parse(data_arr[field_line["challengeSuit"]]);
			data.m_iChallengeBot = int.Parse(data_arr[field_line["challengeBot"]]);
			
			// 세팅
			data.m_iNowChallengeRecord = 0;
			data.m_iNowStar = 0;
			
			data.m_iLevel = int.Parse(data_arr[field_line["level"]]);
			data.m_aStageData = SubUtill.GetIntOneArrayStr(data_arr[field_line["stage"]]);
			data.m_isLock = true;
			data.m_isClear = false;
			
			data.m_aUnlockCondition = SubUtill.GetIntOneArrayStr(data_arr[field_line["unlockConditionId"]]);
			data.m_iUnlockGold = int.Parse(data_arr[field_line["unlockGold"]]);
			data.m_isDefault = (int.Parse(data_arr[field_line["isDefaultUnlock"]]) == 1) ? true : false;
			data.m_iAdBoxRate = int.Parse(data_arr[field_line["adBoxRate"]]);
			data.m_aAdBoxSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["adBoxSetRate"]], 2);
			data.m_iBossRate = int.Parse(data_arr[field_line["bossMonsterRate"]]);
			data.m_iBossId = int.Parse(data_arr[field_line["bossMonsterId"]]);
			data.m_iBossClearGachaId = int.Parse(data_arr[field_line["bossClearGachaId"]]);
			data.m_aFirstClearItemCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["firstClearItemCountRate"]], 2);
			data.m_aFirstClearItemSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["firstClearItemSetRate"]], 2);
			data.m_aSecondClearItemCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["secondClearItemCountRate"]], 2);
			data.m_aSecondClearItemSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["secondClearItemSetRate"]], 2);
			
			// The tutorial list receives exactly the rows the main list did, in the same order,
			// since both passes apply the same skip rule to the same lines.
			TutorialManager.Instance.m_lTutoMapData.Add(data);
		}
	}

	/// <summary>
	/// Parses map themes twice, once for MapManager and once for the tutorial list. Each theme
	/// carries its own list of challenge rewards built from one packed column.
	/// </summary>
	private void MapThemasSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;name;itemBoxIds;buffBoxIds;isClear;eventDelayTime;challengeReward;jobs;damageValue;fuel;gold;rivavalRuby
		
		// 테마 데이타 초기화
		MapManager.GetInst().m_lThemaDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MapManager.ThemaData data = new MapManager.ThemaData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strName = data_arr[field_line["name"]];
			data.m_aItemBoxIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemBoxIds"]]);
			data.m_aBuffBoxIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["buffBoxIds"]]);
			// The theme starts uncleared, and the exploration runtime fields below (character
			// serial, state and the four timestamps) all start at zero. None of them come from the
			// file.
			data.m_isClear = false;
			data.m_aAEJobIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["jobs"]]);
			data.m_iAEEventDelayTs = int.Parse(data_arr[field_line["eventDelayTime"]]);
			data.m_iAEDamageValue = int.Parse(data_arr[field_line["damageValue"]]);
			data.m_iAEFuel = int.Parse(data_arr[field_line["fuel"]]);
			data.m_iAEGold = int.Parse(data_arr[field_line["gold"]]);
			// The header spells this column "rivavalRuby", so the lookup must keep that exact
			// spelling to find it.
			data.m_iAERevivalRuby = int.Parse(data_arr[field_line["rivavalRuby"]]);
			data.m_iAECharacterSrl = 0;
			data.m_iAECharacterState = 0;
			data.m_iAEStartTs = 0;
			data.m_iAERefreshTs = 0;
			data.m_iAERetrunCompleteTs = 0;
			data.m_iAETotalExploreTs = 0;
			
			// 챌린지 보상 가져오기
			data.m_lChallengeRewardData = new List<MapManager.ChallengeRewardData>();
			// The challengeReward cell becomes a two-dimensional int array with 5 passed as the
			// width. The loop below reads columns 0 to 4 of each row. For example, a result with 3
			// rows produces 3 reward entries.
			int[,] tmp_arr = SubUtill.GetIntTwoArrayStr(data_arr[field_line["challengeReward"]], 5);
			// GetLength(0) is the number of reward rows. An empty result gives zero iterations,
			// and the theme then keeps an empty, non-null list.
			for(int j = 0; j < tmp_arr.GetLength(0); j++)
			{
				MapManager.ChallengeRewardData tmp_data = new MapManager.ChallengeRewardData();
				
				// Fixed column meaning per row: 0 id, 1 star, 2 reward type, 3 reward ref id, 4
				// reward ref. A row of {7, 3, 2, 15, 100} gives id 7, star 3, type 2, ref id 15
				// and ref 100.
				tmp_data.m_iId = tmp_arr[j, 0];
				tmp_data.m_iStar = tmp_arr[j, 1];
				tmp_data.m_iRewardType = tmp_arr[j, 2];
				tmp_data.m_iRewardRefId = tmp_arr[j, 3];
				tmp_data.m_iRewardRef = tmp_arr[j, 4];
				// Claimed status is player state and always starts false. Every reward entry is
				// created unclaimed on each load.
				tmp_data.m_isGet = false;
				
				data.m_lChallengeRewardData.Add(tmp_data);
			}
			
			MapManager.GetInst().m_lThemaDataList.Add(data);
		}
		
		// -------------------------------------
		
		// 튜토 테마 데이타 초기화
		TutorialManager.Instance.m_lTutoThemaData.Clear();
		
		// The tutorial pass repeats the whole theme parse. That includes building a new reward
		// list per theme, so tutorial and main themes never share a reward list.
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MapManager.ThemaData data = new MapManager.ThemaData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strName = data_arr[field_line["name"]];
			data.m_aItemBoxIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemBoxIds"]]);
			data.m_aBuffBoxIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["buffBoxIds"]]);
			data.m_isClear = false;
			data.m_aAEJobIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["jobs"]]);
			data.m_iAEEventDelayTs = int.Parse(data_arr[field_line["eventDelayTime"]]);
			data.m_iAEDamageValue = int.Parse(data_arr[field_line["damageValue"]]);
			data.m_iAEFuel = int.Parse(data_arr[field_line["fuel"]]);
			data.m_iAEGold = int.Parse(data_arr[field_line["gold"]]);
			data.m_iAERevivalRuby = int.Parse(data_arr[field_line["rivavalRuby"]]);
			data.m_iAECharacterSrl = 0;
			data.m_iAECharacterState = 0;
			data.m_iAEStartTs = 0;
			data.m_iAERefreshTs = 0;
			data.m_iAERetrunCompleteTs = 0;
			data.m_iAETotalExploreTs = 0;
			
			// 챌린지 보상 가져오기
			data.m_lChallengeRewardData = new List<MapManager.ChallengeRewardData>();
			// Same packing as in the main pass. A change to the reward row layout must be made in
			// both loops.
			int[,] tmp_arr = SubUtill.GetIntTwoArrayStr(data_arr[field_line["challengeReward"]], 5);
			for(int j = 0; j < tmp_arr.GetLength(0); j++)
			{
				MapManager.ChallengeRewardData tmp_data = new MapManager.ChallengeRewardData();
				
				tmp_data.m_iId = tmp_arr[j, 0];
				tmp_data.m_iStar = tmp_arr[j, 1];
				tmp_data.m_iRewardType = tmp_arr[j, 2];
				tmp_data.m_iRewardRefId = tmp_arr[j, 3];
				tmp_data.m_iRewardRef = tmp_arr[j, 4];
				tmp_data.m_isGet = false;
				
				data.m_lChallengeRewardData.Add(tmp_data);
			}
			
			TutorialManager.Instance.m_lTutoThemaData.Add(data);
		}
	}

	/// <summary>
	/// Builds one StageData per row from many rate tables and numeric settings. Several values are
	/// floats and are parsed with the invariant culture so decimal points read the same on every
	/// device locale.
	/// </summary>
	private void MapStagesSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;sizeX;sizeY;monsterSetRate;monsterItemCountRate;monsterItemSetRate;buffBoxCnt;boxBuffCountRate;boxBuffSetRate;buffCountRate;buffSetRate;itemBoxCnt;boxItemCountRate;boxItemSetRate;citizenCountRate;citizenSetRate;citizenDefaultSet;mutationCountRate;mutationSetRate;mutationDefaultSet;isGoldRate;minGold;maxGold;isRubyRate;minRuby;maxRuby;mapPieces;sufferDamageTime;sufferDamage;rescueExp;boxExp;buffBoxOpenTime;itemBoxOpenTime;rescueTime;revivalRuby
		
		// 해당 데이타 초기화
		StageManager.GetInst().m_lStageDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			StageManager.StageData data = new StageManager.StageData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iSizeX = int.Parse(data_arr[field_line["sizeX"]]);
			data.m_iSizeY = int.Parse(data_arr[field_line["sizeY"]]);
			// Each of the count and set rate columns is parsed into a two-dimensional int array
			// with 2 passed as the width. The meaning of the two columns is left to StageManager's
			// consumers.
			data.m_aMonsterSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["monsterSetRate"]], 2);
			data.m_aMonsterItemCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["monsterItemCountRate"]], 2);
			data.m_aMonsterItemSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["monsterItemSetRate"]], 2);
			data.m_iBuffBoxCnt = int.Parse(data_arr[field_line["buffBoxCnt"]]);
			data.m_aBoxBuffCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["boxBuffCountRate"]], 2);
			data.m_aBoxBuffSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["boxBuffSetRate"]], 2);
			data.m_aBuffCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["buffCountRate"]], 2);
			data.m_aBuffSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["buffSetRate"]], 2);
			data.m_iItemBoxCnt = int.Parse(data_arr[field_line["itemBoxCnt"]]);
			data.m_aBoxItemCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["boxItemCountRate"]], 2);
			data.m_aBoxItemSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["boxItemSetRate"]], 2);
			data.m_aCitizenCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["citizenCountRate"]], 2);
			data.m_aCitizenSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["citizenSetRate"]], 2);
			data.m_aCitizenDefault = SubUtill.GetIntTwoArrayStr(data_arr[field_line["citizenDefaultSet"]], 2);
			data.m_aMutationCntRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["mutationCountRate"]], 2);
			data.m_aMutationSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["mutationSetRate"]], 2);
			data.m_aMutationDefault = SubUtill.GetIntTwoArrayStr(data_arr[field_line["mutationDefaultSet"]], 2);
			// The gold rate column is named "isGoldRate" but parsed as an integer, so the cell
			// must be a whole number, not true/false.
			data.m_iGoldRate = int.Parse(data_arr[field_line["isGoldRate"]]);
			data.m_iMinGold = int.Parse(data_arr[field_line["minGold"]]);
			data.m_iMaxGold = int.Parse(data_arr[field_line["maxGold"]]);
			// Ruby rate is parsed as float while gold rate is int. The column must hold a number
			// that float.Parse accepts under the invariant culture, with a dot as decimal separator.
			data.m_fRubyRate = float.Parse(data_arr[field_line["isRubyRate"]], CultureInfo.InvariantCulture);
			data.m_iMinRuby = int.Parse(data_arr[field_line["minRuby"]]);
			data.m_iMaxRuby = int.Parse(data_arr[field_line["maxRuby"]]);
			data.m_aMapPieces = SubUtill.GetIntOneArrayStr(data_arr[field_line["mapPieces"]]);
			// The timing and damage values are floats in invariant culture, so "1.5" reads as 1.5
			// even where the device uses a comma as decimal separator. A cell written "1,5" fails.
			data.m_fSufferDamageTime = float.Parse(data_arr[field_line["sufferDamageTime"]], CultureInfo.InvariantCulture);
			data.m_fSufferDamage = float.Parse(data_arr[field_line["sufferDamage"]], CultureInfo.InvariantCulture);
			data.m_iRescueExp = int.Parse(data_arr[field_line["rescueExp"]]);
			data.m_iBoxExp = int.Parse(data_arr[field_line["boxExp"]]);
			data.m_fBuffBoxOpenTime = float.Parse(data_arr[field_line["buffBoxOpenTime"]], CultureInfo.InvariantCulture);
			data.m_fItemBoxOpenTime = float.Parse(data_arr[field_line["itemBoxOpenTime"]], CultureInfo.InvariantCulture);
			data.m_fRescueTime = float.Parse(data_arr[field_line["rescueTime"]], CultureInfo.InvariantCulture);
			data.m_iRevivalRuby = int.Parse(data_arr[field_line["revivalRuby"]]);
			
			StageManager.GetInst().m_lStageDataList.Add(data);
		}
	}

	/// <summary>
	/// One UnlockConditionData per row: an id, a type and two integer references. Maps point at
	/// these ids from their unlockConditionId arrays.
	/// </summary>
	private void MapUnlockConditionsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;refId;ref
		
		// 해당 데이타 초기화
		MapManager.GetInst().m_lUnlockConditionDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MapManager.UnlockConditionData data = new MapManager.UnlockConditionData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iType = int.Parse(data_arr[field_line["type"]]);
			data.m_iRefId = int.Parse(data_arr[field_line["refId"]]);
			data.m_iRef = int.Parse(data_arr[field_line["ref"]]);
			
			MapManager.GetInst().m_lUnlockConditionDataList.Add(data);
		}
	}

	/// <summary>
	/// One RoomsData per shelter room type. Every column is an integer, so an empty cell in any of
	/// them throws FormatException and stops the load.
	/// </summary>
	private void ShelterRoomSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;typeKind;relationJobId;plusHappiness;relationAbilityType;plusExp
		
		// 해당 데이타 초기화
		RoomManager.GetInst().m_lRoomsData.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.RoomsData data = new RoomManager.RoomsData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iType = int.Parse(data_arr[field_line["type"]]);
			data.m_iTypeKind = int.Parse(data_arr[field_line["typeKind"]]);
			data.m_iRelationJobId = int.Parse(data_arr[field_line["relationJobId"]]);
			data.m_iPlusHappiness = int.Parse(data_arr[field_line["plusHappiness"]]);
			data.m_iRelationAbilityType = int.Parse(data_arr[field_line["relationAbilityType"]]);
			data.m_iPlusExp = int.Parse(data_arr[field_line["plusExp"]]);
			
			// 데이타 집어 넣기..
			RoomManager.GetInst().m_lRoomsData.Add(data);
		}
	}
	
	/// <summary>
	/// Groups room levels by shelterRoomId into a dictionary of lists. Rows for one room need not
	/// be adjacent: rows (room 1, level 1), (room 2, level 1), (room 1, level 2) give {1: [level 1,
	/// level 2], 2: [level 1]}. Each list keeps file order, not level order.
	/// </summary>
	private void ShelterRoomLevelsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// shelterRoomId;level;slots;productGold;plusHappiness;plusMaxInsideCharacterCnt;upgradeGold

		// 해당 데이타 초기화
		RoomManager.GetInst().m_dRoomLevelData.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.RoomLevelData data = new RoomManager.RoomLevelData();
			
			// 해당 인덱스 가져오기
			int shelterRoomId = int.Parse(data_arr[field_line["shelterRoomId"]]);
			data.m_iLevel = int.Parse(data_arr[field_line["level"]]);
			data.m_aSlot = SubUtill.GetIntOneArrayStr(data_arr[field_line["slots"]]);
			data.m_iCreateGold = int.Parse(data_arr[field_line["productGold"]]);
			data.m_iPlusHappiness = int.Parse(data_arr[field_line["plusHappiness"]]);
			data.m_iPlusCitizenLive = int.Parse(data_arr[field_line["plusMaxInsideCharacterCnt"]]);
			data.m_iUpgradeGold = int.Parse(data_arr[field_line["upgradeGold"]]);
			// hp and skinName are read although the header note does not list them. The header
			// line must contain both names.
			data.m_iHp = int.Parse(data_arr[field_line["hp"]]);
			data.m_strSkinName = data_arr[field_line["skinName"]];
			
			// 데이타 집어 넣기..
			if (RoomManager.GetInst().m_dRoomLevelData.ContainsKey(shelterRoomId))
			{
				// An existing list for this room is extended in place.
				RoomManager.GetInst().m_dRoomLevelData[shelterRoomId].Add(data);				
			}
			else
			{
				// The first row seen for a room creates its list. Clearing the dictionary above
				// ensures lists from an earlier load are not extended.
				List<RoomManager.RoomLevelData> list = new List<RoomManager.RoomLevelData>();
				list.Add(data);
				RoomManager.GetInst().m_dRoomLevelData.Add(shelterRoomId, list);				
			}
		}
	}

	/// <summary>
	/// Same grouping as room levels, keyed by shelterRoomId, with slot rows in file order inside
	/// each list.
	/// </summary>
	private void ShelterRoomSlotsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// shelterRoomId;slot;position(x,y);animationType;direction

		// 해당 데이타 초기화
		RoomManager.GetInst().m_dRoomSlotData.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.RoomSlotData data = new RoomManager.RoomSlotData();
			
			// 해당 인덱스 가져오기
			int shelterRoomId = int.Parse(data_arr[field_line["shelterRoomId"]]);
			data.m_iSlot = int.Parse(data_arr[field_line["slot"]]);
			// The position column is read as a float array through the helper, matching the header
			// note's "position(x,y)". The dictionary lookup uses "position", so the header must
			// name the column exactly that.
			data.m_aPosition = SubUtill.GetFloatOneArrayStr(data_arr[field_line["position"]]);
			data.m_iAnimationtype = int.Parse(data_arr[field_line["animationType"]]);
			data.m_iDirection = int.Parse(data_arr[field_line["direction"]]);
			
			// 데이타 집어 넣기..
			if (RoomManager.GetInst().m_dRoomSlotData.ContainsKey(shelterRoomId))
			{
				RoomManager.GetInst().m_dRoomSlotData[shelterRoomId].Add(data);
			}
			else
			{
				List<RoomManager.RoomSlotData> list = new List<RoomManager.RoomSlotData>();
				list.Add(data);
				RoomManager.GetInst().m_dRoomSlotData.Add(shelterRoomId, list);
			}
		}
	}

	/// <summary>
	/// Builds the shelter floor layout three times from the same lines: into the live floor list,
	/// into an untouched reference list, and into the tutorial list.
	/// </summary>
	private void ShelterDefaultFloorsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;floor;shelterRoomId;unlockGold;unlockConditionIds

		// 해당 데이타 초기화
		RoomManager.GetInst().m_lRoomFloorData.Clear();
		// Both lists are emptied together so they stay the same length and order after a reload.
		RoomManager.GetInst().m_lOriginalRoomFloorData.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.RoomFloorData data = new RoomManager.RoomFloorData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iNowFloor = int.Parse(data_arr[field_line["floor"]]);
			data.m_iShelterRoomId = int.Parse(data_arr[field_line["shelterRoomId"]]);
			data.m_iUnlockGold = int.Parse(data_arr[field_line["unlockGold"]]);
			data.m_aUnlockConditionId = SubUtill.GetIntOneArrayStr(data_arr[field_line["unlockConditionIds"]]);
			// Each floor starts at level 1 and locked. The file supplies only the room, the unlock
			// cost and the unlock condition ids.
			data.m_iLevel = 1;
			data.m_isLock = true;
			// Each floor gets its own empty worker dictionary. Without it, code that adds workers
			// would find no dictionary to add to.
			data.m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>();
			
			RoomManager.GetInst().m_lRoomFloorData.Add(data);
			// The same row value is added to the live list and the reference list right after each
			// other, so both lists have identical length and order.
			RoomManager.GetInst().m_lOriginalRoomFloorData.Add(data);
		}
		
		// -------------------------------------
		
		// 튜토 룸 데이타 초기화
		TutorialManager.Instance.m_lTutoRoomFloorData.Clear();
		
		// The tutorial pass builds fresh floor objects and fresh worker dictionaries. Tutorial
		// floors never share a slot dictionary with the main floors.
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.RoomFloorData data = new RoomManager.RoomFloorData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iNowFloor = int.Parse(data_arr[field_line["floor"]]);
			data.m_iShelterRoomId = int.Parse(data_arr[field_line["shelterRoomId"]]);
			data.m_iUnlockGold = int.Parse(data_arr[field_line["unlockGold"]]);
			data.m_aUnlockConditionId = SubUtill.GetIntOneArrayStr(data_arr[field_line["unlockConditionIds"]]);
			data.m_iLevel = 1;
			data.m_isLock = true;
			data.m_dWorkSlotList = new Dictionary<int, CharacterManager.CharacterOwn>();
			
			TutorialManager.Instance.m_lTutoRoomFloorData.Add(data);
		}
	}

	/// <summary>
	/// Same id/type/refId/ref shape as the map unlock conditions, but stored in RoomManager for
	/// floors.
	/// </summary>
	private void ShelterFloorsUnlockConditions(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;refId;ref
		
		// 해당 데이타 초기화
		RoomManager.GetInst().m_lFloorUnlockConditionData.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.FloorUnlockCondition data = new RoomManager.FloorUnlockCondition();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iType = int.Parse(data_arr[field_line["type"]]);
			data.m_iRefId = int.Parse(data_arr[field_line["refId"]]);
			data.m_iRef = int.Parse(data_arr[field_line["ref"]]);
			
			RoomManager.GetInst().m_lFloorUnlockConditionData.Add(data);
		}
	}

	/// <summary>
	/// One ItemData per row. Flag columns use 1 for true and every other integer for false. The
	/// rate tables are two-dimensional int arrays.
	/// </summary>
	private void ItemsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;grade;gradeLevel;useGrade;resName;isSell;decomposeCountRate;decomposeItemRate;isCollectionShow;isPillage
		
		// 아이템 데이타 초기화
		ItemManager.GetInst().m_lItemDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			ItemManager.ItemData data = new ItemManager.ItemData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iType = int.Parse(data_arr[field_line["type"]]);
			data.m_iGrade = int.Parse(data_arr[field_line["grade"]]);
			data.m_iGradeLevel = int.Parse(data_arr[field_line["gradeLevel"]]);
			data.m_iUseGrade = int.Parse(data_arr[field_line["useGrade"]]);
			data.m_strResName = data_arr[field_line["resName"]];
			// Only 1 counts as sellable; 0 or any other number gives false.
			data.m_isSell = (int.Parse(data_arr[field_line["isSell"]]) == 1) ? true : false;
			data.m_aDecomposeCountRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["decomposeCountRate"]], 2);
			data.m_aDecomposeItemRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["decomposeItemRate"]], 2);
			data.m_isCollectionShow = (int.Parse(data_arr[field_line["isCollectionShow"]]) == 1) ? true : false;
			// Collection status is player state and always starts false; isCollectionShow above is
			// the table's visibility flag.
			data.m_isCollect = false;
			data.m_isPillage = (int.Parse(data_arr[field_line["isPillage"]]) == 1) ? true : false;
			
			ItemManager.GetInst().m_lItemDataList.Add(data);
		}
	}

	/// <summary>
	/// One recipe per row. needItems is a two-dimensional int array with 2 passed as the width.
	/// </summary>
	private void ItemRecipesSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;recipeItemId;productItemId;needItems;needSecs;needGold
		
		// 데이타 초기화
		ItemManager.GetInst().m_lItemRecipeDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			ItemManager.ItemRecipeData data = new ItemManager.ItemRecipeData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iRecipeIemId = int.Parse(data_arr[field_line["recipeItemId"]]);
			data.m_iProductItemId = int.Parse(data_arr[field_line["productItemId"]]);
			data.m_aNeedItems = SubUtill.GetIntTwoArrayStr(data_arr[field_line["needItems"]], 2);
			data.m_iNeedTime = int.Parse(data_arr[field_line["needSecs"]]);
			data.m_iNeedGold = int.Parse(data_arr[field_line["needGold"]]);
			// Every recipe starts locked. Unlocking happens outside the loader.
			data.m_isLock = true;
			
			ItemManager.GetInst().m_lItemRecipeDataList.Add(data);
		}
	}

	/// <summary>
	/// Per type, grade and grade level sale and clear values. "fuel" is stored in the field for
	/// sale fuel.
	/// </summary>
	private void ItemGradeSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;grade;gradeLevel;sellGold;clearRuby;fuel
		
		// 해당 데이타 초기화
		ItemManager.GetInst().m_lItemGrade.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			ItemManager.ItemGrade data = new ItemManager.ItemGrade();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iType = int.Parse(data_arr[field_line["type"]]);
			data.m_iGrade = int.Parse(data_arr[field_line["grade"]]);
			data.m_iGradeLevel = int.Parse(data_arr[field_line["gradeLevel"]]);
			data.m_iSellGold = int.Parse(data_arr[field_line["sellGold"]]);
			data.m_iClearRuby = int.Parse(data_arr[field_line["clearRuby"]]);
			data.m_iSellFuel = int.Parse(data_arr[field_line["fuel"]]);
			
			ItemManager.GetInst().m_lItemGrade.Add(data);
		}
	}

	/// <summary>
	/// Suit stats per suit item. Unlike the 0/1 flags in the item table, sexSharing goes through
	/// bool.Parse.
	/// </summary>
	private void ItemSuitsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;suitItemId;sexSharing;con;dex;luck;str;plusSpeed;plusRp
		
		// 데이타 초기화
		ItemManager.GetInst().m_lItemSuitDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			ItemManager.ItemSuitData data = new ItemManager.ItemSuitData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iSuitItemId = int.Parse(data_arr[field_line["suitItemId"]]);
			// bool.Parse accepts only "True" or "False" in any letter case. A cell of 1 or 0
			// throws FormatException.
			data.m_isSexSharing = bool.Parse(data_arr[field_line["sexSharing"]]);
			data.m_iCon = int.Parse(data_arr[field_line["con"]]);
			data.m_iDex = int.Parse(data_arr[field_line["dex"]]);
			data.m_iLuck = int.Parse(data_arr[field_line["luck"]]);
			data.m_iStr = int.Parse(data_arr[field_line["str"]]);
			data.m_iPlusSpeed = int.Parse(data_arr[field_line["plusSpeed"]]);
			data.m_iPlusRp = int.Parse(data_arr[field_line["plusRp"]]);
			
			ItemManager.GetInst().m_lItemSuitDataList.Add(data);
		}
	}

	/// <summary>
	/// Mask stats per mask item, with the same stat columns as suits but no sexSharing column.
	/// </summary>
	private void ItemMasksSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;maskItemId;con;dex;luck;str;plusSpeed;plusRp
		
		// 데이타 초기화
		ItemManager.GetInst().m_lItemMaskDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			ItemManager.ItemMaskData data = new ItemManager.ItemMaskData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iMaskItemId = int.Parse(data_arr[field_line["maskItemId"]]);
			data.m_iCon = int.Parse(data_arr[field_line["con"]]);
			data.m_iDex = int.Parse(data_arr[field_line["dex"]]);
			data.m_iLuck = int.Parse(data_arr[field_line["luck"]]);
			data.m_iStr = int.Parse(data_arr[field_line["str"]]);
			data.m_iPlusSpeed = int.Parse(data_arr[field_line["plusSpeed"]]);
			data.m_iPlusRp = int.Parse(data_arr[field_line["plusRp"]]);
			
			ItemManager.GetInst().m_lItemMaskDataList.Add(data);
		}
	}

	/// <summary>
	/// Bot item combat settings. Detection range and attack delay are invariant-culture floats,
	/// while damage and missile id are integers.
	/// </summary>
	private void ItemBotsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;botItemId;detectRange;attackDamage;attackDelay;missileId
		
		// 데이타 초기화
		ItemManager.GetInst().m_lItemBotDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			ItemManager.ItemBotData data = new ItemManager.ItemBotData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iBotItemId = int.Parse(data_arr[field_line["botItemId"]]);
			data.m_fDetectRagne = float.Parse(data_arr[field_line["detectRange"]], CultureInfo.InvariantCulture);
			data.m_iAttackDamage = int.Parse(data_arr[field_line["attackDamage"]]);
			data.m_fAttackDelay = float.Parse(data_arr[field_line["attackDelay"]], CultureInfo.InvariantCulture);
			data.m_iMissileId = int.Parse(data_arr[field_line["missileId"]]);
			
			ItemManager.GetInst().m_lItemBotDataList.Add(data);
		}
	}

	/// <summary>
	/// Maps each rare type to its banish point value. The rare type column is both the first column
	/// and the value checked by the skip rule.
	/// </summary>
	private void CharacterCitizenRareTypeSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// rareType;banishPoint
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenRareTypeDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CitizenRareTypeData data = new CharacterManager.CitizenRareTypeData();
			
			// 해당 인덱스 가져오기
			data.m_iRareType = int.Parse(data_arr[field_line["rareType"]]);
			data.m_iBanishPoint = int.Parse(data_arr[field_line["banishPoint"]]);
			
			CharacterManager.GetInst().m_lCitizenRareTypeDataList.Add(data);
		}
	}
	
	/// <summary>
	/// The four ability tables share one shape: the stat value itself, read from a column named
	/// after the stat, plus that value's bonuses. Here the stat column is "con".
	/// </summary>
	private void CharacterAbilityConSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// con;plusHp;plusProductGold;banishPoint
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lAbilityConDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.AbilityConData data = new CharacterManager.AbilityConData();

			// 해당 인덱스 가져오기
			data.m_iValue = int.Parse(data_arr[field_line["con"]]);
			data.m_iPlusHp = int.Parse(data_arr[field_line["plusHp"]]);
			data.m_iPlusCreateGold = int.Parse(data_arr[field_line["plusProductGold"]]);
			data.m_iBanishPoint = int.Parse(data_arr[field_line["banishPoint"]]);
			
			CharacterManager.GetInst().m_lAbilityConDataList.Add(data);
		}
	}

	/// <summary>
	/// The dex table adds avoid and invasion avoid rates to the shared value, gold and banish point
	/// columns.
	/// </summary>
	private void CharacterAbilityDexSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// dex;avoidRate;plusProductGold;invasionAvoidRate;banishPoint
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lAbilityDexDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			CharacterManager.AbilityDexData data = new CharacterManager.AbilityDexData();

			// 해당 인덱스 가져오기
			data.m_iValue = int.Parse(data_arr[field_line["dex"]]);
			data.m_iAvoidRate = int.Parse(data_arr[field_line["avoidRate"]]);
			data.m_iPlusCreateGold = int.Parse(data_arr[field_line["plusProductGold"]]);
			data.m_iInvasionAvoidRate = int.Parse(data_arr[field_line["invasionAvoidRate"]]);
			data.m_iBanishPoint = int.Parse(data_arr[field_line["banishPoint"]]);
			
			CharacterManager.GetInst().m_lAbilityDexDataList.Add(data);
		}
	}
	
	/// <summary>
	/// The str table's item carry bonuses come in two columns, one plain and one for automatic
	/// play.
	/// </summary>
	private void CharacterAbilityStrSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// str;plusGetItemMaxCnt;autoPlusGetItemMaxCnt;plusProductGold;banishPoint
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lAbilityStrDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.AbilityStrData data = new CharacterManager.AbilityStrData();
			
			// 해당 인덱스 가져오기
			data.m_iValue = int.Parse(data_arr[field_line["str"]]);
			data.m_iPlusGetItemMaxCnt = int.Parse(data_arr[field_line["plusGetItemMaxCnt"]]);
			data.m_iAutoPlusGetItemMaxCnt = int.Parse(data_arr[field_line["autoPlusGetItemMaxCnt"]]);
			data.m_iPlusCreateGold = int.Parse(data_arr[field_line["plusProductGold"]]);
			data.m_iBanishPoint = int.Parse(data_arr[field_line["banishPoint"]]);
			
			CharacterManager.GetInst().m_lAbilityStrDataList.Add(data);
		}
	}
	
	/// <summary>
	/// The luck table holds the most per-value effects; every column is a plain integer.
	/// </summary>
	private void CharacterAbilityLuckSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// luck;plusProductGold;randomEventRate;minusZeroItemCntRate;invasionCriticalRate;banishPoint
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lAbilityLuckDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.AbilityLuckData data = new CharacterManager.AbilityLuckData();
			
			// 해당 인덱스 가져오기
			data.m_iValue = int.Parse(data_arr[field_line["luck"]]);
			data.m_iPlusCreateGold = int.Parse(data_arr[field_line["plusProductGold"]]);
			data.m_iRandomEventRate = int.Parse(data_arr[field_line["randomEventRate"]]);
			data.m_iMinusItemZeroCntRate = int.Parse(data_arr[field_line["minusZeroItemCntRate"]]);
			data.m_iInvasionCriticalRate = int.Parse(data_arr[field_line["invasionCriticalRate"]]);
			data.m_iBanishPoint = int.Parse(data_arr[field_line["banishPoint"]]);
			
			CharacterManager.GetInst().m_lAbilityLuckDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Default character generation options. Each column becomes an int array of allowed choices,
	/// for example the sexType and jobId lists.
	/// </summary>
	private void CharacterDefaultGenSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;sexType;skinColorId;jobId;
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lDefaultGenDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CharacterGenData data = new CharacterManager.CharacterGenData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_aSexType = SubUtill.GetIntOneArrayStr(data_arr[field_line["sexType"]]);
			data.m_aSkinColor = SubUtill.GetIntOneArrayStr(data_arr[field_line["skinColorId"]]);
			data.m_aJobId = SubUtill.GetIntOneArrayStr(data_arr[field_line["jobId"]]);
			
			CharacterManager.GetInst().m_lDefaultGenDataList.Add(data);
		}
	}
	
	/// <summary>
	/// pollutionLevel is a two-dimensional int array with 2 passed as the width; the mask and suit
	/// id columns are plain int arrays.
	/// </summary>
	private void CharacterMutationGenSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;pollutionLevel;itemMaskId;itemSuitId
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lMutationGenDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.MutationGenData data = new CharacterManager.MutationGenData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_aStartPollutionLevel = SubUtill.GetIntTwoArrayStr(data_arr[field_line["pollutionLevel"]], 2);
			data.m_aMaskId = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemMaskId"]]);
			data.m_aSuitId = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemSuitId"]]);
			
			CharacterManager.GetInst().m_lMutationGenDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Only an id and a display name per mutation gacha.
	/// </summary>
	private void CharacterMutationGachaSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;showName
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lMutationGachaDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.MutationGachaData data = new CharacterManager.MutationGachaData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strShowName = data_arr[field_line["showName"]];
			
			CharacterManager.GetInst().m_lMutationGachaDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Maps a pollution level to the citizen generation ids allowed at it.
	/// </summary>
	private void CharacterMutationPollutionLevelSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// level;citizenGenIds
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lMutationPollutionLevelDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.MutationPollutionLevelData data = new CharacterManager.MutationPollutionLevelData();

			// 해당 인덱스 가져오기
			data.m_iLevel = int.Parse(data_arr[field_line["level"]]);
			data.m_aCitizenGenIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["citizenGenIds"]]);
			
			CharacterManager.GetInst().m_lMutationPollutionLevelDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Each stat column becomes an int array rather than one number, which the code names a
	/// potential range. Item columns list the allowed mask, suit and bot ids.
	/// </summary>
	private void CharacterCitizenGenSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;rareType;con;dex;str;luck;itemMaskId;itemSuitId;itemBotId
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenGenDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CitizenGenData data = new CharacterManager.CitizenGenData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iRareType = int.Parse(data_arr[field_line["rareType"]]);
			data.m_aConPotentialRange = SubUtill.GetIntOneArrayStr(data_arr[field_line["con"]]);
			data.m_aDexPotentialRange = SubUtill.GetIntOneArrayStr(data_arr[field_line["dex"]]);
			data.m_aStrPotentialRange = SubUtill.GetIntOneArrayStr(data_arr[field_line["str"]]);
			data.m_aLuckPotentialRange = SubUtill.GetIntOneArrayStr(data_arr[field_line["luck"]]);
			data.m_aMaskId = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemMaskId"]]);
			data.m_aSuitId = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemSuitId"]]);
			data.m_aBotId = SubUtill.GetIntOneArrayStr(data_arr[field_line["itemBotId"]]);
			
			CharacterManager.GetInst().m_lCitizenGenDataList.Add(data);
		}
	}
	
	/// <summary>
	/// The columns read are defaultGenId and genId, each a two-dimensional int array with 2 passed
	/// as the width. Both must exist in the header.
	/// </summary>
	private void CharacterCitizenGachaSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenGachaDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			CharacterManager.CitizenGachaData data = new CharacterManager.CitizenGachaData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_aDefaultGenIds = SubUtill.GetIntTwoArrayStr(data_arr[field_line["defaultGenId"]], 2);
			data.m_aCitizenGenIds = SubUtill.GetIntTwoArrayStr(data_arr[field_line["genId"]], 2);
			
			CharacterManager.GetInst().m_lCitizenGachaDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Fully specified named citizens. Every attribute is a single value instead of a range, and
	/// buffIds is the only array.
	/// </summary>
	private void CharacterCitizenNamedSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;name;sexType;skinColorId;jobId;rareType;faceId;hairId;con;dex;str;luck;itemSuitId;itemMaskId;itemBotId;buffIds;isCollectionShow
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenNamedDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CitizenNamedData data = new CharacterManager.CitizenNamedData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strName = data_arr[field_line["name"]];
			data.m_iSexType = int.Parse(data_arr[field_line["sexType"]]);
			data.m_iSkinColorId = int.Parse(data_arr[field_line["skinColorId"]]);
			data.m_iJobId = int.Parse(data_arr[field_line["jobId"]]);
			data.m_iRareType = int.Parse(data_arr[field_line["rareType"]]);
			data.m_iFaceId = int.Parse(data_arr[field_line["faceId"]]);
			data.m_iHairId = int.Parse(data_arr[field_line["hairId"]]);
			data.m_iCon = int.Parse(data_arr[field_line["con"]]);
			data.m_iDex = int.Parse(data_arr[field_line["dex"]]);
			data.m_iStr = int.Parse(data_arr[field_line["str"]]);
			data.m_iLuck = int.Parse(data_arr[field_line["luck"]]);
			data.m_iSuitItemId = int.Parse(data_arr[field_line["itemSuitId"]]);
			data.m_iMaskItemId = int.Parse(data_arr[field_line["itemMaskId"]]);
			data.m_iBotItemId = int.Parse(data_arr[field_line["itemBotId"]]);
			data.m_aBuffIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["buffIds"]]);
			// isCollectionShow is parsed with bool.Parse here, so this cell must read True or
			// False. The item table's column of the same name is 0/1.
			data.m_isShowCollect = bool.Parse(data_arr[field_line["isCollectionShow"]]);
			// Collection status always starts false.
			data.m_isCollect = false;
			
			CharacterManager.GetInst().m_lCitizenNamedDataList.Add(data);
		}
	}
	
	private void CharacterCitizenNamedGachaSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;showName
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenNamedGachaDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CitizenNamedGachaData data = new CharacterManager.CitizenNamedGachaData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strShowName = data_arr[field_line["showName"]];
			
			CharacterManager.GetInst().m_lCitizenNamedGachaDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Rows pair an HP rate with a happiness bonus, stored in file order. Any threshold lookup over
	/// them depends on that order.
	/// </summary>
	private void CharacterCitizenHpPlusHappinessSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// hpRate;plusHappiness
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenHpPlusHappiness.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CitizenHpPlusHappiness data = new CharacterManager.CitizenHpPlusHappiness();

			// 해당 인덱스 가져오기
			data.m_iHp = int.Parse(data_arr[field_line["hpRate"]]);
			data.m_iHappinessBonus = int.Parse(data_arr[field_line["plusHappiness"]]);
				
			CharacterManager.GetInst().m_lCitizenHpPlusHappiness.Add(data);
		}
	}

	/// <summary>
	/// Happiness rate to gold rows, stored in the list the code names HappinessCreate.
	/// </summary>
	private void CharacterCitizenHappinessCreateSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// happinessRate;gold
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lHappinessCreate.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.HappinessCreate data = new CharacterManager.HappinessCreate();

			// 해당 인덱스 가져오기
			data.m_iHappinessRate = int.Parse(data_arr[field_line["happinessRate"]]);
			data.m_iGold = int.Parse(data_arr[field_line["gold"]]);
			
			CharacterManager.GetInst().m_lHappinessCreate.Add(data);
		}
	}

	/// <summary>
	/// Happiness desires with their type, references, reward and ruby cost.
	/// </summary>
	private void CharacterCitizenHappinessDesireSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;desireType;desireRefId;desireRef;plusHappiness;accelRuby
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lHappinessDesire.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.HappinessDesire data = new CharacterManager.HappinessDesire();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			// The integer is cast straight to DesireType. The cast checks nothing, so a number
			// with no named member still loads as that raw value.
			data.m_eDesireType = (CharacterManager.DesireType)int.Parse(data_arr[field_line["desireType"]]);
			data.m_iDesireRefId = int.Parse(data_arr[field_line["desireRefId"]]);
			data.m_iDesireRef = int.Parse(data_arr[field_line["desireRef"]]);
			data.m_iPlusHappiness = int.Parse(data_arr[field_line["plusHappiness"]]);
			data.m_iAccelRuby = int.Parse(data_arr[field_line["accelRuby"]]);
			
			CharacterManager.GetInst().m_lHappinessDesire.Add(data);
		}
	}

	/// <summary>
	/// Hair resources with separate mutation and citizen names plus a sex type. Faces use the same
	/// shape.
	/// </summary>
	private void CharacterHairsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;mutationResName;citizenResName;sexType
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lHairDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.HairData data = new CharacterManager.HairData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strMutationResName = data_arr[field_line["mutationResName"]];
			data.m_strCitizenResName = data_arr[field_line["citizenResName"]];
			data.m_iSexType = int.Parse(data_arr[field_line["sexType"]]);
			
			CharacterManager.GetInst().m_lHairDataList.Add(data);
		}
	}
	
	private void CharacterFacesSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;mutationResName;citizenResName;sexType
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lFaceDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.FaceData data = new CharacterManager.FaceData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strMutationResName = data_arr[field_line["mutationResName"]];
			data.m_strCitizenResName = data_arr[field_line["citizenResName"]];
			data.m_iSexType = int.Parse(data_arr[field_line["sexType"]]);
			
			CharacterManager.GetInst().m_lFaceDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Per-level growth and costs. Rows are stored in file order with the level value on each.
	/// </summary>
	private void CharacterCitizenLevelSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// level;nextExp;plusHp;plusRp;plusProductGold;levelUpGold;rpCureGold
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lCitizenLevelDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.CitizenLevelData data = new CharacterManager.CitizenLevelData();

			// 해당 인덱스 가져오기
			data.m_iLevel = int.Parse(data_arr[field_line["level"]]);
			data.m_iNextExp = int.Parse(data_arr[field_line["nextExp"]]);
			data.m_iPlusHp = int.Parse(data_arr[field_line["plusHp"]]);
			data.m_iPlusRp = int.Parse(data_arr[field_line["plusRp"]]);
			data.m_iPlusCreateGold = int.Parse(data_arr[field_line["plusProductGold"]]);
			data.m_iLevelUpGold = int.Parse(data_arr[field_line["levelUpGold"]]);
			data.m_iRpCureGold = int.Parse(data_arr[field_line["rpCureGold"]]);
			
			CharacterManager.GetInst().m_lCitizenLevelDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Maps a cure count to its wait in seconds.
	/// </summary>
	private void CharacterMutationCureSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// cnt;waitSecs
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lMutationCureDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.MutationCureData data = new CharacterManager.MutationCureData();

			// 해당 인덱스 가져오기
			data.m_iCureCnt = int.Parse(data_arr[field_line["cnt"]]);
			data.m_iCureTime = int.Parse(data_arr[field_line["waitSecs"]]);
			
			CharacterManager.GetInst().m_lMutationCureDataList.Add(data);
		}
	}
	
	/// <summary>
	/// The name tables have one column. Only the name string is kept, with no id.
	/// </summary>
	private void CharacterFirstNamesListSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// name
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lFirstNameList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			// The name cell is stored as split, with no trimming.
			CharacterManager.GetInst().m_lFirstNameList.Add(data_arr[field_line["name"]]);
		}
	}
	
	private void CharacterLastNamesListSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// name
		
		// 캐릭터 생성 범위 데이타를 초기화시킨다.
		CharacterManager.GetInst().m_lLastNameList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			CharacterManager.GetInst().m_lLastNameList.Add(data_arr[field_line["name"]]);
		}
	}

	/// <summary>
	/// Full buff definitions. The type is an enum cast, value is an invariant-culture float, and
	/// five flags use bool.Parse so their cells must read True or False.
	/// </summary>
	private void BuffSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;conditionValue;consumeType;consumeValue;consumeAccrueType;value;isValueAccrue;isDebuff;isGetEffectShow;isActiveEffectShow;resName;isRevivalReAdd

		// 버프 데이타 초기화
		BuffManager.GetInst().m_lBuffDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			BuffManager.buffData data = new BuffManager.buffData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			// Like the other enum casts here, an unknown integer still loads as a value of
			// BuffManager.Type.
			data.m_eType = (BuffManager.Type)int.Parse(data_arr[field_line["type"]]);
			data.m_iConditionValue = int.Parse(data_arr[field_line["conditionValue"]]);
			data.m_iConsumeType = int.Parse(data_arr[field_line["consumeType"]]);
			data.m_iConsumeValue = int.Parse(data_arr[field_line["consumeValue"]]);
			data.m_iConsumeAccrueType = int.Parse(data_arr[field_line["consumeAccrueType"]]);
			// The value is a float, so fractional effects such as 0.25 are allowed here while the
			// condition and consume columns must be whole numbers.
			data.m_fValue = float.Parse(data_arr[field_line["value"]], CultureInfo.InvariantCulture);
			data.m_isValueAccrue = bool.Parse(data_arr[field_line["isValueAccrue"]]);
			data.m_isDebuff = bool.Parse(data_arr[field_line["isDebuff"]]);
			data.m_isGetEffectShow = bool.Parse(data_arr[field_line["isGetEffectShow"]]);
			data.m_isActiveEffectShow = bool.Parse(data_arr[field_line["isActiveEffectShow"]]);
			data.m_strResName = data_arr[field_line["resName"]];
			data.m_isRevivalReAdd = bool.Parse(data_arr[field_line["isRevivalReAdd"]]);
			
			// 데이타 집어 넣기..
			BuffManager.GetInst().m_lBuffDataList.Add(data);
		}
	}

	/// <summary>
	/// Groups buff ids into packs with a resource name.
	/// </summary>
	private void BuffPackSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;buffIds;resName

		// 버프팩 데이타 초기화
		BuffManager.GetInst().m_lBuffPackDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			BuffManager.BuffSetData data = new BuffManager.BuffSetData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_aBuffIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["buffIds"]]);
			// Removes any carriage return from the resource name. Splitting only on '\n' leaves a
			// '\r' at the end of a CRLF line's last cell, and a '\r' left in the name would make
			// it differ from the asset's name.
			data.m_strResName = data_arr[field_line["resName"]].Replace("\r", string.Empty);
			
			// 데이타 집어 넣기..
			BuffManager.GetInst().m_lBuffPackDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Monster stats. The speed column must be an integer, while the long attack delay is an
	/// invariant-culture float.
	/// </summary>
	private void MonsterSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;resName;thumbnailName;grade;hp;speed;collisionDamage;exp;showName;longAttackMissileId;longAttackDamage;longAttackDelay;pollutionDamage
		
		// 몬스터 데이타 초기화
		MonsterManager.GetInst().m_lMonsterDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MonsterManager.MonsterData data = new MonsterManager.MonsterData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strResName = data_arr[field_line["resName"]];
			data.m_strThumbnailName = data_arr[field_line["thumbnailName"]];
			data.m_iGrade = int.Parse(data_arr[field_line["grade"]]);
			data.m_iHp = int.Parse(data_arr[field_line["hp"]]);
			data.m_iSpeed = int.Parse(data_arr[field_line["speed"]]);
			data.m_iCollisionDamage = int.Parse(data_arr[field_line["collisionDamage"]]);
			data.m_iExp = int.Parse(data_arr[field_line["exp"]]);
			data.m_strShowName = data_arr[field_line["showName"]];
			data.m_iLongAttackMissileId = int.Parse(data_arr[field_line["longAttackMissileId"]]);
			data.m_iLongAttackDamage = int.Parse(data_arr[field_line["longAttackDamage"]]);
			data.m_fLongAttackDelay = float.Parse(data_arr[field_line["longAttackDelay"]], CultureInfo.InvariantCulture);
			data.m_iPollutionDamage = int.Parse(data_arr[field_line["pollutionDamage"]]);
			// Kill status is player state and always starts false.
			data.m_isKill = false;
			
			// 데이타 집어 넣기..
			MonsterManager.GetInst().m_lMonsterDataList.Add(data);
		}
	}

	/// <summary>
	/// Builds open conditions whose missionIds cell is either a list for the helper or an inclusive
	/// "first~last" range.
	/// </summary>
	private void MissionOpenConditionSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;openType;openRef1;openRef2;missionIds
		
		// 미션 오픈 데이타 초기화
		MissionManager.GetInst().ClearMissionOpenCondi();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MissionManager.MissionOpenCondition data = new MissionManager.MissionOpenCondition();
			
			// The id column is not read; each condition is identified only by its open type and
			// references.
			data.m_eOpenType = (MissionManager.MissionOpenType)int.Parse(data_arr[field_line["openType"]]);
			data.m_iOpenRef1 = int.Parse(data_arr[field_line["openRef1"]]);
			data.m_iOpenRef2 = int.Parse(data_arr[field_line["openRef2"]]);
			
			string tmp_str = data_arr[field_line["missionIds"]];
			
			// Any '~' anywhere in the cell switches to range mode, so a cell cannot mix a range
			// with a list.
			if(tmp_str.IndexOf('~') != -1)
			{
				// Only the parts before and after the first '~' are used. "3~6" gives 3 and 6, and
				// in "3~6~9" the 9 is ignored.
				int num1 = int.Parse(tmp_str.Split('~')[0]);
				int num2 = int.Parse(tmp_str.Split('~')[1]);

				// The size is last minus first plus one. "3~6" gives 4 slots filled with 3, 4, 5
				// and 6. "5~5" gives just 5. If the last value is below the first minus one, the
				// size is negative and the array creation throws.
				int[] id_arr = new int[num2 - num1 + 1];
				for(int j = 0; j < id_arr.Length; j++)
				{
					id_arr[j] = num1 + j;
				}

				data.m_aMissionIds = id_arr;
			}
			else
			{
				// Without '~', the cell goes to the shared int array helper as a plain list.
				data.m_aMissionIds = SubUtill.GetIntOneArrayStr(tmp_str);
			}
			
			// 추가
			MissionManager.GetInst().AddMisisonOpenCondition(data);
		}
	}
	
	/// <summary>
	/// Parses missions twice: into MissionManager through its Add method, then into the tutorial
	/// list as separately built objects. Three reference columns may be empty.
	/// </summary>
	private void MissionSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;missionType;missionRefId;questId;missionRef;rewardType;rewardRefId;rewardRef;isLobbyMission;serverType;isDefault
		
		// 미션 데이타 초기화
		MissionManager.GetInst().ClearMission();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MissionManager.MissionData data = new MissionManager.MissionData();

			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_eMissionType = (MissionManager.MissionType)int.Parse(data_arr[field_line["missionType"]]);
			
			// An empty missionRefId cell is allowed. The field then keeps the value a new
			// MissionData starts with instead of throwing on int.Parse.
			if(data_arr[field_line["missionRefId"]].Equals(string.Empty) != true)
				data.m_iMissionRefId = int.Parse(data_arr[field_line["missionRefId"]]);
			
			if(data_arr[field_line["questId"]].Equals(string.Empty) != true)
				data.m_iQuestId = int.Parse(data_arr[field_line["questId"]]);
			
			data.m_iMissionRef = int.Parse(data_arr[field_line["missionRef"]]);
			// The reward type is an unchecked cast to RewardManager.Type, the same enum used by
			// reward packages and daily rewards.
			data.m_eRewardType = (RewardManager.Type)int.Parse(data_arr[field_line["rewardType"]]);
			
			if(data_arr[field_line["rewardRefId"]].Equals(string.Empty) != true)
				data.m_iRewardRefId = int.Parse(data_arr[field_line["rewardRefId"]]);
			
			// rewardRef has no empty check, unlike rewardRefId above, so this cell must hold a
			// number.
			data.m_iRewardRef = int.Parse(data_arr[field_line["rewardRef"]]);
			// Here any nonzero value is true: 1 or 2 give true and only 0 gives false. This
			// differs from the map and item flags, where only 1 is true.
			data.m_isLobbyMission = int.Parse(data_arr[field_line["isLobbyMission"]]) == 0 ? false : true;
			data.m_iServerType = int.Parse(data_arr[field_line["serverType"]]);
			data.m_isDefault = int.Parse(data_arr[field_line["isDefault"]]) == 0 ? false : true;
			// Progress is player state and always starts at zero.
			data.m_iProgress = 0;
			
			// 추가
			MissionManager.GetInst().AddMission(data);
		}

		// --------------------------------

		// 튜토 미션 데이타 초기화
		TutorialManager.Instance.m_lTutoMissionData.Clear();
		
		// The tutorial pass applies the same optional-column rules, so a row that loads in the
		// main pass also loads here.
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MissionManager.MissionData data = new MissionManager.MissionData();

			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_eMissionType = (MissionManager.MissionType)int.Parse(data_arr[field_line["missionType"]]);
			
			if(data_arr[field_line["missionRefId"]].Equals(string.Empty) != true)
				data.m_iMissionRefId = int.Parse(data_arr[field_line["missionRefId"]]);
			
			if(data_arr[field_line["questId"]].Equals(string.Empty) != true)
				data.m_iQuestId = int.Parse(data_arr[field_line["questId"]]);
			
			data.m_iMissionRef = int.Parse(data_arr[field_line["missionRef"]]);
			data.m_eRewardType = (RewardManager.Type)int.Parse(data_arr[field_line["rewardType"]]);
			
			if(data_arr[field_line["rewardRefId"]].Equals(string.Empty) != true)
				data.m_iRewardRefId = int.Parse(data_arr[field_line["rewardRefId"]]);
			
			data.m_iRewardRef = int.Parse(data_arr[field_line["rewardRef"]]);
			data.m_isLobbyMission = int.Parse(data_arr[field_line["isLobbyMission"]]) == 0 ? false : true;
			data.m_iServerType = int.Parse(data_arr[field_line["serverType"]]);
			data.m_isDefault = int.Parse(data_arr[field_line["isDefault"]]) == 0 ? false : true;
			data.m_iProgress = 0;
			
			TutorialManager.Instance.m_lTutoMissionData.Add(data);
		}
	}

	/// <summary>
	/// Inventory capacity and upgrade cost per level.
	/// </summary>
	private void InventorySetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// level;maxCount;upgradeRuby

		// 인벤토리 데이타 초기화
		InventoryManager.GetInst().m_lInventoryDataList.Clear();

		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});

			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;

			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			InventoryManager.InventoryData data = new InventoryManager.InventoryData();

			data.m_iLevel = int.Parse(data_arr[field_line["level"]]);
			data.m_iCount = int.Parse(data_arr[field_line["maxCount"]]);
			data.m_iUpgrade = int.Parse(data_arr[field_line["upgradeRuby"]]);

			// 데이타 집어 넣기..
			InventoryManager.GetInst().m_lInventoryDataList.Add(data);
		}
	}

	/// <summary>
	/// Missile definitions. Four values are invariant-culture floats, and the resource name has
	/// carriage returns stripped.
	/// </summary>
	private void MissileSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;moveType;attackRange;buffId;speed;explosionId;explosionRange;knockbackPower
		
		// 미사일 데이타 초기화
		MissileManager.GetInst().m_lMissileDataList.Clear();

		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});

			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;

			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			MissileManager.MissileData data = new MissileManager.MissileData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iMoveType = int.Parse(data_arr[field_line["moveType"]]);
			data.m_fAttackRange = float.Parse(data_arr[field_line["attackRange"]], CultureInfo.InvariantCulture);
			data.m_iBuffId = int.Parse(data_arr[field_line["buffId"]]);
			data.m_fSpeed = float.Parse(data_arr[field_line["speed"]], CultureInfo.InvariantCulture);
			data.m_iExplosionId = int.Parse(data_arr[field_line["explosionId"]]);
			data.m_fExplosionRange = float.Parse(data_arr[field_line["explosionRange"]], CultureInfo.InvariantCulture);
			data.m_fKnockbackPower = float.Parse(data_arr[field_line["knockbackPower"]], CultureInfo.InvariantCulture);
			// The resName column is read although the header note ends at knockbackPower.
			// Stripping '\r' handles CRLF files whichever column is last.
			data.m_strResName = data_arr[field_line["resName"]].Replace("\r", string.Empty);

			// 데이타 집어 넣기..
			MissileManager.GetInst().m_lMissileDataList.Add(data);
		}
	}

	/// <summary>
	/// Groups reward rows by package id, in file order within each package. Rows for one package
	/// may be anywhere in the file.
	/// </summary>
	private void RewardPackageSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;type;refId;ref
		
		// 해당 데이타 초기화
		RewardManager.GetInst().m_dPackageRewardDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			RewardManager.RewardData data = new RewardManager.RewardData();
			
			// 해당 인덱스 가져오기
			int id = int.Parse(data_arr[field_line["id"]]);
			data.m_eType = (RewardManager.Type)int.Parse(data_arr[field_line["type"]]);
			data.m_iRefId = int.Parse(data_arr[field_line["refId"]]);
			// The ref column stays a string here, unlike the numeric ref columns in the other
			// reward tables, so a consumer must convert it itself.
			data.m_strRef = data_arr[field_line["ref"]];
			
			// 데이타 집어 넣기..
			if (RewardManager.GetInst().m_dPackageRewardDataList.ContainsKey(id))
			{
				// A package seen before gets the row appended to its list.
				RewardManager.GetInst().m_dPackageRewardDataList[id].Add(data);				
			}
			else
			{
				List<RewardManager.RewardData> list = new List<RewardManager.RewardData>();
				list.Add(data);
				RewardManager.GetInst().m_dPackageRewardDataList.Add(id, list);
			}
		}
	}

	/// <summary>
	/// Only an id and a display name per gacha.
	/// </summary>
	private void RewardGachaSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;showName
		
		// 해당 데이타 초기화
		RewardManager.GetInst().m_lGachaDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			RewardManager.Gacha data = new RewardManager.Gacha();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strShowName = data_arr[field_line["showName"]];
			
			// 데이타 집어 넣기..
			RewardManager.GetInst().m_lGachaDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Count-to-seconds rows stored in RoomManager's gold production list.
	/// </summary>
	private void ProductionSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// count;second
		
		// 해당 데이타 초기화
		RoomManager.GetInst().m_lCreateGoldDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RoomManager.CreateGoldData data = new RoomManager.CreateGoldData();
			
			// 해당 인덱스 가져오기
			data.m_iCnt = int.Parse(data_arr[field_line["count"]]);
			data.m_iSecond = int.Parse(data_arr[field_line["second"]]);
			
			// 데이타 집어 넣기..
			RoomManager.GetInst().m_lCreateGoldDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Market products. Prices stay strings, four flags use bool.Parse, and purchase counters start
	/// at zero.
	/// </summary>
	private void MarketSaleSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;grade;inAppName;krPrice;rewardType;rewardRefId;rewardRef;buyType;price;aosPrice;iosPrice;consumable;productType;productTypeValue1;productTypeValue2;imgName;isHot;bonus;isActive
		
		// 마켓 세일 데이타 초기화
		MarketManager.GetInst().m_lMarketSaleDataList.Clear();

		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});

			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;

			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}

			MarketManager.MarketSaleData data = new MarketManager.MarketSaleData();

			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iGrade = int.Parse(data_arr[field_line["grade"]]);
			data.m_strInAppName = data_arr[field_line["inAppName"]];
			data.m_iKrPrice = int.Parse(data_arr[field_line["krPrice"]]);
			data.m_iRewardType = int.Parse(data_arr[field_line["rewardType"]]);
			data.m_iRewardRefId = int.Parse(data_arr[field_line["rewardRefId"]]);
			data.m_iRewardRef = int.Parse(data_arr[field_line["rewardRef"]]);
			data.m_iBuyType = int.Parse(data_arr[field_line["buyType"]]);
			// The three price columns are kept as raw text, so any text is accepted here and none
			// of them is parsed as a number.
			data.m_strPrice = data_arr[field_line["price"]];
			data.m_strAosPrice = data_arr[field_line["aosPrice"]];
			data.m_strIosPrice = data_arr[field_line["iosPrice"]];
			// consumable, isHot and isActive go through bool.Parse, so these cells must read True
			// or False.
			data.m_isConsumable = bool.Parse(data_arr[field_line["consumable"]]);
			data.m_iProductType = int.Parse(data_arr[field_line["productType"]]);
			data.m_iProductTypeValue1 = int.Parse(data_arr[field_line["productTypeValue1"]]);
			data.m_iProductTypeValue2 = int.Parse(data_arr[field_line["productTypeValue2"]]);
			// Bought count and refresh timestamp are player state and always start at zero.
			data.m_iNowBuyCnt = 0;
			data.m_iRefreshTs = 0;
			data.m_strImgName = data_arr[field_line["imgName"]];
			data.m_isHot = bool.Parse(data_arr[field_line["isHot"]]);
			data.m_iBouns = int.Parse(data_arr[field_line["bonus"]]);
			data.m_isActive = bool.Parse(data_arr[field_line["isActive"]]);

			// 데이타 집어 넣기..
			MarketManager.GetInst().m_lMarketSaleDataList.Add(data);
		}
	}

	/// <summary>
	/// Each monster set is a two-dimensional int array with 2 passed as the width.
	/// </summary>
	private void MonsterSetSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;monsterSet
		
		// 해당 데이타 초기화
		MonsterManager.GetInst().m_lMonsterSetDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MonsterManager.MonsterSetData data = new MonsterManager.MonsterSetData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_aSet = SubUtill.GetIntTwoArrayStr(data_arr[field_line["monsterSet"]], 2);
			
			// 데이타 집어 넣기..
			MonsterManager.GetInst().m_lMonsterSetDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Guide pages with an image name; any '\r' is stripped so the name matches without a trailing
	/// return.
	/// </summary>
	private void GuideSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;imgName

		// 해당 데이타 초기화
		GuideManager.GetInst().m_lGuideList.Clear();

		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});

			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;

			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			GuideManager.GuideData data = new GuideManager.GuideData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strImgName = data_arr[field_line["imgName"]].Replace("\r", string.Empty);
			
			GuideManager.GetInst().m_lGuideList.Add(data);
		}
	}
	
	/// <summary>
	/// Daily rewards keyed by day, with the reward type cast to RewardManager.Type.
	/// </summary>
	private void DailyRewardSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// day;rewardType;rewardRefId;rewardRef
		
		// 해당 데이타 초기화
		RewardManager.GetInst().m_lDailyRewardDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RewardManager.DailyRewardData data = new RewardManager.DailyRewardData();
			
			// 해당 인덱스 가져오기
			data.m_iDay = int.Parse(data_arr[field_line["day"]]);
			data.m_eType = (RewardManager.Type)int.Parse(data_arr[field_line["rewardType"]]);
			data.m_iRefId = int.Parse(data_arr[field_line["rewardRefId"]]);
			data.m_iRef = int.Parse(data_arr[field_line["rewardRef"]]);

			RewardManager.GetInst().m_lDailyRewardDataList.Add(data);
		}
	}

	/// <summary>
	/// Occupation targets. rewards is a two-dimensional int array with 3 passed as the width, uniq
	/// goes through bool.Parse, and clear status starts false.
	/// </summary>
	private void OccupationSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;gold;fuel;totalDp;ap;unitCount;avoidRate;criticalRate;defaultGenIds;maskIds;suitIds;rewards;uniq;backGroundId
		
		// 해당 데이타 초기화
		InvasionManager.GetInst().m_lOccupationDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			InvasionManager.OccupationData data = new InvasionManager.OccupationData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iGold = int.Parse(data_arr[field_line["gold"]]);
			data.m_iFuel = int.Parse(data_arr[field_line["fuel"]]);
			data.m_iTotalDp = int.Parse(data_arr[field_line["totalDp"]]);
			data.m_iAp = int.Parse(data_arr[field_line["ap"]]);
			data.m_iUnitCount = int.Parse(data_arr[field_line["unitCount"]]);
			data.m_iAvoidRate = int.Parse(data_arr[field_line["avoidRate"]]);
			data.m_iCriticalRate = int.Parse(data_arr[field_line["criticalRate"]]);
			data.m_aDefaultGenIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["defaultGenIds"]]);
			data.m_aMaskIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["maskIds"]]);
			data.m_aSuitIds = SubUtill.GetIntOneArrayStr(data_arr[field_line["suitIds"]]);
			// Width 3 here, unlike the width 2 used for the rate tables elsewhere.
			data.m_aRewards = SubUtill.GetIntTwoArrayStr(data_arr[field_line["rewards"]], 3);
			data.m_isClear = false;
			data.m_isUniq = bool.Parse(data_arr[field_line["uniq"]]);
			data.m_iBackGroundId = int.Parse(data_arr[field_line["backGroundId"]]);
			
			InvasionManager.GetInst().m_lOccupationDataList.Add(data);
		}
	}
	
	/// <summary>
	/// PvP rank rewards use the same width 3 reward packing as occupations.
	/// </summary>
	private void PvPRankRewardsSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// rank;rewards
		
		// 해당 데이타 초기화
		RewardManager.GetInst().m_lPvPRankRewardDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			RewardManager.PvPRankRewardData data = new RewardManager.PvPRankRewardData();
			
			// 해당 인덱스 가져오기
			data.m_iRank = int.Parse(data_arr[field_line["rank"]]);
			data.m_aRewards = SubUtill.GetIntTwoArrayStr(data_arr[field_line["rewards"]], 3);
			// 데이타 집어 넣기..
			RewardManager.GetInst().m_lPvPRankRewardDataList.Add(data);
		}
	}
	
	/// <summary>
	/// Prepare buffs with a stripped resource name. The owned count always starts at zero.
	/// </summary>
	private void PrepareBuffSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;resName
		
		// 해당 데이타 초기화
		BuffManager.GetInst().m_lPrepareBuffDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			BuffManager.PrepareBuff data = new BuffManager.PrepareBuff();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strResName = data_arr[field_line["resName"]].Replace("\r", string.Empty);
			// The count is player state, not table data.
			data.m_iCount = 0;
			
			// 데이타 집어 넣기..
			BuffManager.GetInst().m_lPrepareBuffDataList.Add(data);
		}
	}
	
	/// <summary>
	/// In-game ad boxes. addBuffPackSetRate is a two-dimensional int array with 2 passed as the
	/// width. The resource name is not stripped of '\r'.
	/// </summary>
	private void InGameAdBoxSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;resName;addBuffPackSetRate
		
		// 해당 데이타 초기화
		MapManager.GetInst().m_lInGameAdBoxDataList.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			MapManager.InGameAdBoxData data = new MapManager.InGameAdBoxData();

			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_strResName = data_arr[field_line["resName"]];
			data.m_aAddBuffPackSetRate = SubUtill.GetIntTwoArrayStr(data_arr[field_line["addBuffPackSetRate"]], 2);
			
			// 데이타 집어 넣기..
			MapManager.GetInst().m_lInGameAdBoxDataList.Add(data);
		}
	}
	
	/// <summary>
	/// The last table in load order. Once it loads, every table in the list that has a setter has
	/// been processed without an exception.
	/// </summary>
	private void GuideStepSetting(TextAsset csvFile)
	{
		string[] field_arr = csvFile.text.Split(new char[]{'\n'});
		Dictionary<string, int> field_line = SubUtill.SplitField(field_arr[0]);
		// id;rewardType;rewardValue
		
		// 해당 데이타 초기화
		GuideManager.GetInst().m_lGuideStep.Clear();
		
		for (int i = 1; i < field_arr.Length; i = i + 1)
		{
			string[] data_arr = field_arr[i].Split(new char[]{';'});
			
			// 데이타가 없거나 ID가 없는 경우는 넘어간다.
			if (data_arr.Length == 0 || data_arr[0].CompareTo(string.Empty) == 0)
				continue;
			
			if (data_arr[data_arr.Length - 1].Length > 0 && data_arr[data_arr.Length - 1][data_arr[data_arr.Length - 1].Length - 1] == '\n')
			{
				data_arr[data_arr.Length - 1] = data_arr[data_arr.Length - 1].Substring(0, data_arr[data_arr.Length - 1].Length - 1);
			}
			
			GuideManager.GuideStepData data = new GuideManager.GuideStepData();
			
			// 해당 인덱스 가져오기
			data.m_iId = int.Parse(data_arr[field_line["id"]]);
			data.m_iRewardType = int.Parse(data_arr[field_line["rewardType"]]);
			data.m_iRewardValue = int.Parse(data_arr[field_line["rewardValue"]]);
			
			// 데이타 집어 넣기..
			GuideManager.GetInst().m_lGuideStep.Add(data);
		}
	}
}
