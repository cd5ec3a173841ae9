/*
 * Fires two single-player shots, at 70 and 120 degrees, and waits for the next-shot state between
 * them. It then loses the battle and reads replay2.xml from the data folder. The file must hold
 * exactly two Shoot nodes, with sub-rounds 1 and 2 in order, each carrying its angle to within one
 * degree.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

public class ReplayTests
{
    [Fact]
    public void SavedXmlHoldsTheShotsInOrderWithTheirAngles()
    {
        MBGame game = Fixture.Start(2);
        int[] angles = { 70, 120 };
        foreach (int angle in angles)
        {
            // Dragging toward angle + 180 shoots at angle. For example, a drag at 250 must be
            // recorded as about 70.
            BattleHost.Drag(game.CurActivePlayer, angle + 180, 6);
            for (int i = 0; i < 3000 && !game.IsWaitingForShot(); ++i)
            {
                BattleHost.Frames(1);
            }
        }
        game.Lose();
        // The replay file is read only after the battle has ended.
        XElement[] nodes = XElement.Load(Path.Combine(DataMgr.DataFolder, "replay2.xml")).Elements("node").ToArray();
        Assert.Equal(2, nodes.Length);
        for (int i = 0; i < 2; ++i)
        {
            Assert.Equal(i + 1, (int)nodes[i].Attribute("nSubRound"));
            Assert.Equal("Shoot", (string)nodes[i].Attribute("eActionType"));
            Assert.InRange((int)nodes[i].Attribute("nData1"), angles[i] - 1, angles[i] + 1);
        }
    }
}
