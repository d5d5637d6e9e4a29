/*
 * Both tests start the game with "Attribute" as Play.Start's argument. They check exp table
 * lookups and a save-and-load round trip of XCommonData.
 */
using Xunit;

public class DataTests
{
    [Fact]
    public void ExpTableLoadsTheShippedTable()
    {
        Play.Start("Attribute");
        XExpTable table = new XExpTable();
        table.LoadFile("Design/expTable");
        Assert.Equal(0, table.GetExp(1));
        Assert.Equal(300, table.GetExp(3));
        // Level 1 needs 0 and level 3 needs 300. A level past the table's end gives -1.
        Assert.Equal(-1, table.GetExp(1000));
    }

    [Fact]
    public void CommonDataSurvivesARestart()
    {
        Play.Start("Attribute");
        XCommonData data = new XCommonData();
        data.totalMoney = 1234;
        data.bestScore = 99;
        data.lastScore = 42;
        XDataSlot slot = data.GetDataSolt(1);
        slot.m_state = XDataSlot.State.USED;
        slot.m_level = 4;
        slot.m_unitSkin = "ChinaFishSkin2_1";
        slot.m_skillPoint.m_STR = 7;
        data.Save();

        // A fresh XCommonData reads back what Save stored, just as a new game run would.
        XCommonData restarted = new XCommonData();
        restarted.Load();
        Assert.Equal(1234, restarted.totalMoney);
        Assert.Equal(99, restarted.bestScore);
        Assert.Equal(42, restarted.lastScore);
        XDataSlot loaded = restarted.GetDataSolt(1);
        Assert.Equal(XDataSlot.State.USED, loaded.m_state);
        Assert.Equal(4, loaded.m_level);
        Assert.Equal("ChinaFishSkin2_1", loaded.m_unitSkin);
        Assert.Equal(7, loaded.m_skillPoint.m_STR);
        // Slot 2 was never set, so it loads with the LOCKED state.
        Assert.Equal(XDataSlot.State.LOCKED, restarted.GetDataSolt(2).m_state);
    }
}
