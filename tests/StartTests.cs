/*
 * Checks the start of the program: the window title and the 1280 x 720 back buffer, the
 * press-start screen, the main menu with a ready save device, and the exit prompt, where
 * cancelling keeps the game running and accepting requests exit.
 */
using System.Linq;
using GameStateManagement;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace DorvaBex.Tests
{
    [Collection("Game")]
    public class StartTests
    {
        [Fact]
        public void StartShowsPressStartThenChoosingTheDeviceOpensTheMainMenu()
        {
            using (GameHarness h = new GameHarness())
            {
                Assert.Equal(Program.Name, h.Game.Window.Title);
                Assert.Equal(1280, h.Game.GraphicsDevice.PresentationParameters.BackBufferWidth);
                Assert.Equal(720, h.Game.GraphicsDevice.PresentationParameters.BackBufferHeight);
                h.WaitFor<PressStartScreen>();

                MainMenuScreen menu = h.MainMenu();

                Assert.True(Global.SaveDevice.IsReady);
                // Two screens are on the stack once the main menu shows.
                Assert.Equal(2, h.Screens.GetScreens().Length);
            }
        }

        [Fact]
        public void ExitAsksFirstCancelKeepsTheGameAcceptEndsIt()
        {
            using (GameHarness h = new GameHarness())
            {
                h.MainMenu();
                h.Choose(4);
                h.WaitFor<MessageBoxScreen>();
                // Escape cancels the prompt while the exit entry stays selected, so the Enter
                // below opens it again.
                h.Press(Keys.Escape);
                h.WaitFor<MainMenuScreen>();
                Assert.False(h.ExitRequested);

                h.Press(Keys.Enter);
                h.WaitFor<MessageBoxScreen>();
                h.Press(Keys.Enter);
                Assert.True(h.ExitRequested);
            }
        }
    }
}
