/*
 * Tracks keyboard and gamepad input across frames so a press registers only on the frame it
 * begins. Update copies the current states into the Last arrays and reads fresh ones; the query
 * methods then compare current against last for a given player, or for all players when the
 * controlling player is null. The menu and pause queries combine one key with one or two buttons.
 * Update has to run once per frame before any query is made.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace GameStateManagement
{
    /// <summary>
    /// Keeps this frame's and last frame's keyboard and gamepad states for the four players, so a
    /// press counts once, on the frame it begins. The keyboard answers for every player.
    /// </summary>
    public class InputState
    {
        /// <summary>
        /// One slot per PlayerIndex value; the loops cast the index i straight to PlayerIndex.
        /// </summary>
        public const int MaxInputs = 4;

        public readonly KeyboardState[] CurrentKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] CurrentGamePadStates = new GamePadState[MaxInputs];
        public readonly KeyboardState[] LastKeyboardStates = new KeyboardState[MaxInputs];
        public readonly GamePadState[] LastGamePadStates = new GamePadState[MaxInputs];
        /// <summary>
        /// Set once a pad has been seen connected; nothing here clears it, so it stays true after
        /// the pad is unplugged.
        /// </summary>
        public readonly bool[] GamePadWasConnected = new bool[MaxInputs];

        public void Update()
        {
            // The keyboard is read once, so all four slots hold the same snapshot for this frame.
            KeyboardState keyboard = Keyboard.GetState();
            for (int i = 0; i < MaxInputs; i++)
            {
                // Calling Update twice in one frame would copy the current state into last and
                // hide every press that began in that frame.
                LastKeyboardStates[i] = CurrentKeyboardStates[i];
                LastGamePadStates[i] = CurrentGamePadStates[i];

                CurrentKeyboardStates[i] = keyboard;
                CurrentGamePadStates[i] = GamePad.GetState((PlayerIndex)i);

                if (CurrentGamePadStates[i].IsConnected)
                    GamePadWasConnected[i] = true;
            }
        }

        /// <summary>
        /// With no controlling player, a press by anyone counts, and playerIndex says whose it was.
        /// </summary>
        public bool IsNewKeyPress(Keys key, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // All keyboard slots are equal, so with no controlling player a key press matches at i
            // = 0 and playerIndex comes back as One.
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                if ((controllingPlayer == null || controllingPlayer == playerIndex) &&
                    CurrentKeyboardStates[i].IsKeyDown(key) && LastKeyboardStates[i].IsKeyUp(key))
                    return true;
            }
            // Only there to fill the out parameter; on false it carries no meaning.
            playerIndex = PlayerIndex.One;
            return false;
        }

        public bool IsNewButtonPress(Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            for (int i = 0; i < MaxInputs; i++)
            {
                playerIndex = (PlayerIndex)i;
                if ((controllingPlayer == null || controllingPlayer == playerIndex) &&
                    CurrentGamePadStates[i].IsButtonDown(button) && LastGamePadStates[i].IsButtonUp(button))
                    return true;
            }
            playerIndex = PlayerIndex.One;
            return false;
        }

        bool IsNewPress(Keys key, Buttons button, PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // When the key matches, the button check is skipped; when it doesn't, the button call
            // overwrites playerIndex with its own result.
            return IsNewKeyPress(key, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(button, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Enter, Space, A or Start.
        /// </summary>
        public bool IsMenuSelect(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            return IsNewPress(Keys.Space, Buttons.A, controllingPlayer, out playerIndex) ||
                   IsNewPress(Keys.Enter, Buttons.Start, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, B or Back.
        /// </summary>
        public bool IsMenuCancel(PlayerIndex? controllingPlayer, out PlayerIndex playerIndex)
        {
            // Back has no keyboard counterpart, so only the pads are asked about it.
            return IsNewPress(Keys.Escape, Buttons.B, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Back, controllingPlayer, out playerIndex);
        }

        public bool IsMenuUp(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(Keys.Up, Buttons.DPadUp, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickUp, controllingPlayer, out playerIndex);
        }

        public bool IsMenuDown(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            return IsNewPress(Keys.Down, Buttons.DPadDown, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.LeftThumbstickDown, controllingPlayer, out playerIndex);
        }

        /// <summary>
        /// Escape, Back or Start.
        /// </summary>
        public bool IsPauseGame(PlayerIndex? controllingPlayer)
        {
            PlayerIndex playerIndex;
            // Escape also cancels and Start also selects, so one press can satisfy this check and
            // a menu check; whichever screen asks decides what happens.
            return IsNewPress(Keys.Escape, Buttons.Back, controllingPlayer, out playerIndex) ||
                   IsNewButtonPress(Buttons.Start, controllingPlayer, out playerIndex);
        }
    }
}
