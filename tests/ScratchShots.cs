using System.IO;
using DorvaBex.Objects;
using GameStateManagement;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;
namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class ScratchShots
    {
        static void Shot(GameHarness h, string name)
        {
            h.Frame();
            var gd = h.Game.GraphicsDevice;
            int w = gd.PresentationParameters.BackBufferWidth, hh = gd.PresentationParameters.BackBufferHeight;
            Color[] data = new Color[w * hh];
            gd.GetBackBufferData(data);
            using (var t = new Texture2D(gd, w, hh)) { t.SetData(data); using (var f = File.Create("/tmp/shots/" + name + ".png")) t.SaveAsPng(f, w, hh); }
        }
        [Fact]
        public void Shots()
        {
            Directory.CreateDirectory("/tmp/shots");
            using (GameHarness h = new GameHarness())
            {
                var game = h.NewGame();
                Shot(h, "01space");
                h.Press(Keys.Y); h.WaitFor<PlanetMenuScreen>(); Shot(h, "02planet");
                h.Press(Keys.Enter); h.WaitFor<TradeScreen>(); Shot(h, "03trade");
                h.Press(Keys.Up); h.WaitFor<PopupBoxScreen>(); Shot(h, "04compare");
                h.Press(Keys.Enter); h.WaitFor<TradeScreen>(); h.Press(Keys.Y); h.WaitFor<PlanetMenuScreen>();
                h.Choose(3); h.WaitFor<ShipyardScreen>(); h.Press(Keys.Right); h.RunFor(0.6); h.Press(Keys.Right); h.RunFor(0.6); Shot(h, "05shipyard");
                h.Press(Keys.X); h.WaitFor<MessageBoxScreen>(); Shot(h, "06buy");
                h.Press(Keys.Escape); h.WaitFor<ShipyardScreen>(); h.Press(Keys.Y); h.WaitFor<PlanetMenuScreen>();
                h.Press(Keys.Down); h.Press(Keys.Down); h.Press(Keys.Down); h.Press(Keys.Down); h.Press(Keys.Down);
                h.Press(Keys.Enter); h.WaitFor<GameplayScreen>(); h.RunFor(1); Shot(h, "07autopilot");
                MiningTests.FlyToAsteroid(h, game); h.Screens.Player.GoingToWayPoint = false; h.Screens.Player.Acceleration = 0; h.Frame(); Shot(h, "08overasteroid");
                h.Press(Keys.X); h.WaitFor<MiningScreen>(); h.RunFor(1.5); Shot(h, "09mining");
                h.Press(Keys.Escape); 
            }
            using (GameHarness h = new GameHarness())
            {
                MobManager mobs;
                EncounterTests.MeetEnemy(h, out mobs); Shot(h, "10encounter");
                h.Press(Keys.Enter); h.WaitFor<MessageBoxScreen>(); h.Press(Keys.Enter); h.WaitFor<CombatScreen>(); h.RunFor(4); h.Hold(Keys.Space); h.RunFor(0.3); Shot(h, "11combat");
                h.Release(Keys.Space);
                h.Screens.Player.SetDamage(100000); h.WaitFor<GameOverMenuScreen>(); Shot(h, "12gameover");
            }
            using (GameHarness h = new GameHarness())
            {
                h.NewGame(); h.Press(Keys.Escape); h.WaitFor<PauseMenuScreen>(); Shot(h, "13pause");
                h.Choose(1); Shot(h, "14trialsave");
                h.Press(Keys.Escape); h.WaitFor<GameplayScreen>();
                h.Press(Keys.Y); h.WaitFor<PlanetMenuScreen>(); h.Screens.Player.ChangeCredits(300000); h.Choose(6); h.WaitFor<CheapRetireScreen>(); Shot(h, "15retire");
                h.Press(Keys.Enter); h.RunFor(0.3); Shot(h, "16loading");
                h.WaitFor<MainMenuScreen>(); h.Choose(2); h.WaitFor<PopupBoxScreen>(); Shot(h, "17scores");
            }
        }
    }
}
