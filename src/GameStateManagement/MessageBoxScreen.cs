using Microsoft.Xna.Framework;

namespace GameStateManagement
{
    /// <summary>
    /// A question in a PopupBoxScreen: select accepts it, cancel closes it without accepting.
    /// </summary>
    class MessageBoxScreen : PopupBoxScreen
    {
        public MessageBoxScreen(string message) : base(message, 1, true) { }

        public override void HandleInput(InputState input)
        {
            PlayerIndex playerIndex;
            if (input.IsMenuCancel(ControllingPlayer, out playerIndex))
                ExitScreen();
            else
                base.HandleInput(input);
        }
    }
}
