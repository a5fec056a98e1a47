using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using System.IO;
using System.Xml;
using System.Globalization;
using System.Diagnostics;
using EasyStorage; //saving to xbox 360
using ProjectMercury;
using ProjectMercury.Renderers;
using DorvaBex;
using DorvaBex.Parse;
using DorvaBex.Objects;

namespace GameStateManagement
{
    class GameplayScreen : GameScreen
    {
        //used for various things around the game
        GameWorld gameworld = new GameWorld();
        //used to store all the block data
        public TextureData[] picInfo;
        //used to store all the blocks
        Block[] allBlocks = new Block[26];
        //used to store all the textures
        Texture2D[] blockTextures = new Texture2D[26];
        //tiles of the asteroid currently in view, used for mining
        Block[,] asteroidTiles = new Block[128, 128];

        const string cSpaceTile = "SpaceTile";
        
        //ContentManager to load all the game stuff
        ContentManager content;
        //drawing the cargo manifest
        SpriteBatch spriteBatch;
        //fonts for use in the game
        SpriteFont debugFont;
        SpriteFont uiFont;
        SpriteFont notifyFont;
        SpriteFont planetFont;
        //xbox 360 buttons
        Texture2D xboxA, xboxB, xboxX, xboxY;
        //user interface
        Texture2D uiGame;
        //notificaon bar
        Texture2D notifyBg, notifyBgSmall;
        //used to highlight a tile in mining
        Texture2D highlightTile;
        Texture2D highlightTileRed;
        //stats HUB
        Texture2D stats;
        //waypoint arrow
        Texture2D arrow;
        //background stars
        Texture2D[] SpaceBg = new Texture2D[4];
        //manages mobs
        MobManager mobManager;
        //used for eye_in_the_sky
        Camera m_camera;
        //BLOOM HO!
        BloomComponent bloom;
        //used to draw around the "window" only, not things off screen.
        const int MapWidth = 1024;
        const int MapHeight = 1024;
        //the bounds of the asteroid being mined, used for scrolling the mining grid.
        int astUpBoundX = 0, astUpBoundY = 0;
        //the trasparent block that highlights a tile
        Block highlightBlock, highlightBlockRed;
        Vector2[] PlanetLocations;
        string[] PlanetNames;
        PlanetPrices[] PlanetTrading;
        //2 dags
        const int MaxSuns = 2;
        //5 planets
        const int MaxPlanets = 5;
        //30 secs until trading prices change, also used for durations in the game
        const int maxTime = 30;
        //used to check for pausing
        float pauseAlpha;
        //used to make the LAZOR, I mean Ship Burn thruster (FLAME ON!)
        SoundEffectInstance soundBurnInstance;
        //used to draw the particles
        Renderer myRenderer;
        ParticleEffect myEffect;
        //timer
        Stopwatch watch = new Stopwatch();
        bool explode = false;
        /// <summary>
        /// Returns the first game component of type T.
        /// </summary>
        T FindComponent<T>()
        {
            // First() throws if no BloomComponent has been added to the game.
            return Game.Components.OfType<T>().First();
        }
        //record the planet you are docked at
        int CurrentDock = -1;
        //check if we started playing music
        bool startedPlaying = false;
        List<SoundEffectInstance> sfxRadioInstance = new List<SoundEffectInstance>();
        Vector2 nullVec = new Vector2(-1,-1);
        public int saveToLoad = -1;
        List<Vector2> bgVec = new List<Vector2>();
        public GameplayScreen(int save)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            saveToLoad = save;
        }
        void LoadBlockTextures()
        {
            //load up textures that are never moving.
            for (int t1 = 0; t1 <= 25; t1++)
            {
                //if the texture is missing, leave the slot empty
                try
                {
                    blockTextures[t1] = content.Load<Texture2D>("BlockTextures/" + Program.GetTextureName(t1));
                }
                catch
                {
                    blockTextures[t1] = null;
                }
            }
        }
        void LoadSpaceBackgrounds()
        {
            SpaceBg[0] = content.Load<Texture2D>("Background/bg1");
            SpaceBg[1] = content.Load<Texture2D>("Background/bg2");
            SpaceBg[2] = content.Load<Texture2D>("Background/bg3");
            SpaceBg[3] = content.Load<Texture2D>("Background/bg4");
        }
        void LoadAllBlocks()
        {
            //Loads all the blocks that will be the defaults
            for (int t1 = 0; t1 <= 25; t1++)
            {
                allBlocks[t1] = new Block();
                allBlocks[t1].Graphic = blockTextures[t1];
                allBlocks[t1].Name = picInfo[t1].Name;
                allBlocks[t1].Description = picInfo[t1].Desc;
                allBlocks[t1].Stackable = picInfo[t1].Stackable;
                allBlocks[t1].SetStrength(picInfo[t1].Strength);
                allBlocks[t1].Weight = picInfo[t1].Weight;
                allBlocks[t1].Frequency = picInfo[t1].Freq;
                allBlocks[t1].Slot = Convert.ToString(Program.GetTextureName(t1));
            }
        }    
        void LoadXMLBlockInfo()
        {
            picInfo = new TextureData[26];
            XmlReader reader = XmlReader.Create(TitleContainer.OpenStream("GameData\\TextureData.xml"), new XmlReaderSettings { CloseInput = true });
            int tNum = -1;
            //read up all xml data.
            //TextureData
            while (reader.Read())
            {
                XmlNodeType nType = reader.NodeType;
                // if node type is an element
                if (nType == XmlNodeType.Element)
                {
                    //if the node has a name of Asset, which is the first... might want to change that?
                    // An asset is a Block, eg Iron. Read the xml file for more detail
                    if (reader.Name == "Asset")
                    {
                        // Assets are numbered in file order, so the XML must list exactly 26 Asset
                        // elements in texture-slot order; a 27th overflows picInfo.
                        tNum++;
                        reader.MoveToNextAttribute();
                        // The first attribute is the slot; it is skipped because tNum already
                        // gives the index. Attribute order in the XML must match these reads.
                        reader.MoveToNextAttribute(); //no point reading the texture slot, we know already thats why we are iterating 0 to 25
                        picInfo[tNum].Name = reader.Value;
                        reader.MoveToNextAttribute();
                        picInfo[tNum].Desc = reader.Value;
                        reader.MoveToNextAttribute();
                        picInfo[tNum].Stackable = Convert.ToInt32(reader.Value);
                        reader.MoveToNextAttribute();
                        picInfo[tNum].Strength = Convert.ToSingle(reader.Value);
                        reader.MoveToNextAttribute();
                        picInfo[tNum].Weight = Convert.ToSingle(reader.Value);
                        reader.MoveToNextAttribute();
                        picInfo[tNum].Freq = Convert.ToSingle(reader.Value);
                    }
                }
            }
            reader.Close();
        }
        void CreatePlayerShip(string shipname)
        {
                        ScreenManager.Player = new Entity();

            //you will just get the barge if shipname is empty, 
            //that means you just started and have a small ship.
            ShipFile sFile;
            if (shipname == "")
                sFile = new ShipFile("GameData/Mobs/ForSale/Barge.txt");
            else
                sFile = new ShipFile("GameData/Mobs/ForSale/" + shipname + ".txt");
            sFile.Load();

            //set attribs
            ScreenManager.Player.SetSize(sFile.width, sFile.height);
            ScreenManager.Player.SetMaxFuel(10);
            ScreenManager.Player.Load();
            ScreenManager.Player.Value = sFile.value;
            string line;
            //add the block, parse looks through each line in the file, overwrite blocks are those different from the previous
            //its made this way to save XBOX HD space
            while ((line = sFile.NextBlock()) != "")
            {
                //create the block, and give it all the attribs from the age old forloop stored earlier.
                Block b = new Block();
                // The slot is looked up per line; a name GetTextureSlot cannot resolve fails here,
                // before the block is added.
                b.Graphic = blockTextures[DorvaBex.Program.GetTextureSlot(line)];
                b.Name = picInfo[DorvaBex.Program.GetTextureSlot(line)].Name;
                b.Description = picInfo[DorvaBex.Program.GetTextureSlot(line)].Desc;
                b.Stackable = picInfo[DorvaBex.Program.GetTextureSlot(line)].Stackable;
                b.SetStrength(picInfo[DorvaBex.Program.GetTextureSlot(line)].Strength);
                b.Weight = picInfo[DorvaBex.Program.GetTextureSlot(line)].Weight;
                b.Frequency = picInfo[DorvaBex.Program.GetTextureSlot(line)].Freq;
                //load the block and slow the ship down 
                ScreenManager.Player.LoadBlock(b);
                // Each loaded block slows the ship by 0.1, so larger ships have a lower top speed.
                ScreenManager.Player.TopSpeed -= 0.1f;
            }
            if (shipname == "")
            {
                ScreenManager.Player.Name = "Barge";
                // Starting money and zero damage apply only to a new game; loaded games set
                // credits and damage from the save afterwards.
                ScreenManager.Player.ChangeCredits(2500);
                ScreenManager.Player.SetDamage(0);
            }
            else
                ScreenManager.Player.Name = shipname;
        }
        void MakeMobs()
        {
            mobManager = new MobManager(ref blockTextures, ref picInfo, PlanetLocations, 106, 100, MapWidth, MapHeight);
        }
        void StartWatch()
        {
            watch = Stopwatch.StartNew();
        }
        double CheckWatch()
        {
            return watch.Elapsed.TotalSeconds;
        }
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");
            //attach events
            MediaPlayer.MediaStateChanged += new EventHandler<EventArgs>(MediaPlayer_MediaStateChanged);
            myRenderer = new SpriteBatchRenderer
            {
                GraphicsDeviceService = (IGraphicsDeviceService)ScreenManager.Game.Services.GetService(typeof(IGraphicsDeviceService))
            };
            //load particleeffect
            myEffect = content.Load<ParticleEffect>(@"EffectLibrary\BeamMeUp");
            // The effect must load its own content before Initialise, or its emitters have no
            // textures.
            myEffect.LoadContent(content); //uber fix for a f***ed up system
            myEffect.Initialise();
            myRenderer.LoadContent(content);
            for (int t = 0; t <= 3; t++)
            {
                sfxRadioInstance.Add(Global.sfxRadio[t].CreateInstance());
            }
            soundBurnInstance = Global.sfxBurn.CreateInstance();
            //populate the sounds
            spriteBatch = ScreenManager.SpriteBatch;
            LoadSpaceBackgrounds();
            LoadBlockTextures();
            LoadXMLBlockInfo();
            LoadAllBlocks();
            //load fonts
            debugFont = content.Load<SpriteFont>("debugFont");
            uiFont = content.Load<SpriteFont>("uiFont");
            notifyFont = content.Load<SpriteFont>("notifyFont");
            planetFont = content.Load<SpriteFont>("planetFont");
            //ui
            uiGame = content.Load<Texture2D>("uiGame");
            highlightTile = content.Load<Texture2D>("highlightTile");
            //set as a transparent block and overlay it over a tile in mining
            highlightBlock = new Block();
            highlightBlock.Graphic = highlightTile;
            highlightTileRed = content.Load<Texture2D>("highlightTileRed");
            highlightBlockRed = new Block();
            highlightBlockRed.Graphic = highlightTileRed;
            arrow = content.Load<Texture2D>("arrow");
            stats = content.Load<Texture2D>("stats");
            notifyBg = content.Load<Texture2D>("notifyBg");
            notifyBgSmall = content.Load<Texture2D>("notifyBgSmall");

            //load xbox buttons
            xboxA = content.Load<Texture2D>("Buttons///xboxControllerButtonA");
            xboxB = content.Load<Texture2D>("Buttons///xboxControllerButtonB");
            xboxX = content.Load<Texture2D>("Buttons///xboxControllerButtonX");
            xboxY = content.Load<Texture2D>("Buttons///xboxControllerButtonY");
            //set the total block width/height... takes up from MapWidth/Height if not declared
            gameworld.BlockW = MapWidth;
            gameworld.BlockH = MapHeight;
            //setup planet names (via array)
            PlanetTrading = new PlanetPrices[MaxPlanets];
            PlanetLocations = new Vector2[MaxPlanets];
            PlanetNames = new string[MaxPlanets];
            PlanetNames[0] = "Planet London";
            PlanetNames[1] = "Planet Manhattan";
            PlanetNames[2] = "Planet Tokyo";
            PlanetNames[3] = "Planet Melbourne";
            PlanetNames[4] = "Planet York";
            //setup planet trading prices
            for (int i = 0; i <= MaxPlanets - 1; i++)
            {
                PlanetTrading[i] = new PlanetPrices();
                PlanetTrading[i].Name = PlanetNames[i];
            }
            if (saveToLoad == -1)
            {
                CreatePlayerShip("");
                gameworld.Generate(ref blockTextures, ref allBlocks, MaxSuns, MaxPlanets, ref PlanetNames, ref PlanetLocations);
                ScreenManager.Player.Pos = PlanetLocations[0];
                ScreenManager.Player.SpawnPos = PlanetLocations[0];
                ScreenManager.Player.WayPoint = PlanetLocations[0];
                ScreenManager.Player.WayPointName = PlanetNames[0];
            }
            else
            {
                if (Global.SaveDevice.FileExists(Global.containerName, Global.fileName_Game))
                {
                    Global.SaveDevice.Load(
                        Global.containerName,
                        Global.fileName_Game,
                        delegate(Stream stream)
                        {
                            using (StreamReader reader = new StreamReader(stream))                            
                            {
                                //get info
                                string shipname = reader.ReadLine();
                                CreatePlayerShip(shipname);
                                ScreenManager.Player.ChangeCredits(Convert.ToInt32(reader.ReadLine()));
                                // The save stores remaining structure, so damage is rebuilt as
                                // MaxStructure minus that value; e.g. max 100 with 70 saved gives
                                // damage 30.
                                ScreenManager.Player.SetDamage((int)ScreenManager.Player.MaxStructure - Convert.ToInt32(reader.ReadLine()));
                                ScreenManager.Player.LaserWidth = Convert.ToInt32(reader.ReadLine());
                                string s = reader.ReadLine();
                                //split x|y
                                string[] values = s.Split(',');
                                ScreenManager.Player.Pos = new Vector2((float)Convert.ToDouble(values[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture));
                                s = reader.ReadLine();
                                values = s.Split(',');
                                ScreenManager.Player.SpawnPos = new Vector2((float)Convert.ToDouble(values[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture));
                                ScreenManager.Player.WayPointName = reader.ReadLine();
                                s = reader.ReadLine();
                                values = s.Split(',');
                                ScreenManager.Player.WayPoint = new Vector2((float)Convert.ToDouble(values[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(values[1], CultureInfo.InvariantCulture));
                                //planets
                                string st;
                                String[] arr;
                                // Save layout is positional: ship name, credits, structure, laser
                                // width, position, spawn, waypoint name, waypoint, then planets.
                                // Reordering any write breaks every later read.
                                for (int t = 0; t <= MaxPlanets - 1; t++)
                                {
                                    st = reader.ReadLine();
                                    arr = st.Split(',');
                                    PlanetLocations[t] = new Vector2((float)Convert.ToDouble(arr[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(arr[1], CultureInfo.InvariantCulture));
                                }
                                // Seven element counts, indices 0 to 6, matching the seven
                                // StrElements drawn in the HUD.
                                for (int t = 0; t <= 6; t++)
                                    //elements
                                    ScreenManager.Player.Elements[t] = Convert.ToInt32(reader.ReadLine());
                                ScreenManager.Player.UpdateElements();
                                // The map is read as exactly MapWidth lines (1024), one per row,
                                // after the 5 planet lines and 7 element lines; a shorter file
                                // leaves null rows for gameworld.Load.
                                string[] saveString = new string[MapWidth];
                                for (int t = 0; t <= MapWidth - 1; t++)
                                {
                                    saveString[t] = reader.ReadLine();
                                }
                                //parse mapstring
                                gameworld.Load(saveString, ref allBlocks);
                            }
                        }
                    );
                }

            }
            //add mobs, we need cities and planets first.
            MakeMobs();
            Rectangle r = new Rectangle(0,0,ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height); //we can make this bigger for FadeScreen.
            //this will detect when the player can see a planet for loading/unloading.
            m_camera = new Camera(r);
            //start the 30second timer
            StartWatch();
            // Background tiles cover from one map width before the origin to 16 map widths past
            // it, in steps of MapWidth; the ship wraps at MapWidth * 16, so the stars span the
            // whole play area plus a margin.
            for (int i = -1 * MapWidth; i <= MapWidth * 16; i += MapWidth)
            {
                for (int j = -1 * MapHeight; j <= MapHeight * 16; j += MapHeight)
                {
                    bgVec.Add(new Vector2(i,j));
                }
            }

            bloom = FindComponent<BloomComponent>(); //load from gameplay only for maximum performance! if you need it in others start the game component in the gamescreen load up method. the component is in project
            bloom.Visible = true;
            //for loading
            ScreenManager.Game.ResetElapsedTime();
        }
        void MediaPlayer_MediaStateChanged(Object sender, EventArgs e)
        {
            // Clears the flag once playback actually starts, so when the track ends and state
            // becomes Stopped, PlaySomeMusic picks a new one.
            if (MediaPlayer.State == MediaState.Playing)
                startedPlaying = false;
        }
        void PlaySomeMusic()
        {
            //if we didnt start loading music
            if (!startedPlaying)
            {
                //and music isnt playing
                if (MediaPlayer.State == MediaState.Stopped)
                {
                    //play what we have loaded
                    MediaPlayer.IsRepeating = false;
                    // Next(1, 4) has an exclusive upper bound, giving 1, 2 or 3 for the three
                    // flight tracks.
                    int r = Program.Rand.Next(1, 4);
                    if (r == 1)
                        MediaPlayer.Play(Global.Flight1);
                    else if (r == 2)
                        MediaPlayer.Play(Global.Flight2);
                    else
                        MediaPlayer.Play(Global.Flight3);
                    //yeah we have started
                    startedPlaying = true;
                }
            }
        }
        void PlaySomeRadio()
        {
            // Next(1, 100) gives 1 to 99; with four radio clips only 1 to 4 play one, so roughly a
            // 4 in 99 chance each call.
            int r = Program.Rand.Next(1, 100);
            //check to see if we are playing a radio ad already, go to more ads if you think its spamming too much xD
            for (int i = 0; i <= sfxRadioInstance.Count - 1; i++)
            {
                if (sfxRadioInstance[i].State == SoundState.Playing)
                    return;
            }

            //play a radio instance
            //if we have that amount of ads.
            if (r <= sfxRadioInstance.Count)
            {
                // r is 1-based here, so r - 1 maps 1..Count onto the list indices.
                sfxRadioInstance[r - 1].Play();
            }
        }
        public override void UnloadContent()
        {
            MediaPlayer.MediaStateChanged -= MediaPlayer_MediaStateChanged;
            content.Unload();
        }

        void CheckEdgeOfMap()
        {
            Vector2 pos = ScreenManager.Player.Pos;
            //container for checking off the map also ensures the ship doesnt go off the map itself
            if (pos.X > MapWidth * 16)
            {
                pos.X = 1;
                //teleport flare
                for (int t = 1; t <= 15; t++)
                    myEffect.Trigger(new Vector2(640, 360));
            }
            if (pos.X < 1)
            {
                pos.X = MapWidth * 16;
                //teleport flare
                for (int t = 1; t <= 15; t++)
                    myEffect.Trigger(new Vector2(640, 360));
            }
            if (pos.Y > MapHeight * 16)
            {
                pos.Y = 1;
                //teleport flare
                for (int t = 1; t <= 15; t++)
                    myEffect.Trigger(new Vector2(640, 360));
            }
            if (pos.Y < 1)
            {
                pos.Y = MapHeight * 16;
                //teleport flare
                for (int t = 1; t <= 15; t++)
                    myEffect.Trigger(new Vector2(640, 360));
            }
            // pos is a copy of the struct, so it must be written back for the wrap to take effect.
            ScreenManager.Player.Pos = pos;
        }
        void UpdatePlayer()
        {
            //music on the way
            PlaySomeMusic();
            PlaySomeRadio();
            //Flyin the ship
            if (ScreenManager.Player.Acceleration > 0)
            {
                // Rotation 0 points up, so 90 degrees is subtracted to turn screen-up into the
                // cosine/sine direction.
                ScreenManager.Player.Velocity = new Vector2((float)Math.Cos(ScreenManager.Player.Rotation - MathHelper.ToRadians(90)), (float)Math.Sin(ScreenManager.Player.Rotation - MathHelper.ToRadians(90))) * ScreenManager.Player.TopSpeed * ScreenManager.Player.Acceleration;
                ScreenManager.Player.Pos = ScreenManager.Player.Pos + ScreenManager.Player.Velocity;
                ScreenManager.Player.DrainFuel();
                //pacman edge of map
                CheckEdgeOfMap();
                //if not playing start
                if (soundBurnInstance.State == SoundState.Stopped)
                {
                    soundBurnInstance.Volume = 0.15f;
                    soundBurnInstance.Play();
                }
            }
            else
            {
                if (soundBurnInstance.State != SoundState.Stopped)
                    soundBurnInstance.Stop();
            }
            //check to see if we are at the target
            if (ScreenManager.Player.GoingToWayPoint)
            {
                // head for the waypoint, turning the grid from its unrotated layout
                ScreenManager.Player.Rotation = 0;
                ScreenManager.Player.RestoreOriginalGridPositions();
                ScreenManager.Player.Rotate(MathHelper.ToRadians(mobManager.GetDegreeToTarget(ScreenManager.Player.Pos, ScreenManager.Player.WayPoint)));
                //get some speed going
                ScreenManager.Player.Accelerate(0.01f);
                // A 48x48 box starting 16 units up-left of the waypoint; the ship counts as
                // arrived when its 1x1 position point falls inside.
                Rectangle wayPointR = new Rectangle((int)ScreenManager.Player.WayPoint.X - 16, (int)ScreenManager.Player.WayPoint.Y - 16, 48, 48);
                Rectangle playerR = new Rectangle((int)ScreenManager.Player.Pos.X, (int)ScreenManager.Player.Pos.Y, 1, 1);
                if (playerR.Intersects(wayPointR))
                {
                    //you stop at the waypoint
                    ScreenManager.Player.Acceleration = 0;
                    ScreenManager.Player.GoingToWayPoint = false;
                    Program.drawMessage = false;
                }
            }//controls
            else
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Up) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadUp) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickUp)){
                    ScreenManager.Player.Accelerate(0.01f);
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Down) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadDown) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickDown)){
                    ScreenManager.Player.Decelerate(-0.01f);
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Left) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadLeft) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickLeft))
                {
                    ScreenManager.Player.Rotate(-0.05f);
                }
                if (Keyboard.GetState().IsKeyDown(Keys.Right) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadRight) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickRight))
                {
                    ScreenManager.Player.Rotate(0.05f);
                }
            }
        }
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {

            // Passes false for coveredByOtherScreen so the base class keeps this screen active
            // under popups; the local flag only drives the pause fade.
            base.Update(gameTime, otherScreenHasFocus, false);
            if (coveredByOtherScreen)
                pauseAlpha = Math.Min(pauseAlpha + (1f / 32), 1);
            else
                pauseAlpha = Math.Max(pauseAlpha - (1f / 32), 0);

            if (IsActive)
            {
                // -1 means a new game; it becomes -2 after the tutorial so the popup shows only
                // once and is not mistaken for a save index.
                if (saveToLoad == -1)
                {
                    //show the tutorial, and blank out the savetoLoad
                    TextReader tr = new StreamReader("GameData/Tutorial.txt");
                    string s = tr.ReadToEnd();
                    tr.Close();
                    ScreenManager.AddScreen(new PopupBoxScreen(s, 13, true), ControllingPlayer);
                    saveToLoad = -2;
                }
                //every 30 seconds update prices in cargobay & shops
                if (CheckWatch() > maxTime && ScreenManager.Player.AmtCargoSpaceAvailable() % ScreenManager.Player.CargoSpace == 0)
                {
                    //make message go off
                    Program.drawMessage = false;
                    //update those prices, eg, + or - etc.. Single selected items in The Cargo Bay will stay the same until resorted.
                    for (int t = 0; t <= PlanetTrading.Length - 1; t++)
                    {
                        // Rand.Next(1, 4) returns 1 to 3, so exactly one of the three price
                        // changes is applied per planet.
                        int option = Program.Rand.Next(1, 4);
                        //least amount of time is in a random setting mode for price change
                        if (option == 1)
                            PlanetTrading[t].RandomizePrices();
                        else if (option == 2)
                            PlanetTrading[t].IncreaseCounts();
                        else if (option == 3)
                            PlanetTrading[t].DecreaseCounts();
                    }
                    //restart the watch
                    StartWatch();

                }

                //the screens will call a bound to main game checking the mobs
                int hitMob = -1;
                //hitMob defaults to -1
                mobManager.Update(ScreenManager.Player, ref hitMob);
                //--now if we hit a mob and we are in space
                if (hitMob != -1 && !mobManager.OverPlanet)
                {
                    ScreenManager.AddScreen(new EncounterScreen(ScreenManager.Player, mobManager.Mobs[hitMob].MyShip, mobManager, hitMob), ControllingPlayer);
                }


                //check if hit planet
                for (int t = 0; t <= PlanetLocations.Length - 1; t++)
                {
                    //planet dimension, yes its square & 512x512 coverage area
                    Rectangle p = new Rectangle((int)PlanetLocations[t].X - 256, (int)PlanetLocations[t].Y - 256, 512, 512);
                    Rectangle s = new Rectangle((int)ScreenManager.Player.Pos.X, (int)ScreenManager.Player.Pos.Y, 50, 50);
                    if (p.Intersects(s))
                    {
                        CurrentDock = t;
                    }
                }
                // Out of fuel: the ship returns to spawn, pays 5000 credits (credits can go
                // negative), and is refuelled.
                if (ScreenManager.Player.GetFuelPercent() < 0)
                {
                    ScreenManager.Player.Pos = ScreenManager.Player.SpawnPos;
                    ScreenManager.Player.ChangeCredits(-5000);
                    ScreenManager.Player.CurrentFuel = ScreenManager.Player.MaxFuel;
                    ScreenManager.Player.Acceleration = 0;
                    ScreenManager.AddScreen(new PopupBoxScreen(Global.strings[0], 2), ControllingPlayer);
                }
            }
            myEffect.Update((float)gameTime.ElapsedGameTime.TotalSeconds);
        }
        private Texture2D[] GetXboxButtons()
        {
            return new Texture2D[4] { xboxA, xboxB, xboxX, xboxY };
        }
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            //screen handleinput function
            int playerIndex = (int)ControllingPlayer.Value;

            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];

            bool gamePadDisconnected = !gamePadState.IsConnected && input.GamePadWasConnected[playerIndex];
            if (input.IsPauseGame(ControllingPlayer) || gamePadDisconnected)
            {
                //pause
                ScreenManager.AddScreen(new PauseMenuScreen(Global.MenuTheme, Global.PauseTheme, ScreenManager.Player, gameworld, PlanetLocations), ControllingPlayer);
            }
            else
            {
                // The camera follows the ship's centre, not its top-left position.
                m_camera.Pos = ScreenManager.Player.Pos + ScreenManager.Player.CenterPoint;     //camera always follows the player
                //minings
                if ((astUpBoundX > 0 && astUpBoundY > 0) && (GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.X) || Keyboard.GetState().IsKeyDown(Keys.X)) && ScreenManager.Player.IsCargoSpaceAvailable())
                {
                    ScreenManager.AddScreen(new MiningScreen(ScreenManager.Player, ref asteroidTiles, highlightBlock, highlightBlockRed, debugFont, GetXboxButtons(), ref explode), ControllingPlayer);
                }
                if (mobManager.OverPlanet && (GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.Y) || Keyboard.GetState().IsKeyDown(Keys.Y)))
                {
                    Global.sfxLanding.Play();
                    ScreenManager.AddScreen(new PlanetMenuScreen(ScreenManager.Player, PlanetNames, PlanetLocations, ref blockTextures, GetXboxButtons(), picInfo, Global.PlanetTheme, Global.PauseTheme, Global.MenuTheme, CurrentDock, ref PlanetTrading), ControllingPlayer);
                }
                //move base about
                UpdatePlayer();
            }
        }
        string mineMsg;
        string scanMsg;
        //checks to see if we have changed the field & thus saved some cpu power
        int oldAstUpBoundX = -1, oldAstUpBoundY = -1;
        void UpdateMineInfoText()
        {
            oldAstUpBoundX = astUpBoundX;
            oldAstUpBoundY = astUpBoundY;
            if (ScreenManager.Player.IsCargoSpaceAvailable())
            {
                // The gap after PRESS leaves room for the X button icon drawn over it.
                mineMsg = "PRESS       to mine! (" + ScreenManager.Player.AmtCargoSpaceAvailable() + "/" + ScreenManager.Player.CargoSpace.ToString() + ") cargo.";
                scanMsg = "SCAN: " + totalItems + " ore extractions possible!";
            }
            else
            {
                mineMsg = "CARGO BAY FULL (" + ScreenManager.Player.CargoSpace.ToString() + "/" + ScreenManager.Player.CargoSpace.ToString() + ") used!";
            }
        }     
        int totalItems = 0;
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);            
            bloom.BeginDraw();
            //get the upper bound of the terrain, ignore space
            astUpBoundX = 0;
            astUpBoundY = 0;
            spriteBatch.Begin(SpriteSortMode.Deferred, null, null, null, null, null,m_camera.viewMatrix);
            //parallex void stars
            int j = 0;
            for (int i = 0; i <= bgVec.Count - 1; i ++)
            {
                // Cycles through the four backgrounds in order, 0 to 3 then back to 0.
                if (j == (SpaceBg.GetUpperBound(0) + 1))
                    j = 0;
                spriteBatch.Draw(SpaceBg[j], bgVec[i], null, Color.White, 0, Vector2.Zero, 2, SpriteEffects.None, 0);
                j++;
            }
            //clear the mine, i mean asteroid?
            for (int i = 0; i <= asteroidTiles.GetUpperBound(0); i++)
            {
                // The grid is cleared every frame so DrawMap can refill it with only the asteroid
                // tiles now in view.
                for (int j1 = 0; j1 <= asteroidTiles.GetUpperBound(1); j1++)
                {
                    asteroidTiles[i, j1] = null;
                }
            }
            //draw everything
            gameworld.DrawMap(ref spriteBatch, m_camera.Pos, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height, ref explode, highlightBlock, ref allBlocks, ref asteroidTiles);
            mobManager.Draw(ref spriteBatch, ScreenManager.Player.Pos, ref uiFont, myEffect, ScreenManager.GraphicsDevice.Viewport.Width, ScreenManager.GraphicsDevice.Viewport.Height);
            ScreenManager.Player.Draw(ref spriteBatch, nullVec);
            //draw planets
            for (int t = 0; t <= MaxPlanets - 1; t++)
            {
                spriteBatch.DrawString(planetFont, PlanetNames[t], PlanetLocations[t] - new Vector2(256, 256), Color.White);
            }
            // The stats panel sits above the ship, raised 16 units for each row of the ship grid
            // so bigger ships do not overlap it.
            spriteBatch.Draw(stats, new Vector2(ScreenManager.Player.Pos.X + 95, ScreenManager.Player.Pos.Y - 30 - (ScreenManager.Player.Grid.GetUpperBound(1) * 16)), Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.Name, new Vector2(ScreenManager.Player.Pos.X + 100, ScreenManager.Player.Pos.Y - 20 - (ScreenManager.Player.Grid.GetUpperBound(1) * 16)), Color.White);
            //You cannot see my HealthString
            spriteBatch.DrawString(uiFont, ScreenManager.Player.GetHealthString(), new Vector2(ScreenManager.Player.Pos.X + 100, ScreenManager.Player.Pos.Y - (ScreenManager.Player.Grid.GetUpperBound(1) * 16)), Color.White);
            spriteBatch.End();
            //constants for UI positions, credits, strings and fuel
            //UI's drawn after the viewmatrix/backgrounds/mobs etc.. UI before now
            spriteBatch.Begin();
            spriteBatch.Draw(uiGame, new Vector2((ScreenManager.GraphicsDevice.Viewport.Width / 2) - (uiGame.Width / 2), 550), Color.White);
            // A fuel percent of exactly 75 is yellow; exactly 25 falls through to the red branch.
            if (ScreenManager.Player.GetFuelPercent() > 75)
                spriteBatch.DrawString(uiFont, (ScreenManager.Player.GetFuel()), Global.UIPositions[0], Color.LimeGreen);
            else if (ScreenManager.Player.GetFuelPercent() <= 75 && ScreenManager.Player.GetFuelPercent() > 25)
                spriteBatch.DrawString(uiFont, (ScreenManager.Player.GetFuel()), Global.UIPositions[1], Color.Yellow);
            else
                spriteBatch.DrawString(uiFont, (ScreenManager.Player.GetFuel()), Global.UIPositions[2], Color.Red);
            if (!mobManager.OverPlanet)
            {
                if (ScreenManager.Player.WayPointName != null)
                {
                    spriteBatch.DrawString(uiFont, Global.strings[6], Global.UIPositions[18], Color.White);
                    spriteBatch.DrawString(uiFont, (ScreenManager.Player.WayPointName), Global.UIPositions[5], Color.White);
                }
                else
                    spriteBatch.DrawString(uiFont, Global.strings[2], Global.UIPositions[6], Color.White);
            }
            else
            {
                spriteBatch.DrawString(uiFont, Global.strings[3], Global.UIPositions[7], Color.White);
            }

            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[0], Global.UIPositions[8], Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[1], Global.UIPositions[9], Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[2], Global.UIPositions[10], Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[3], Global.UIPositions[11], Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[4], Global.UIPositions[12], Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[5], Global.UIPositions[13], Color.White);
            spriteBatch.DrawString(uiFont, ScreenManager.Player.StrElements[6], Global.UIPositions[14], Color.White);

            if (ScreenManager.Player.Credits > 0)
                spriteBatch.DrawString(uiFont, ScreenManager.Player.StrCredits, Global.UIPositions[15], Color.LimeGreen);
            else if (ScreenManager.Player.Credits == 0)
                spriteBatch.DrawString(uiFont, ScreenManager.Player.StrCredits, Global.UIPositions[16], Color.Yellow);
            else
                spriteBatch.DrawString(uiFont, ScreenManager.Player.StrCredits, Global.UIPositions[17], Color.Red);
            if (Program.drawMessage == true)
            {
                Vector2 size = notifyFont.MeasureString(Program.message);

                Vector2 pos = Vector2.Zero;
                pos.X = (ScreenManager.GraphicsDevice.Viewport.Width / 2) - (size.X / 2);
                pos.Y = 300;
                spriteBatch.Draw(notifyBg, new Vector2(0, pos.Y - 24), Color.White);
                spriteBatch.DrawString(notifyFont, Program.message, pos, Color.Yellow);
            }
            totalItems = 0;
            // Counting stops at the first empty row, so the grid is assumed to fill from [0,0] as
            // a contiguous block.
            if (asteroidTiles[0, 0] != null)
            {
                for (int i = 0; i <= asteroidTiles.GetUpperBound(0); i++)
                {
                    if (asteroidTiles[i, 0] == null)
                    {
                        break;
                    }
                    for (int j1 = 0; j1 <= asteroidTiles.GetUpperBound(1); j1++)
                    {
                        if (asteroidTiles[i, j1] != null)
                        {
                            if (asteroidTiles[i,j1].Name != cSpaceTile)
                            {
                                totalItems++;
                            }
                            // This counts every filled cell, so astUpBoundY is total tiles rather
                            // than height; e.g. a 3x4 block gives X 3 and Y 12.
                            astUpBoundY++;
                        }
                    }
                    astUpBoundX++;
                }
            }
            else
            {
                oldAstUpBoundX = -1;
                oldAstUpBoundY = -1;
            }
            if (astUpBoundX > 0 && astUpBoundY > 0)
            {
                // The text is rebuilt when either bound changed or was reset.
                if ((oldAstUpBoundX == -1 || (oldAstUpBoundX != astUpBoundX)) || (oldAstUpBoundY == -1 || (oldAstUpBoundY != astUpBoundY)))
                {
                    UpdateMineInfoText();
                }                
                //Draw mine message
                if (ScreenManager.Player.IsCargoSpaceAvailable())
                {
                    Vector2 s = notifyFont.MeasureString(mineMsg);
                    Vector2 p = Vector2.Zero;
                    p.X = (ScreenManager.GraphicsDevice.Viewport.Width / 2) - (s.X / 2);
                    p.Y = 100;
                    spriteBatch.Draw(notifyBg, new Vector2(0, p.Y - 16), Color.White);
                    spriteBatch.DrawString(notifyFont, mineMsg, p, Color.Yellow);
                    spriteBatch.DrawString(notifyFont, scanMsg, p + new Vector2(0,60), Color.Cyan);
                    Vector2 pa = Vector2.Zero;
                    pa.X = (ScreenManager.GraphicsDevice.Viewport.Width / 2) - 212; //text is 322 - 536 220 length... in pixels
                    pa.Y = 75;
                    spriteBatch.Draw(xboxX, pa, Color.White);
                }
                else
                {
                    Vector2 s = notifyFont.MeasureString(mineMsg);
                    Vector2 p = Vector2.Zero;
                    p.X = (ScreenManager.GraphicsDevice.Viewport.Width / 2) - (s.X / 2);
                    p.Y = 100;
                    spriteBatch.Draw(notifyBgSmall, new Vector2(0, p.Y - 16), Color.White);
                    spriteBatch.DrawString(notifyFont, mineMsg, p, Color.Yellow);
                }
            }
            //Draw ClickToLand message
            if (mobManager.OverPlanet)
            {
                Vector2 s = notifyFont.MeasureString(Global.strings[4]);
                Vector2 p = Vector2.Zero;
                p.X = (ScreenManager.GraphicsDevice.Viewport.Width / 2) - (s.X / 2);
                p.Y = 100;
                spriteBatch.Draw(notifyBgSmall, new Vector2(0, p.Y - 16), Color.White);
                spriteBatch.DrawString(notifyFont, Global.strings[4], p, Color.Orange);
                Vector2 pa = Vector2.Zero;
                pa.X = (ScreenManager.GraphicsDevice.Viewport.Width / 2) - 220; //text is 322 - 536 220 length... in pixels
                pa.Y = 75;
                spriteBatch.Draw(xboxY, pa, Color.White);
            }
            else
                spriteBatch.Draw(arrow, new Vector2(350, 280), null, Color.White, MathHelper.ToRadians(mobManager.GetDegreeToTarget(ScreenManager.Player.Pos, ScreenManager.Player.WayPoint)), new Vector2(48, 48), 1, SpriteEffects.None, 0);
            spriteBatch.End();

            myRenderer.RenderEffect(myEffect);

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0 || pauseAlpha > 0)
            {
                // Pausing can darken the view at most halfway, since pauseAlpha is halved.
                float alpha = MathHelper.Lerp(1f - TransitionAlpha, 1f, pauseAlpha / 2);

                ScreenManager.FadeBackBufferToBlack(alpha);
            }
        }
    }
}
