/*
 * Docks the starting ship at its planet and works through the planet menus: the spaceport's
 * refuel, repair, laser and waypoint entries, the trade center's buy and sell keys and price
 * comparison, the shipyard's trade-in, and retiring. Dock is shared with TradeRulesTests. It
 * starts a new game, presses Y at the spawn, which lies on the first planet, and waits for the
 * PlanetMenuScreen. Credits are checked against the 2500 a new game starts with.
 */
using System.Linq;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class PlanetTests
    {
        internal static PlanetMenuScreen Dock(GameHarness h)
        {
            h.NewGame();
            h.Press(Keys.Y);
            return h.WaitFor<PlanetMenuScreen>();
        }

        [Fact]
        public void SpaceportRefuelsRepairsSetsTheWaypointAndUpgradesTheLaser()
        {
            using (GameHarness h = new GameHarness())
            {
                h.NewGame();
                Entity ship = h.Screens.Player;
                // Fuel 5 and damage 10 set the costs checked below: 75 to refuel and 100 to
                // repair.
                ship.CurrentFuel = 5;
                ship.SetDamage(10);
                // 2500 + 47500 = 50000 credits before docking.
                ship.ChangeCredits(50000 - 2500);
                h.Press(Keys.Y);
                h.WaitFor<PlanetMenuScreen>();

                h.Choose(1);
                Assert.Equal(ship.MaxFuel, ship.CurrentFuel);
                Assert.Equal(50000 - 75, ship.Credits);
                h.Choose(1);
                Assert.Equal(ship.MaxStructure, ship.Structure);
                Assert.Equal(50000 - 75 - 100, ship.Credits);
                h.Choose(2);
                // Level 2 costs 20000, leaving 50000 - 75 - 100 - 20000 = 29825.
                Assert.Equal(2, ship.LaserWidth);
                Assert.Equal(50000 - 175 - 20000, ship.Credits);
                // The upgrade entry now offers the next level at its own price.
                Assert.Equal("Upgrade miner laser to Level 3: 30000 cr.", GameHarness.Field<MenuEntry>(h.Top, "upgradeMenuEntry").Text);
                Assert.Equal("Set travel waypoint to: Planet London", GameHarness.Field<MenuEntry>(h.Top, "waypointMenuEntry").Text);
                // The waypoint entry names Planet London here, and choosing it sets that waypoint;
                // entry 0 then sets Planet Manhattan and starts the ship heading there.
                h.Choose(1);
                Assert.Equal("Planet London", ship.WayPointName);
                h.Choose(0);
                Assert.Equal("Planet Manhattan", ship.WayPointName);
                Assert.True(ship.GoingToWayPoint);

                h.Choose(3);
                h.WaitFor<GameplayScreen>();
                Vector2 docked = ship.Pos;
                h.RunFor(0.5);
                // Leaving the planet with GoingToWayPoint set moves the ship within half a second.
                Assert.NotEqual(docked, ship.Pos);
            }
        }

        [Fact]
        public void TradeCenterBuysAndSellsOneOrAllAndComparesPrices()
        {
            using (GameHarness h = new GameHarness())
            {
                Dock(h);
                h.Press(Keys.Enter);
                TradeScreen trade = h.WaitFor<TradeScreen>();
                // Opening the trade center puts only one TradeScreen on the stack.
                Assert.Single(h.Screens.GetScreens().OfType<TradeScreen>());

                Entity ship = h.Screens.Player;
                // Prices[0] belongs to Planet London, where Dock leaves the ship.
                DorvaBex.Parse.PlanetPrices london = GameHarness.Field<DorvaBex.Parse.PlanetPrices[]>(trade, "Prices")[0];
                int price = london.PlanetElementPrices[0], stock = london.PlanetElementCounts[0];

                h.Press(Keys.X);
                Assert.Equal(1, ship.Elements[0]);
                Assert.Equal(stock - 1, london.PlanetElementCounts[0]);
                Assert.Equal(2500 - price, ship.Credits);
                h.RunFor(0.2);
                // B sells one back at the price it was bought for, so credits return to 2500; the
                // 0.2 s waits keep the presses apart.
                h.Press(Keys.B);
                Assert.Equal(0, ship.Elements[0]);
                Assert.Equal(2500, ship.Credits);

                h.RunFor(0.2);
                h.Press(Keys.R, Keys.X);
                // Buying all is limited by credits, cargo space and stock; with price 200, 36
                // cargo and stock 40 it buys min(12, min(36, 40)) = 12 and leaves 100 credits.
                int bought = System.Math.Min(2500 / price, System.Math.Min(ship.CargoSpace, stock));
                Assert.Equal(bought, ship.Elements[0]);
                Assert.Equal(2500 - bought * price, ship.Credits);
                h.RunFor(0.2);
                h.Press(Keys.R, Keys.B);
                Assert.Equal(0, ship.Elements[0]);
                // Selling all returns the stock to what it was before any trade.
                Assert.Equal(stock, london.PlanetElementCounts[0]);

                h.Press(Keys.Up);
                string comparison = GameHarness.Field<string>(h.WaitFor<PopupBoxScreen>(), "message");
                Assert.Contains("Planet Manhattan", comparison);
                // The comparison lists the other planets, not the one the ship is docked at.
                Assert.DoesNotContain("Planet London", comparison);
                h.Press(Keys.Enter);
                h.WaitFor<TradeScreen>();
                h.Press(Keys.Y);
                h.WaitFor<PlanetMenuScreen>();
            }
        }

        [Fact]
        public void ShipyardTradesTheBargeInForAnotherShip()
        {
            using (GameHarness h = new GameHarness())
            {
                Dock(h);
                Entity old = h.Screens.Player;
                // 2500 + 100000 = 102500 credits.
                old.ChangeCredits(100000);
                Vector2 position = old.Pos;
                h.Choose(3);
                h.WaitFor<ShipyardScreen>();

                string name = null;
                // Right cycles the ship on offer until it is no longer the Barge.
                h.RunUntil(() =>
                {
                    h.Press(Keys.Right);
                    name = GameHarness.Field<string>(h.Top, "newShip");
                    return name != "New ship: Barge";
                });
                h.Press(Keys.X);
                h.WaitFor<MessageBoxScreen>();
                h.Press(Keys.Enter);
                h.WaitFor<PopupBoxScreen>();

                Entity ship = h.Screens.Player;
                Assert.NotSame(old, ship);
                Assert.Equal(name, "New ship: " + ship.Name);
                Assert.Equal(position, ship.Pos);
                Assert.Equal(old.WayPointName, ship.WayPointName);
                // The old ship's Value is traded in, so credits fall from 102500 by the new Value
                // less the old one.
                Assert.Equal(102500 - (ship.Value - old.Value), ship.Credits);
            }
        }

        [Fact]
        public void RetiringRecordsTheScoreAndLeadsBackToTheMainMenu()
        {
            using (GameHarness h = new GameHarness())
            {
                Dock(h);
                // Retiring with the starting 2500 credits is refused, and the planet menu stays on
                // top.
                h.Choose(6);
                Assert.IsType<PlanetMenuScreen>(h.Top);

                h.Screens.Player.ChangeCredits(2000000);
                h.Choose(1);
                h.WaitFor<ExpensiveRetireScreen>();
                // The score records the credits at retirement: 2500 + 2000000 = 2002500.
                Assert.Contains("2002500cr. with a Barge", new HighScoreManager().Read());

                h.Press(Keys.Enter);
                h.WaitFor<MainMenuScreen>();
            }
        }
    }
}
