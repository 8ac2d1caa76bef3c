/*
 * Two xUnit tests check that the singleton managers hold rows loaded from the shipped tables once
 * a new player reaches the lobby. Each test calls Game.NewPlayerInLobby first and only then reads
 * the managers through GetInst. The second test swaps the thread's current culture for a
 * comma-decimal copy of the invariant culture. It then checks float columns and restores the
 * previous culture in a finally block.
 */
using System.Globalization;
using System.Linq;
using Xunit;

public class TablesTests
{
    // the tables come down as the CDN's asset bundle at login and CsvManager fills every manager from them
    [Fact]
    public void ShippedTablesFillEveryManagerAsTheLobbyReadsThem()
    {
        Game.NewPlayerInLobby("Tables");
        Assert.Equal((int)ItemManager.Type.Material, ItemManager.GetInst().GetItemData(101).m_iType);
        Assert.Equal(ItemManager.eTYPE_ITEM_SUIT, ItemManager.GetInst().GetItemData(201).m_iType);
        Assert.NotNull(ItemManager.GetInst().GetSuitItemDataByItemId(201));
        Assert.NotNull(ItemManager.GetInst().GetMaskItemDataByItemId(301));
        Assert.NotNull(ItemManager.GetInst().GetBotItemDataByItemId(401));
        Assert.NotEmpty(ItemManager.GetInst().m_lItemRecipeDataList);
        Assert.Equal(1, MapManager.GetInst().GetMapData(1).m_iThemaId);
        Assert.Equal(2, MapManager.GetInst().GetMapData(200).m_iThemaId);
        Assert.NotNull(MapManager.GetInst().GetMapThemaData(2));
        // The lookups are chained, so floor 1's shelter room id feeds GetRoomData; a missing floor
        // or room throws rather than failing an assertion.
        Assert.Equal(RoomManager.eROOM_TYPE_GATE, RoomManager.GetInst().GetRoomData(RoomManager.GetInst().GetRoomFloorDataByFloor(1).m_iShelterRoomId).m_iType);
        // Each room type from 1 through 6 must appear on at least one room row, though no single
        // row needs to carry more than one type.
        foreach (int type in new[] { 1, 2, 3, 4, 5, 6 })
            Assert.Contains(RoomManager.GetInst().m_lRoomsData, r => r.m_iType == type);
        Assert.NotNull(MonsterManager.GetInst().GetMonsterData(1));
        Assert.NotNull(MonsterManager.GetInst().GetMonsterSetData(1));
        Assert.Equal(1000, MarketManager.GetInst().GetMarketSaleData(2).m_iRewardRef);
        Assert.NotNull(MissionManager.GetInst().GetMissionData(10000));
        Assert.NotNull(BuffManager.GetInst().GetBuffData(1));
        Assert.NotNull(BuffManager.GetInst().GetBuffPackData(1));
        Assert.NotNull(MissileManager.GetInst().GetMissileData(1));
        Assert.Equal(100, InvasionManager.GetInst().GetOccupationData(1).m_iGold);
        Assert.NotNull(InventoryManager.GetInst().GetInventoryData(1));
        Assert.NotNull(GuideManager.GetInst().GetGuideData(1));
        Assert.NotNull(RewardManager.GetInst().GetPvPRewardData(1));
        Assert.NotEmpty(RewardManager.GetInst().m_lDailyRewardDataList);
        Assert.NotEmpty(StageManager.GetInst().m_lStageDataList);
        Assert.NotEmpty(CharacterManager.GetInst().m_lFirstNameList);
        Assert.Equal("10", GlobalManager.GetInst().GetConstValue("ABILITY_CON_MAX"));
        Assert.Equal("Crawler", LanguageManager.GetInst().GetText("MONSTER_1"));
    }

    // a phone whose language writes a decimal comma reads the tables' dot decimals as they are
    [Fact]
    public void TablesReadTheirDecimalsAlikeWhereTheDeviceWritesADecimalComma()
    {
        CultureInfo device = CultureInfo.CurrentCulture;
        // Clone gives a writable copy, since InvariantCulture itself is read-only and its
        // separators cannot be changed.
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        // With dot as the group separator, a parse that followed the current culture would not
        // read a value like 0.5 as one half.
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        try
        {
            Game.NewPlayerInLobby("Komma");
            Assert.Equal(0.5f, MissileManager.GetInst().GetMissileData(1).m_fKnockbackPower);
            Assert.Equal(1.5f, MissileManager.GetInst().GetMissileData(3).m_fExplosionRange);
        }
        finally
        {
            // Restoring in finally keeps later tests on this thread on the original culture even
            // when an assertion above throws.
            CultureInfo.CurrentCulture = device;
        }
    }
}
