/*
 * Sets up the game window and graphics device, registers the screen manager and a hidden bloom
 * component, and loads music, sound effects, UI positions and message strings into Global. All of
 * this happens in the constructor, so Global's lists are filled before the first screen is pushed
 * at its end. LoadContent then fills the content cache with a fixed list of textures. Draw clears
 * to black before the components draw over it.
 */
#region Using Statements
using System;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GameStateManagement;
using DorvaBex.Objects;
using DorvaBex.AI;

#endregion

namespace DorvaBex
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Core : Microsoft.Xna.Framework.Game
    {
        /// <summary>
        /// The device manager, screen manager and bloom component are created in the constructor
        /// and kept for the life of the game.
        /// </summary>
        GraphicsDeviceManager graphics;
        ScreenManager screenManager;
        BloomComponent bloom;

        public Core()
        {
            Content.RootDirectory = "Content";

            //Setup the back buffer
            graphics = new GraphicsDeviceManager(this);
            // The back buffer is 1280 by 720 with multisampling requested; the handler below sets
            // the sample count when the device settings are prepared.
            graphics.PreferredBackBufferWidth = 1280;
            graphics.PreferredBackBufferHeight = 720;
            graphics.PreferMultiSampling = true;
            // With no device yet MonoGame asks for 32 samples, more than most drivers give.
            graphics.PreparingDeviceSettings += (s, e) =>
                e.GraphicsDeviceInformation.PresentationParameters.MultiSampleCount = 4;

            // Commits the size, multisampling and settings handler set above.
            graphics.ApplyChanges();

            //BLOOM
            screenManager = new ScreenManager(this);
            Components.Add(screenManager);
            bloom = new BloomComponent(this);
            // Bloom starts hidden, so it takes no part in drawing until something sets Visible;
            // its settings come from the first preset.
            bloom.Visible = false;
            Components.Add(bloom);
            bloom.Settings = BloomSettings.PresetSettings[0];
            // With a variable time step, Update runs once per drawn frame, and vertical sync ties
            // the frame rate to the display refresh.
            IsFixedTimeStep = false;
            graphics.SynchronizeWithVerticalRetrace = true;

            // Activate the first screens
            Song beginning = Content.Load<Song>("Audio/Music/MenuIntro");
            
            // ContentManager caches by asset name, so this load returns the same Song instance
            // already held in beginning.
            Global.MenuTheme = Content.Load<Song>("Audio/Music/MenuIntro");
            Global.PauseTheme = Content.Load<Song>("Audio/Music/MenuPause");
            Global.PlanetTheme = Content.Load<Song>("Audio/Music/MenuPlanet");
            Global.Flight1 = Content.Load<Song>("Audio/Music/Flight1");
            Global.Flight2 = Content.Load<Song>("Audio/Music/Flight2");
            Global.Flight3 = Content.Load<Song>("Audio/Music/Flight3");

            Global.sfxBurn = Content.Load<SoundEffect>("Audio/SFX/Engine/engineburn");
            Global.sfxAlarm = Content.Load<SoundEffect>("Audio/SFX/Ship/alarm");
            Global.sfxLanding = Content.Load<SoundEffect>("Audio/SFX/Ship/docking");
            // Loads radio1 through radio4 in order, appending four clips to sfxRadio.
            for (int i = 1; i <= 4; i++)
            {
                SoundEffect radio = Content.Load<SoundEffect>("Audio/SFX/Ship/radio" + i);
                Global.sfxRadio.Add(radio);
            }
            // UIPositions is a list, so each point's index is its place in this sequence: 0 to 2
            // share (926, 610), 3 is (280, 490), 15 to 17 share (772, 610), and the last, 18, is
            // (280, 500).
            Global.UIPositions.Add(new Vector2(926, 610));
            Global.UIPositions.Add(new Vector2(926, 610));
            Global.UIPositions.Add(new Vector2(926, 610));

            Global.UIPositions.Add(new Vector2(280, 490));
            Global.UIPositions.Add(new Vector2(280, 520));
            Global.UIPositions.Add(new Vector2(280, 520));
            Global.UIPositions.Add(new Vector2(280, 520));
            Global.UIPositions.Add(new Vector2(280, 520));
            Global.UIPositions.Add(new Vector2(280, 565));
            Global.UIPositions.Add(new Vector2(350, 565));
            Global.UIPositions.Add(new Vector2(430, 565));
            Global.UIPositions.Add(new Vector2(495, 565));
            Global.UIPositions.Add(new Vector2(555, 565));
            Global.UIPositions.Add(new Vector2(625, 565));
            Global.UIPositions.Add(new Vector2(695, 565));
            Global.UIPositions.Add(new Vector2(772, 610));
            Global.UIPositions.Add(new Vector2(772, 610));
            Global.UIPositions.Add(new Vector2(772, 610));
            Global.UIPositions.Add(new Vector2(280, 500));

            // The messages take indexes 0 to 6 in the order added; the first spans two lines
            // through Environment.NewLine.
            Global.strings.Add("You have run out of FUEL! You were towed for 5000cr." + System.Environment.NewLine + "Watch your fuel monitor!");
            Global.strings.Add("WARNING: Manual controls are now unavailable.");
            Global.strings.Add("Dock at a planet to set a travel waypoint.");
            Global.strings.Add("Move away from planet to target your waypoint.");
            Global.strings.Add("PRESS     to DOCK at this planet!");
            Global.strings.Add("Press   ");
            Global.strings.Add("Waypoint:");
            
            // The first screen gets the intro song loaded above; null is passed as the controlling
            // player.
            screenManager.AddScreen(new PressStartScreen(beginning), null);
        }
            
        /// <summary>
        /// Loaded once in LoadContent only to fill the content cache, so later loads of these names
        /// return the cached asset.
        /// </summary>
        readonly static string[] preloadAssets =
        {
            "gradient",
            "uiGame",
            "arrow",
            "background",
            "combatDiv",
            "combathealth",
            "sback",
            "startup",
            "stats",
            "tback",
            "Background/bg1",
            "Background/bg2",
            "Background/bg3",
            "Background/bg4",
            "BlockTextures/a",
            "BlockTextures/g",
            "BlockTextures/i",
            "BlockTextures/k",
            "BlockTextures/n",
            "BlockTextures/p",
            "BlockTextures/r",
            "BlockTextures/s",
            "BlockTextures/t",
            "BlockTextures/u",
            "BlockTextures/w",
            "BlockTextures/x",
            "BlockTextures/y",
            "BlockTextures/z",
        };

        /// <summary>
        /// Sets the title before base.Initialize, which initializes the added components and then
        /// calls LoadContent.
        /// </summary>
        protected override void Initialize()
        {
            //Name window
            Window.Title = Program.Name;
            
            //Initialize API
            base.Initialize();
        }
        protected override void LoadContent()
        {
            // Each name is loaded as object, so no asset type is checked here; a missing asset
            // throws during startup.
            foreach (string asset in preloadAssets)
            {
                Content.Load<object>(asset);
            }
        }
        protected override void Draw(GameTime gameTime)
        {
            // Clears to black, then base.Draw draws each visible component, so the screens paint
            // over this background.
            GraphicsDevice.Clear(Color.Black);
                base.Draw(gameTime);
        }
    }
}
