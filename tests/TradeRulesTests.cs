/*
 * Checks the trading rules: PlanetPrices' random price and stock bands, the trade center's
 * refusals, the top laser level, the retiring and shipyard limits, and the HighScoreManager table.
 * The first test needs no harness. The rest dock through PlanetTests.Dock or open the main menu,
 * then check credits, counts and popup text after each press.
 */
using System.Linq;
using DorvaBex.Objects;
using DorvaBex.Parse;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class TradeRulesTests
    {
        [Fact]
        public void PricesFallInTheirBandsAndLowStockIsNotTakenFrom()
        {
            // Prices and counts are random, so 50 fresh sets are checked.
            for (int i = 0; i < 50; i++)
            {
                PlanetPrices prices = new PlanetPrices();
                Assert.All(prices.PlanetElementCounts, c => Assert.InRange(c, 12, 99));
                // The first three prices fall from 50 to 249, the next two from 200 to 499 and the
                // rest from 800 to 1399.
                Assert.All(prices.PlanetElementPrices.Take(3), p => Assert.InRange(p, 50, 249));
                Assert.All(prices.PlanetElementPrices.Skip(3).Take(2), p => Assert.InRange(p, 200, 499));
                Assert.All(prices.PlanetElementPrices.Skip(5), p => Assert.InRange(p, 800, 1399));
                prices.PlanetElementCounts = new[] { 30, 12, 31, 30, 30, 30, 30 };
                // Counts of 30 and 12 stay as they are, while 31 may fall but not below 2.
                prices.DecreaseCounts();
                Assert.Equal(new[] { 30, 12 }, prices.PlanetElementCounts.Take(2));
                Assert.True(prices.PlanetElementCounts[2] >= 2);
            }
        }

        [Fact]
        public void TradingIsRefusedWithoutCreditsOrCargoSpace()
        {
            using (GameHarness h = new GameHarness())
            {
                PlanetTests.Dock(h);
                h.Press(Keys.Enter);
                TradeScreen trade = h.WaitFor<TradeScreen>();
                PlanetPrices london = GameHarness.Field<PlanetPrices[]>(trade, "Prices")[0];
                Entity ship = h.Screens.Player;
                int price = london.PlanetElementPrices[0];

                // With credits set to exactly the price, the buy is refused, so a purchase needs
                // more than the price.
                ship.ChangeCredits(price - ship.Credits);
                h.Press(Keys.X);
                Assert.Equal(0, ship.Elements[0]);
                Assert.Equal(price, ship.Credits);

                ship.ChangeCredits(1000000);
                // A full hold blocks buying.
                ship.Elements[1] = ship.CargoSpace;
                h.RunFor(0.2);
                h.Press(Keys.X);
                Assert.Equal(0, ship.Elements[0]);

                // With 2 cargo slots free and stock 50, buying all takes 2 and leaves 48.
                ship.Elements[1] = ship.CargoSpace - 2;
                london.PlanetElementCounts[0] = 50;
                h.RunFor(0.2);
                h.Press(Keys.R, Keys.X);
                Assert.Equal(2, ship.Elements[0]);
                Assert.Equal(48, london.PlanetElementCounts[0]);

                h.RunFor(0.2);
                // With the hold full again, buy-all shows the refusal popup.
                h.Press(Keys.R, Keys.X);
                Assert.Equal("Cannot buy! Not enough credits or none left!\n    OK", GameHarness.Field<string>(h.WaitFor<PopupBoxScreen>(), "message"));
            }
        }

        [Fact]
        public void LaserStopsAtLevelThreeRetiringNeedsMoreThanItsPriceAndShipsNeedTheFullCost()
        {
            using (GameHarness h = new GameHarness())
            {
                PlanetTests.Dock(h);
                Entity ship = h.Screens.Player;

                // Exactly 20000, the level 2 price, does not buy the upgrade.
                ship.ChangeCredits(20000 - ship.Credits);
                h.Choose(4);
                Assert.Equal(1, ship.LaserWidth);
                ship.ChangeCredits(1000000);
                // At LaserWidth 3, picking the upgrade changes neither the width nor the credits:
                // 20000 + 1000000 = 1020000.
                ship.LaserWidth = 3;
                h.Press(Keys.Enter);
                Assert.Equal(3, ship.LaserWidth);
                Assert.Equal(1020000, ship.Credits);

                // Entries are picked with 250000 credits and then with exactly 1000000; EndState
                // stays 0 and the planet menu stays on top, so neither pick retires the ship.
                ship.ChangeCredits(250000 - ship.Credits);
                h.Press(Keys.Down);
                h.Press(Keys.Down);
                h.Press(Keys.Enter);
                h.Press(Keys.Down);
                ship.ChangeCredits(1000000 - ship.Credits);
                h.Press(Keys.Enter);
                Assert.IsType<PlanetMenuScreen>(h.Top);
                Assert.Equal(0, ship.EndState);

                h.Choose(5);
                ShipyardScreen yard = h.WaitFor<ShipyardScreen>();
                // Zero credits, so no ship on offer can be afforded.
                ship.ChangeCredits(-ship.Credits);
                h.RunUntil(() =>
                {
                    h.Press(Keys.Right);
                    return GameHarness.Field<string>(yard, "newShip") != "New ship: Barge";
                });
                int cost = GameHarness.Field<int>(yard, "totalCost");
                // Substring(10) drops the "New ship: " prefix, which is 10 characters long.
                string name = GameHarness.Field<string>(yard, "newShip").Substring(10);
                // totalCost is the new ship's Value less 5000 for the Barge traded in.
                Assert.Equal(GameHarness.Field<System.Collections.Generic.List<DorvaBex.AI.Mob>>(yard, "Mobs").First(m => m.MyShip.Name == name).MyShip.Value - 5000, cost);
                h.Press(Keys.X);
                h.WaitFor<MessageBoxScreen>();
                h.Press(Keys.Enter);
                Assert.Equal("Not enough credits!\n    OK", GameHarness.Field<string>(h.WaitFor<PopupBoxScreen>(), "message"));
                // A refused purchase keeps the same player Entity.
                Assert.Same(ship, h.Screens.Player);
            }
        }

        [Fact]
        public void HighScoresRankBestFirstInFiveRows()
        {
            using (GameHarness h = new GameHarness())
            {
                h.MainMenu();
                HighScoreManager fresh = new HighScoreManager();
                fresh.AddScore("Barge", 100);
                fresh.AddScore("Hauler", 300);
                fresh.AddScore("Falcon", 50);
                // A manager with no stored scores ranks its scores highest first and fills the
                // table to five rows with empty ones.
                Assert.Equal(new[] { "1. 300cr. with a Hauler", "2. 100cr. with a Barge", "3. 50cr. with a Falcon",
                                     "4.  <empty>", "5.  <empty>" }, fresh.Read().Split('\n'));

                HighScoreManager scores = new HighScoreManager();
                scores.AddScore("Barge", 100);
                // Only Barge 100 is stored before the next manager runs.
                scores.Write();

                scores = new HighScoreManager();
                scores.AddScore("Hauler", 300);
                scores.AddScore("Falcon", 200);
                scores.AddScore("Tie", 200);
                scores.AddScore("Falcon", 50);
                scores.Write();

                // The 100 written earlier is kept alongside the four new scores, and between the
                // two 200s the one added later, Tie, ranks first.
                string[] rows = new HighScoreManager().Read().Split('\n');
                Assert.Equal(new[] { "1. 300cr. with a Hauler", "2. 200cr. with a Tie", "3. 200cr. with a Falcon",
                                     "4. 100cr. with a Barge", "5. 50cr. with a Falcon" }, rows);

                scores = new HighScoreManager();
                scores.AddScore("Low", 10);
                // With five stored scores all above 10, Low does not make the table.
                Assert.DoesNotContain("Low", scores.Read());
            }
        }
    }
}
