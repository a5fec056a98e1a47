/*
 * Runs a one-on-one vertical shooter duel between the player's ship and an enemy ship, then hands
 * the result back to the rest of the game. The constructor freezes both entities in an upright
 * combat pose and picks their start positions. LoadContent loads effects, audio and textures and
 * starts a three-second countdown. Each frame, Update moves the enemy, advances missiles, resolves
 * hits and runs destruction effects, while HandleInput moves the player's ship and fires its
 * volleys. Missiles live in parallel position and rotation lists shared by Update, HandleInput and
 * Draw, and the countdown flag blocks firing for both sides. When a ship's structure reaches zero
 * a second countdown runs, after which CheckTimer either removes the mob, pays credits and exits,
 * or records a high score and opens the game-over menu.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using ProjectMercury;
using ProjectMercury.Renderers;
using DorvaBex;
using DorvaBex.Objects;

namespace GameStateManagement
{
    class CombatScreen : GameScreen
    {
        #region Private Fields
        /// <summary>
        /// Player fire cooldown, restarted on each volley and compared against fireTime by
        /// HandleFireAbility.
        /// </summary>
        private Stopwatch watch = new Stopwatch();
        /// <summary>
        /// Enemy fire cooldown, used the same way; it begins unstarted with zero elapsed, and
        /// canEnemyFire starts true, so the enemy can fire once combat begins.
        /// </summary>
        private Stopwatch enemywatch = new Stopwatch();
        /// <summary>
        /// Countdown of three seconds, run once before combat starts and again after a ship is
        /// destroyed.
        /// </summary>
        private Stopwatch timer = new Stopwatch();

        private const string enemyDestroyedMessage = "Enemy was destroyed!";
        private const string playerDestroyedMessage = "You were destroyed!";
        private const string countdownMessage = "Starting in... ";

        private ContentManager content;
        private float pauseAlpha;
        private Entity player;
        private Entity enemy;

        private string playerHP;
        private string enemyHP;
        private string playerPercent;
        private string enemyPercent;
        private float oldPlayerRot;
        private float oldEnemyRot;

        private Vector2 playerPos;
        private Vector2 enemyPos;
        private Vector2 enemyDest;
        /// <summary>
        /// Per-frame displacement: player missiles climb 14 pixels on each Update and enemy
        /// missiles fall 14.
        /// </summary>
        private Vector2 missileSpeed = new Vector2(0, -14);
        private Vector2 enemyMissileSpeed = new Vector2(0, 14);

        /// <summary>
        /// Gun offsets captured in the constructor while both ships face rotation zero; each volley
        /// spawns one missile per offset.
        /// </summary>
        private Vector2[] playerGunPositions;
        private Vector2[] enemyGunPositions;

        /// <summary>
        /// Positions and spin angles are parallel lists: index i in one pairs with index i in the
        /// other, so every Add and RemoveAt must touch both.
        /// </summary>
        private List<Vector2> playerMissiles = new List<Vector2>();
        private List<float> playerMissileRot = new List<float>();
        private List<Vector2> enemyMissiles = new List<Vector2>();
        private List<float> enemyMissileRot = new List<float>();
        /// <summary>
        /// Background segments and their positions, also parallel by index; both entries hold the
        /// same texture.
        /// </summary>
        private List<Texture2D> scroller = new List<Texture2D>();
        private List<Vector2> scrollv = new List<Vector2>();

        /// <summary>
        /// Set once a ship's structure hits zero; while set, every grid cell of that ship drifts
        /// each frame.
        /// </summary>
        bool breakApartPlayer = false;
        bool breakApartEnemy = false;
        /// <summary>
        /// True when the enemy needs a new horizontal destination; it starts true so the first
        /// active frame picks one.
        /// </summary>
        bool nextEnemyPos = true;
        /// <summary>
        /// True while the countdown timer runs; firing is blocked for both sides and the
        /// end-of-battle outcome waits for it to clear.
        /// </summary>
        bool tickingDown = true;
        /// <summary>
        /// Seconds between volleys, shared by both sides.
        /// </summary>
        float fireTime = 0.5f;
        bool canFire = true;
        bool canEnemyFire = true;
        
        private SpriteFont combatFont;
        private SpriteFont combatFontSmall;

        private Texture2D missile;
        private Texture2D scrollertex;
        private Texture2D healthbg;
        private Texture2D div;

        private MobManager mobManager;
        /// <summary>
        /// Identifier handed back to MobManager.RemoveMob when the player wins.
        /// </summary>
        private int mobToRemove;

        // Sound Effects
        private Song fight1;
        private Song fight2;
        private Song menutheme;
        private Song pausetheme;
        private SoundEffect sfxFire;
        private SoundEffect exp1;
        private SoundEffect exp2;
        private SoundEffect exp3;
        private SoundEffect exp4;

        // Particle System Stuff
        private Renderer myRenderer;
        private ParticleEffect myEffect; // Explosion when missile hits ship
        private ParticleEffect myEffectMissilePlayer; // Missile trail for player
        private ParticleEffect myEffectMissileEnemy; // Missile trail for enemy
        private ParticleEffect myEffectStars; // Falling star particles
        private ParticleEffect myBigExplosion; // Explosion when a craft is depleted of structure
        #endregion

        #region Constructor
        /// <summary>
        /// Orientation is saved and zeroed before the gun positions are read, so the offsets are in
        /// the unrotated frame; the enemy is turned by Pi only afterwards so it faces down the
        /// screen toward the player. The saved player rotation is reapplied in CheckTimer on
        /// victory.
        /// </summary>
        public CombatScreen(Entity s, Entity e, MobManager m, int attackingMob)
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            player = s;
            enemy = e;
            mobManager = m; // For when player wins, enemy can be removed from list
            mobToRemove = attackingMob;

            oldPlayerRot = player.Rotation;
            oldEnemyRot = enemy.Rotation;
            player.Rotation = 0f; // Face "true" North to simplify combat
            enemy.Rotation = 0f;
            player.Acceleration = 0f; // Keep the ship in relatively the same spot
            enemy.Acceleration = 0f;

            playerGunPositions = player.ReturnGunPositions();
            enemyGunPositions = enemy.ReturnGunPositions();

            // Fix the ships in place
            player.RestoreOriginalGridPositions();
            enemy.RestoreOriginalGridPositions();
            enemy.Rotate(MathHelper.Pi); // Enemy faces the player

            // Both ships start at a random X from 350 to 999; the player sits near the bottom at Y
            // 550 and the enemy near the top at Y 100, inside the horizontal range used by
            // HandleInput and the enemy's destinations.
            playerPos = new Vector2(Program.Rand.Next(350, 1000), 550);
            enemyPos = new Vector2(Program.Rand.Next(350, 1000), 100);
            
            // The two background segments start 2048 pixels apart and both scroll down, so one
            // follows directly behind the other.
            scrollv.Add(new Vector2(0, -3376));
            scrollv.Add(new Vector2(0, -1328));

            // Build the HUD strings now so Draw has text on the first frame; after this they are
            // rebuilt only when a missile hits.
            UpdatePlayerHPString();
            UpdatePlayerPercentString();
            UpdateEnemyPercentString();
            UpdateEnemyHPString();

            StartWatch();
        }
        #endregion

        #region Load/Unload Content
        /// <summary>
        /// Each particle effect is loaded, given the content manager for its own assets and
        /// initialised before it is triggered or updated; the renderer gets the graphics device
        /// service before its own LoadContent.
        /// </summary>
        public override void LoadContent()
        {
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            myRenderer = new SpriteBatchRenderer
            {
                GraphicsDeviceService = (IGraphicsDeviceService)ScreenManager.Game.Services.GetService(typeof(IGraphicsDeviceService))
            };
            menutheme = content.Load<Song>("Audio/Music/MenuIntro");
            pausetheme = content.Load<Song>("Audio/Music/MenuPause");
            
            myEffect = content.Load<ParticleEffect>("EffectLibrary\\BasicExplosion");
            myEffect.LoadContent(content);
            myEffect.Initialise();

            myEffectStars = content.Load<ParticleEffect>("EffectLibrary\\SimpleRain");
            myEffectStars.LoadContent(content);
            myEffectStars.Initialise();

            myEffectMissilePlayer = content.Load<ParticleEffect>("EffectLibrary\\MissileTrailPlayer");
            myEffectMissilePlayer.LoadContent(content);
            myEffectMissilePlayer.Initialise();

            myEffectMissileEnemy = content.Load<ParticleEffect>("EffectLibrary\\MissileTrailEnemy");
            myEffectMissileEnemy.LoadContent(content);
            myEffectMissileEnemy.Initialise();

            myBigExplosion = content.Load<ParticleEffect>("EffectLibrary\\Nuke");
            myBigExplosion.LoadContent(content);
            myBigExplosion.Initialise();

            myRenderer.LoadContent(content);

            combatFont = content.Load<SpriteFont>("combatFont");
            combatFontSmall = content.Load<SpriteFont>("combatFontSmall");

            missile = content.Load<Texture2D>("Missiles/missile");
            div = content.Load<Texture2D>("combatDiv");
            // Background art and fight music are each chosen by a separate coin flip per battle.
            if(Program.Rand.NextDouble() < 0.5)
                scrollertex = content.Load<Texture2D>("Background/Combat/combat1");
            else
                scrollertex = content.Load<Texture2D>("Background/Combat/combat2");
            healthbg = content.Load<Texture2D>("combathealth");

            fight1 = content.Load<Song>("Audio/Music/Fight1");
            fight2 = content.Load<Song>("Audio/Music/Fight2");
            
            sfxFire = content.Load<SoundEffect>("Audio/SFX/Weapon/fire");
            exp1 = content.Load<SoundEffect>("Audio/SFX/Explosion/exp1");
            exp2 = content.Load<SoundEffect>("Audio/SFX/Explosion/exp2");
            exp3 = content.Load<SoundEffect>("Audio/SFX/Explosion/exp3");
            exp4 = content.Load<SoundEffect>("Audio/SFX/Explosion/exp4");

            MediaPlayer.IsRepeating = true;
            if(Program.Rand.NextDouble() < 0.5)
                MediaPlayer.Play(fight1);
            else
                MediaPlayer.Play(fight2);

            // Both background segments draw this one texture, one entry per position in scrollv.
            scroller.Add(scrollertex);
            scroller.Add(scrollertex);
            // The pre-fight countdown starts only after loading, so load time does not use up any
            // of its three seconds.
            StartTimer();

            // Collect garbage and pause, then tell the game not to catch up on the time spent
            // loading, so the first Update does not run a burst of frames.
            GC.Collect();
            System.Threading.Thread.Sleep(500);
            this.ScreenManager.Game.ResetElapsedTime();
        }

        /// <summary>
        /// Releases everything loaded through this screen's own content manager.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }
        #endregion

        #region Timers
        /// <summary>
        /// StartNew replaces the stopwatch with a fresh one at zero rather than resuming the old
        /// one.
        /// </summary>
        private void StartWatch()
        {
            watch = Stopwatch.StartNew();
        }

        private double CheckWatch()
        {
            return watch.Elapsed.TotalSeconds;
        }

        /// <summary>
        /// Stopping freezes the elapsed value above fireTime, so HandleFireAbility keeps setting
        /// the flag each frame until the next StartWatch resets it to zero.
        /// </summary>
        private void StopWatch()
        {
            watch.Stop();
        }

        private void StartEnemyWatch()
        {
            enemywatch = Stopwatch.StartNew();
        }

        private double CheckEnemyWatch()
        {
            return enemywatch.Elapsed.TotalSeconds;
        }

        private void StopEnemyWatch()
        {
            enemywatch.Stop();
        }

        /// <summary>
        /// Also raises tickingDown, which blocks firing and holds off the outcome checks until
        /// CheckTimer clears it.
        /// </summary>
        private void StartTimer()
        {
            timer = Stopwatch.StartNew();
            tickingDown = true;
        }

        /// <summary>
        /// Does nothing until the countdown has run past three seconds, then clears the flag once.
        /// If both ships are alive this simply lets the fight begin; otherwise it applies the
        /// battle's result. The enemy branch exits this screen, while the player branch leaves it
        /// open under the game-over menu.
        /// </summary>
        private void CheckTimer()
        {
            if (tickingDown)
            {
                if (timer.Elapsed.TotalSeconds > 3)
                {
                    tickingDown = false;
                    timer.Stop();
                    if (enemy.Structure <= 0)
                    {
                        mobManager.RemoveMob(mobToRemove);
                        MediaPlayer.IsRepeating = false;
                        MediaPlayer.Stop();

                        // Give the player some money
                        int creditChange = Program.Rand.Next(enemy.Value / 8, enemy.Value / 4);

                        ScreenManager.AddScreen(new PopupBoxScreen(
                            "You got "+creditChange+" credits for winning the battle!", 1, true), ControllingPlayer);

                        // Undo the combat pose on the screen manager's player: zero the rotation,
                        // rebuild the grid, turn back to the rotation saved in the constructor,
                        // and stop any waypoint travel.
                        this.ScreenManager.Player.Rotation = 0;
                        this.ScreenManager.Player.RestoreOriginalGridPositions();
                        this.ScreenManager.Player.Rotate(oldPlayerRot);
                        this.ScreenManager.Player.GoingToWayPoint = false;
                        this.ScreenManager.Player.ChangeCredits(creditChange);

                        ExitScreen();
                    }

                    if (player.Structure <= 0)
                    {
                        this.ScreenManager.Player.EndState = 1;

                        // The score recorded is the combat entity's credits, stored under the
                        // screen manager player's name.
                        HighScoreManager h = new HighScoreManager();
                        h.AddScore(this.ScreenManager.Player.Name, player.Credits);
                        h.Write();

                        this.ScreenManager.AddScreen(new GameOverMenuScreen(pausetheme, menutheme), ControllingPlayer);
                    }
                }
            }
        }
        #endregion

        #region Update Functions
        /// <summary>
        /// Picks one of four explosion sounds. The first range is below 0.25, and the next two
        /// share their boundary values with the earlier test taking priority, so exactly 0.5 plays
        /// the second sound.
        /// </summary>
        private void PlayExplosion()
        {
            double result = Program.Rand.NextDouble();
            if (result < 0.25)
                exp1.Play();
            else if (result >= 0.25 && result <= 0.5)
                exp2.Play();
            else if (result >= 0.5 && result <= 0.75)
                exp3.Play();
            else
                exp4.Play();
        }

        /// <summary>
        /// Moves every live missile one step, emits its trail particle and adds a random spin of up
        /// to one radian. A player missile is removed once its Y goes above the top edge, and an
        /// enemy missile once its Y passes 720. The index is stepped back after RemoveAt so the
        /// element that shifted into slot i is not skipped.
        /// </summary>
        private void UpdateMissiles()
        {
            // Player
            if (playerMissiles.Count > 0)
            {
                for (int i = 0; i <= playerMissiles.Count - 1; i++)
                {
                    if (playerMissiles[i].Y < 0)
                    {
                        playerMissiles.RemoveAt(i);
                        playerMissileRot.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        playerMissiles[i] += missileSpeed;
                        myEffectMissilePlayer.Trigger(playerMissiles[i]);
                        playerMissileRot[i] += (float)Program.Rand.NextDouble();
                    }
                }
            }

            // Enemy
            if (enemyMissiles.Count > 0)
            {
                for (int i = 0; i <= enemyMissiles.Count - 1; i++)
                {
                    if (enemyMissiles[i].Y > 720)
                    {
                        enemyMissiles.RemoveAt(i);
                        enemyMissileRot.RemoveAt(i);
                        i--;
                    }
                    else
                    {
                        enemyMissiles[i] += enemyMissileSpeed;
                        myEffectMissileEnemy.Trigger(enemyMissiles[i]);
                        enemyMissileRot[i] += (float)Program.Rand.NextDouble();
                    }
                }
            }
        }

        /// <summary>
        /// Tests every missile against the opposing ship's rectangle. A hit counts only while both
        /// ships still have structure, so missiles still in flight after a destruction pass
        /// through. On a hit the missile leaves both parallel lists, an explosion is triggered and
        /// played, and the struck ship's HUD strings are rebuilt.
        /// </summary>
        private void CheckForMissileCollisions(Rectangle mobPosition, Rectangle playerPosition)
        {
            for (int i = 0; i <= playerMissiles.Count - 1; i++)
            {
                Rectangle fired = new Rectangle((int)playerMissiles[i].X, (int)playerMissiles[i].Y, missile.Width, missile.Height);
                if (mobPosition.Intersects(fired) && enemy.Structure > 0 && player.Structure > 0)
                {
                    myEffect.Trigger(new Vector2((int)playerMissiles[i].X, (int)playerMissiles[i].Y));
                    playerMissiles.RemoveAt(i);
                    playerMissileRot.RemoveAt(i);
                    i--;
                    PlayExplosion();
                    // Damage to the enemy scales with the ratio of the two maximum structures and
                    // is capped at 10: with equal maxima, 12 is cut to 10.
                    enemy.SetDamage((int)Math.Min(12*(player.MaxStructure / enemy.MaxStructure), 10));
                    UpdateEnemyHPString();
                    UpdateEnemyPercentString();
                }
            }

            for (int i = 0; i <= enemyMissiles.Count - 1; i++)
            {
                Rectangle incoming = new Rectangle((int)enemyMissiles[i].X, (int)enemyMissiles[i].Y, missile.Width, missile.Height);
                if (playerPosition.Intersects(incoming) && player.Structure > 0 && enemy.Structure > 0)
                {
                    myEffect.Trigger(new Vector2((int)enemyMissiles[i].X, (int)enemyMissiles[i].Y));
                    enemyMissiles.RemoveAt(i);
                    enemyMissileRot.RemoveAt(i);
                    i--;
                    PlayExplosion();
                    // Damage to the player uses the same ratio with no cap: with equal maxima the
                    // player loses 16.
                    player.SetDamage((int)(16 * (enemy.MaxStructure / player.MaxStructure)));
                    UpdatePlayerHPString();
                    UpdatePlayerPercentString();
                }
            }
        }

        /// <summary>
        /// Re-enables each side's firing once its cooldown watch has run past fireTime, 0.5 seconds
        /// after that side's last volley.
        /// </summary>
        private void HandleFireAbility()
        {
            if (CheckWatch() > fireTime)
            {
                canFire = true;
                StopWatch();
            }
            if (CheckEnemyWatch() > fireTime)
            {
                canEnemyFire = true;
                StopEnemyWatch();
            }
        }

        /// <summary>
        /// Each segment moves down 2 pixels per frame and jumps back to -3376 once it reaches 719,
        /// so each one repeats after about 4096 pixels of travel.
        /// </summary>
        private void HandleScrollingBackground()
        {
            // Move the scrolling background
            for (int i = 0; i <= scrollv.Count - 1; i++)
            {
                scrollv[i] += new Vector2(0, 2);
                if (scrollv[i].Y >= 719)
                {
                    scrollv[i] = new Vector2(0, -3376);
                }
            }
        }

        /// <summary>
        /// Passing false for coveredByOtherScreen means the base class never starts its
        /// covered-screen transition for this screen; the real flag is still used for pauseAlpha.
        /// </summary>
        public override void Update(GameTime gameTime, bool otherScreenHasFocus, bool coveredByOtherScreen)
        {
            base.Update(gameTime, otherScreenHasFocus, false);

            // Star particles are emitted every frame from three points just above the top edge.
            myEffectStars.Trigger(new Vector2(640, -100));
            myEffectStars.Trigger(new Vector2(0, -100));
            myEffectStars.Trigger(new Vector2(1280, -100));

            // Gradually fade in or out depending on whether we are covered by another screen.
            if (coveredByOtherScreen)
                this.pauseAlpha = Math.Min(this.pauseAlpha + 1f / 32, 1);
            else
                this.pauseAlpha = Math.Max(this.pauseAlpha - 1f / 32, 0);

            // Gameplay advances only while the screen is active; the particle effects at the end
            // of this method update on every frame.
            if (IsActive)
            {
                CheckTimer();

                #region Enemy Movement
                // Rand.Next(1, 100) yields 1 to 99, and values below 70 (69 of 99) send the enemy
                // to the half of the arena opposite the player, split at X 675; otherwise any X
                // from 350 to 999 is chosen. A player at X 500 therefore usually draws an enemy
                // destination from 675 to 999.
                if (nextEnemyPos)
                {
                    int percentModifier = Program.Rand.Next(1, 100);
                    if (percentModifier < 70)
                    {
                        if (playerPos.X < 675)
                        {
                            enemyDest = new Vector2(Program.Rand.Next(675, 1000), 100);
                        }
                        else
                        {
                            enemyDest = new Vector2(Program.Rand.Next(350, 675), 100);
                        }
                    }
                    else
                        enemyDest = new Vector2(Program.Rand.Next(350, 1000), 100);
                    nextEnemyPos = false;
                }
                else
                {
                    // The enemy steps half its top speed toward the destination each frame, until
                    // it is destroyed.
                    if (enemy.Structure > 0)
                    {
                        if (enemyDest.X <= enemyPos.X)
                        {
                            enemyPos.X += -enemy.TopSpeed / 2;
                        }
                        else
                        {
                            enemyPos.X += enemy.TopSpeed / 2;
                        }
                    }

                    // The arrival box is 24 pixels square and starts 10 pixels left of and above
                    // the destination; the ship rectangles use 16 pixels per grid cell.
                    Rectangle moveDest = new Rectangle((int)enemyDest.X - 10, (int)enemyDest.Y - 10, 24, 24);
                    Rectangle enemyCollision = new Rectangle((int)enemyPos.X, (int)enemyPos.Y, (enemy.Grid.GetUpperBound(0) + 1) * 16, enemy.Grid.GetUpperBound(1) * 16);
                    Rectangle playerCollision = new Rectangle((int)playerPos.X, (int)playerPos.Y, (player.Grid.GetUpperBound(0) + 1) * 16, player.Grid.GetUpperBound(1) * 16);

                    if (enemyCollision.Intersects(moveDest))
                    {
                        nextEnemyPos = true;
                    }
                    else
                    {
                        // Firing zone: a band 225 pixels wide starting 150 pixels left of the
                        // player's X and covering the top 300 pixels, where the enemy sits at Y
                        // 100. The enemy fires when its rectangle overlaps the band.
                        Rectangle fireDetection = new Rectangle((int)playerPos.X - 150, 0, 225, 300);

                        if (canEnemyFire && !tickingDown)
                        {
                            if (enemyCollision.Intersects(fireDetection))
                            {
                                foreach (Vector2 gun in enemyGunPositions)
                                {
                                    // Enemy missiles spawn from the ship's lower edge: 16 pixels
                                    // right of the enemy's position and one grid height down,
                                    // since the enemy faces down the screen.
                                    Vector2 edges = enemyPos;
                                    edges.X += 16;
                                    edges.Y += (enemy.Grid.GetUpperBound(1) * 16);
                                    enemyMissiles.Add(gun + edges);
                                    enemyMissileRot.Add((float)Program.Rand.NextDouble());
                                    sfxFire.Play();
                                }

                                // Restarting the enemy watch begins a new 0.5-second cooldown.
                                StartEnemyWatch();
                                canEnemyFire = false;
                            }
                        }
                    }
                    #endregion

                    // Missiles, collisions and cooldowns advance only inside this branch, so they
                    // pause for the single frame on which a new destination is chosen.
                    UpdateMissiles();
                    CheckForMissileCollisions(enemyCollision, playerCollision);
                    HandleFireAbility();
                }

                HandleScrollingBackground();

                // Each enemy cell drifts -5 to 4 pixels sideways and 1 to 9 pixels down per frame;
                // the player's cells below drift up by 2 to 10 instead.
                if (breakApartEnemy)
                {
                    for (int i = 0; i <= enemy.Grid.GetUpperBound(0); i++)
                    {
                        for (int j = 0; j <= enemy.Grid.GetUpperBound(1); j++)
                        {
                            Vector2 move = new Vector2(Program.Rand.Next(-5, 5), Program.Rand.Next(1, 10));
                            enemy.Grid[i, j].Pos += move;
                        }
                    }
                }

                if (breakApartPlayer)
                {
                    for (int i = 0; i <= player.Grid.GetUpperBound(0); i++)
                    {
                        for (int j = 0; j <= player.Grid.GetUpperBound(1); j++)
                        {
                            Vector2 move = new Vector2(Program.Rand.Next(-5, 5), Program.Rand.Next(-10, -1));
                            player.Grid[i, j].Pos += move;
                        }
                    }
                }

                // Each ship's destruction is handled once: the tickingDown test keeps it from
                // starting while a countdown runs, and the break-apart flag stops it repeating.
                // The new countdown gives the explosion three seconds before CheckTimer applies
                // the result.
                if (enemy.Structure <= 0 && !tickingDown && !breakApartEnemy)
                {
                    breakApartEnemy = true;
                    myBigExplosion.Trigger(enemyPos);
                    StartTimer();
                }

                if (player.Structure <= 0 && !tickingDown && !breakApartPlayer)
                {
                    breakApartPlayer = true;
                    myBigExplosion.Trigger(playerPos);
                    StartTimer();
                }
            }

            // Particle effects advance by real elapsed seconds, unlike the per-frame pixel steps
            // above.
            float dt = (float)gameTime.ElapsedGameTime.TotalSeconds;
            myEffect.Update(dt);
            myEffectStars.Update(dt);
            myEffectMissilePlayer.Update(dt);
            myEffectMissileEnemy.Update(dt);
            myBigExplosion.Update(dt);
        }
        #endregion

        #region Handle User Input
        /// <summary>
        /// Movement and firing read the keyboard and gamepad state directly. Each horizontal step
        /// is taken only while the ship is right of X 350 or left of 1030, and the check comes
        /// before the step, so the ship can end slightly past either limit.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");

            int playerIndex = (int)ControllingPlayer.Value;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            bool gamePadDisconnected = !gamePadState.IsConnected &&
                                       input.GamePadWasConnected[playerIndex];

            // Only a ship with structure left can move.
            if (player.Structure > 0)
            {
                if (playerPos.X > 350)
                {
                    if (Keyboard.GetState().IsKeyDown(Keys.Left) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadLeft) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickLeft))
                    {
                        playerPos.X += -player.TopSpeed / 2;
                    }
                }

                if (playerPos.X < 1030)
                {
                    if (Keyboard.GetState().IsKeyDown(Keys.Right) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.DPadRight) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.LeftThumbstickRight))
                    {
                        playerPos.X += player.TopSpeed / 2;
                    }
                }
            }

            // A volley spawns one missile per gun offset at the player's position and plays the
            // fire sound once per gun, then starts the 0.5-second cooldown.
            if (canFire && !tickingDown)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Space) || GamePad.GetState(ControllingPlayer.Value).IsButtonDown(Buttons.A))
                {
                    foreach (Vector2 gun in playerGunPositions)
                    {
                        playerMissiles.Add(gun + playerPos);
                        playerMissileRot.Add((float)Program.Rand.NextDouble());
                        sfxFire.Play();
                    }
                    StartWatch();
                    canFire = false;
                }
            }
        }
        #endregion

        #region Accessors
        /// <summary>
        /// The HP strings show the structure percentage, such as "HP: 75%", while the percent
        /// strings show raw counts such as "(30/40)".
        /// </summary>
        private void UpdatePlayerHPString()
        {
            playerHP = "HP: " + player.GetStructurePercent() + "%";
        }

        private void UpdateEnemyHPString()
        {
            enemyHP = "HP: " + enemy.GetStructurePercent() + "%";
        }

        private void UpdatePlayerPercentString()
        {
            playerPercent = "(" + player.Structure + "/" + player.MaxStructure + ")";
        }

        private void UpdateEnemyPercentString()
        {
            enemyPercent = "(" + enemy.Structure + "/" + enemy.MaxStructure + ")";
        }
        #endregion

        #region Draw
        /// <summary>
        /// Draws the background, HUD, ships, missiles, divider and status text in one sprite batch,
        /// then renders the particle effects after End so they appear over all sprites.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            this.ScreenManager.GraphicsDevice.Clear(ClearOptions.Target, Color.Black, 0, 0);
            SpriteBatch spriteBatch = this.ScreenManager.SpriteBatch;
            spriteBatch.Begin();

            for (int i = 0; i <= scrollv.Count - 1; i++)
            {
                // Draw the moving background
                spriteBatch.Draw(scroller[i], scrollv[i], null, Color.White, 0, Vector2.Zero, 2, SpriteEffects.None, 1);
            }

            // Health color is front layer, border is behind
            spriteBatch.Draw(healthbg, new Vector2(90, 70), Color.White);
            spriteBatch.Draw(healthbg, new Vector2(90, 500), Color.White);

            spriteBatch.DrawString(combatFont, enemyHP, new Vector2(100, 90), Color.White);
            spriteBatch.DrawString(combatFont, playerHP, new Vector2(100, 520), Color.White);

            // Count colour: above 75 percent is green, 26 to 75 is yellow, and 25 or below is red,
            // so 50 percent draws yellow.
            if (enemy.GetStructurePercent() > 75)
                spriteBatch.DrawString(combatFont, enemyPercent, new Vector2(100, 130), Color.LimeGreen);
            else if (enemy.GetStructurePercent() <= 75 && enemy.GetStructurePercent() > 25)
                spriteBatch.DrawString(combatFont, enemyPercent, new Vector2(100, 130), Color.Yellow);
            else spriteBatch.DrawString(combatFont, enemyPercent, new Vector2(100, 130), Color.Red);

            if (player.GetStructurePercent() > 75)
                spriteBatch.DrawString(combatFont, playerPercent, new Vector2(100, 560), Color.LimeGreen);
            else if (player.GetStructurePercent() <= 75 && player.GetStructurePercent() > 25)
                spriteBatch.DrawString(combatFont, playerPercent, new Vector2(100, 560), Color.Yellow);
            else spriteBatch.DrawString(combatFont, playerPercent, new Vector2(100, 560), Color.Red);

            player.Draw(ref spriteBatch, playerPos);
            enemy.Draw(ref spriteBatch, enemyPos);

            // Player Missiles
            if (playerMissiles.Count > 0)
            {
                for (int i = 0; i <= playerMissiles.Count - 1; i++)
                {
                    // Missiles are drawn rotated by their spin angle about the centre of the
                    // missile texture.
                    spriteBatch.Draw(missile, playerMissiles[i], null, Color.White, playerMissileRot[i], new Vector2(missile.Width / 2, missile.Height / 2), 1, SpriteEffects.None, 0);
                }
            }

            // Enemy Missiles
            if (enemyMissiles.Count > 0)
            {
                for (int i = 0; i <= enemyMissiles.Count - 1; i++)
                {
                    spriteBatch.Draw(missile, enemyMissiles[i], null, Color.White, enemyMissileRot[i], new Vector2(missile.Width / 2, missile.Height / 2), 1, SpriteEffects.None, 0);
                }
            }

            // Splits the screen horizontally
            spriteBatch.Draw(div, new Vector2(0, 320), Color.White);
            // A destroyed enemy takes precedence over a destroyed player. Otherwise, while
            // counting down, the remaining whole seconds are shown as 3 - Elapsed.Seconds, so 0.4
            // s shows 3 and 2.9 s shows 1.
            if (tickingDown && enemy.Structure <= 0)
            {
                spriteBatch.DrawString(combatFont, enemyDestroyedMessage, new Vector2(720, 340), Color.White);
            }
            else if (tickingDown && player.Structure <= 0)
            {
                spriteBatch.DrawString(combatFont, playerDestroyedMessage, new Vector2(720, 340), Color.White);
            }
            else if (tickingDown && player.Structure >= 0)
            {
                spriteBatch.DrawString(combatFont, countdownMessage + (3 - timer.Elapsed.Seconds), new Vector2(720, 340), Color.White);
            }

            spriteBatch.End();
            myRenderer.RenderEffect(myEffect);
            myRenderer.RenderEffect(myEffectStars);
            myRenderer.RenderEffect(myEffectMissilePlayer);
            myRenderer.RenderEffect(myEffectMissileEnemy);
            myRenderer.RenderEffect(myBigExplosion);

            base.Draw(gameTime);
        }

        /// <summary>
        /// Calculates the angle from one point to another
        /// </summary>
        /// <param name="ship1">Starting point</param>
        /// <param name="target">Target point</param>
        /// <returns>Angle in degrees from the first point to the second</returns>
        public float GetDegreeToTarget(Vector2 ship1, Vector2 target)
        {
            float AngleTanX = (float)Math.Atan2(target.Y - ship1.Y, target.X - ship1.X);
            // Multiplying by 57.295776 converts radians to degrees, and adding 90 makes straight
            // up zero: a target directly above gives atan2 of -90 degrees plus 90, which is 0, and
            // a target directly to the right gives 90.
            float ReturnAngle = ((AngleTanX * 57.295776f) + 90);
            return ReturnAngle;
        }
        #endregion
    }
}
