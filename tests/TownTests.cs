using UnityEngine;
using Xunit;

public class TownTests {

    [Fact]
    public void TownSpawnsItsStartVillagersAndEarnsIncomePerVillager() {
        Play.Scene("village");
        TownCenter town = Play.Get<TownCenter>("TownCenter");
        int start = town.coins;
        Host.Run(5.0f);
        Assert.Equal(3, town.population);
        // incomeRate 5 a second for each of the 3 villagers, 1 each paid every 0.2 s or so (the frame phase decides).
        int paid = town.coins - start;
        Assert.True(paid % 3 == 0 && paid >= 4 * 15 && paid <= 5 * 15, "paid " + paid);
    }
}
