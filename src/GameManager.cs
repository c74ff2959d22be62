/*
 * Holds one level's play state and runs it. The constructor builds the sub-managers, handing
 * itself to those that take it so they can call back. LoadContent loads sprite and particle
 * content and sets the projection; SetLevel and GameMode must be set before LoadFiles, which loads
 * lights, textures and models and creates the player, background and HUD. After that, Update and
 * Draw3D/Draw2D run each frame, and UnloadFiles/UnloadContent tear the level down. Game time
 * drives restarts: SaveCheckpoint stores the current time, and a player death rewinds the time to
 * it and flags gameplayScreen to reset.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;




namespace BadAtomXNA
{
    /// <summary>
    /// Dispose releases only the animated sprite and particle managers; the player is released
    /// through UnloadFiles.
    /// </summary>
    public class GameManager:IDisposable
    {
        //***************
        //Level Info
        private int levelNumber;
        /// <summary>
        /// Used to build every per-level content path in LoadFiles, so it must be set before
        /// LoadFiles runs. For example, 3 gives "Content/levels/level3/...".
        /// </summary>
        public int LevelNumber { get { return levelNumber; } set { levelNumber = value; } }
        
        //Time related
        protected float restartTime = GameOptions.InitRestartTime;
        /// <summary>
        /// The value GameManagerTime is rewound to when the player dies; SaveCheckpoint overwrites
        /// it with the current game time.
        /// </summary>
        public float RestartTime { set { restartTime = value; } get { return restartTime; } }

        /// <summary>
        /// Accumulated elapsed time, advanced in Update only while GameTimerIsRunning is true;
        /// GameManagerTime reads and writes this same field.
        /// </summary>
        public float managedTime;
        public float GameManagerTime { set { managedTime = value; } get { return managedTime; } }

        /// <summary>
        /// Supplied by the constructor; every audio method in this class forwards to it.
        /// </summary>
        public AudioManager audioManager;

        /// <summary>
        /// Created in LoadFiles and set to null in UnloadFiles; Update, DrawScene, View and the
        /// Draw* model methods dereference it without a null check, so they may only run between
        /// those two calls.
        /// </summary>
        protected Ship player;
        public Ship Player { get { return player; } }
        /// <summary>
        /// Created in LoadFiles; Update calls UpdateBling on it every frame.
        /// </summary>
        public Space SpaceBackground;

        //***************
        //Color and Buffer Info
        public Color BackBufferColor = Color.Black;
        public byte BackBufferControl = (byte)ClearOptions.Target |
            (byte)ClearOptions.DepthBuffer;


        /// <summary>
        /// Nothing in this class assigns it, yet AddDamage sets its resetting flag when the player
        /// dies, so the owner must assign it before any damage can kill the player.
        /// </summary>
        public GameplayScreen gameplayScreen;
        
        //***************
        //Camera and Perspective Info
        int screenHeight;
        /// <summary>
        /// Stored from the constructor; the projection in LoadContent takes its aspect ratio from
        /// the viewport, not from this value.
        /// </summary>
        public int VRES { get { return screenHeight; } set { screenHeight = value; } }

        int screenWidth;
        public int HRES { get { return screenWidth; } set { screenWidth = value; } }
        
        /// <summary>
        /// Only set in LoadContent, so LoadContent must run before any drawing uses Projection or
        /// the Draw* methods.
        /// </summary>
        Matrix projectionFull;

        /// <summary>
        /// Reads the player's matrix, so it throws while no player is loaded.
        /// </summary>
        public Matrix View { get { return player.ViewMatrix; } }
        public Matrix Projection { get { return projectionFull; } }
        
        //***************
        //Various Managers



        public EnemyManager enemyManager;

        /// <summary>
        /// Holds the live animated sprites; AddAnimSprite feeds it, Update and DrawScene drive it,
        /// and Dispose releases it.
        /// </summary>
        private AnimSpriteManager animatedSprite;
        /// <summary>
        /// Receives every projectile from AddProjectile; it is updated and drawn each frame.
        /// </summary>
        private ProjectileManager projectile;
        /// <summary>
        /// Receives systems from AddParticleSystem; it is updated each frame, drawn last in
        /// DrawScene, and released in Dispose.
        /// </summary>
        private ParticleManager particle;
        /// <summary>
        /// Used for level narrative: it is loaded in single-player, receives GameEvent ids and
        /// checkpoint messages, and is updated and drawn every frame.
        /// </summary>
        public NarrativeManager narrativeManager;
        /// <summary>
        /// Updated every frame; UnloadFiles unloads its powerups.
        /// </summary>
        private PowerupManager powerupManager;
        

        /// <summary>
        /// Reloaded from the level folder on every LoadFiles call and passed to the player, enemy
        /// and projectile draws.
        /// </summary>
        LightList levelLights;

        //***************
        //Various Files and their respective XNA Objects
        
        //particles
        Texture2D[] particleTextures;
        /// <summary>
        /// AddParticleSystem indexes this array by the ParticleSystemType value in some cases and
        /// by fixed indices 0 to 6 in others. Those enum values must therefore stay below the array
        /// length of seven.
        /// </summary>
        string[] particleFiles =
        { //0                   1                      2                      3                  4                      5                  6
            "Spark1",          "Point1",              "Spark2",              "Point1",          "Point2",              "fire",            "bling",
        };

        //Animated Sprites (i.e. explosions)
        Texture2D[] animatedSpriteTextures;
        /// <summary>
        /// AddAnimSprite indexes this array by the AnimSpriteType value cast to int, so each sprite
        /// type must map to a valid position here.
        /// </summary>
        string[] animatedSpriteFiles =
        { //0                           1                           2                           3                       4                       5                                6
            "BlasterGrid_16",           "MissileGrid_16",           "ShipGrid_32",              "SpawnGrid_16",         "ShieldGrid_32",        "ShipGridRed_32",                "BlasterGridRed_16",
        };

        //projectiles
        public Model[] projectileModels;
        /// <summary>
        /// Has a single entry. AddProjectile always uses index 0, but DrawProjectile indexes by
        /// ProjectileType, so only a type whose value is 0 falls inside the array.
        /// </summary>
        string[] projectileFiles =
        { //0
            "blaster"
        };
       
        //objectModels
        public Model[] objectModels;
        /// <summary>
        /// Index 0 is the model LoadFiles gives to the player's ship.
        /// </summary>
        string[] objectFiles =
        { //0      1        2        3        4
            "Pong", "Quarks", "Scout", "Leaper", "Tank"
        };

        Matrix[] bones = new Matrix[GameOptions.MaxBonesPerModel];
       
        //***************
        //Level Manager Setup
        public GameManager(AudioManager audioManager,int res_x,int res_y)
        {
            // Only resolution and managers are set up here; lights, textures, models, the player
            // and the HUD wait for LoadFiles.
            this.screenHeight = res_y;
            this.screenWidth = res_x;

            // The projectile, powerup, enemy and narrative managers receive this instance so they
            // can call back into it.
            this.animatedSprite = new AnimSpriteManager();
            this.projectile = new ProjectileManager(this);
            this.particle = new ParticleManager();
            this.powerupManager = new PowerupManager(this);
            this.enemyManager = new EnemyManager(this);
            this.narrativeManager = new NarrativeManager(this);
            this.audioManager = audioManager;
        }

        //Two modes, SinglePlayer or Editor
        private GameMode gameMode = GameMode.SinglePlayer;
        /// <summary>
        /// LoadFiles reads this to decide between loading enemies and narrative (SinglePlayer) and
        /// lowering the player's drag (LevelCreation). Draw2D reads it to choose between the HUD
        /// and the edit cursor text, so set it before LoadFiles.
        /// </summary>
        public GameMode GameMode { get { return gameMode; } set { gameMode = value; } }

        /// <summary>
        /// Does the same as the LevelNumber setter.
        /// </summary>
        public void SetLevel(int LevelNumber)
        {
            levelNumber = LevelNumber;
        }

        /// <summary>
        /// Forwards directly to the enemy manager.
        /// </summary>
        public void KillQuarks()
        {
            enemyManager.KillQuarks();

        }

        //Loads the level graphics tied to the given level
        public void LoadFiles(ContentManager content)
        {
            // Lights are reloaded on every call. Each asset array below is loaded only while it is
            // null, so the arrays persist across calls until UnloadFiles clears them.
            levelLights = LightList.Load("Content/levels/level" + LevelNumber.ToString() + "/level_lights.xml");
            // read the textures info, load and store them
            if (particleTextures == null)
            {
                // For a one-dimensional array GetLength(0) equals Length; the same pattern sizes
                // each array below.
                int count = particleFiles.GetLength(0);
                particleTextures = new Texture2D[count];
                for (int i = 0; i < count; i++)
                {
                    // Builds names such as "Content/particles/Spark1"; the list has two "Point1"
                    // entries, and both load through the same asset name.
                    particleTextures[i] = content.Load<Texture2D>("Content/particles/" + particleFiles[i]);
                }
            }

            // read the textures info, load and store them
            if (animatedSpriteTextures == null)
            {
                int count = animatedSpriteFiles.GetLength(0);
                animatedSpriteTextures = new Texture2D[count];
                for (int i = 0; i < count; i++)
                {
                    animatedSpriteTextures[i] = content.Load<Texture2D>("Content/explosions/" + animatedSpriteFiles[i]);
                }
            }

            // read the models info, load and store them
            if (projectileModels == null)
            {
                int count = projectileFiles.GetLength(0);
                projectileModels = new Model[count];
                for (int i = 0; i < count; i++)
                {
                    projectileModels[i] = content.Load<Model>("Content/projectiles/" + projectileFiles[i]);
                }
            }

            // read the models info, load and store them
            if (objectModels == null)
            {
                int count = objectFiles.GetLength(0);
                objectModels = new Model[count];
                for (int i = 0; i < count; i++)
                {
                    objectModels[i] = content.Load<Model>("Content/models/" + objectFiles[i]);
                }
            }

            // A new ship is created on every call. It needs objectModels to be loaded first, which
            // the block above guarantees.
            player = new Ship(this, objectModels[0],GameOptions.CollisionBoxRadius, GameOptions.InitPlayerPosition);
            SpaceBackground = new Space(this, Vector3.Zero);
           
            if (this.GameMode == GameMode.SinglePlayer)
            {
                // Enemy settings and narrative come from the same level folder as the lights, and
                // only in single-player.
                enemyManager.LoadEnemies("Content/levels/level" + LevelNumber.ToString() + "/EnemySettings.xml");
                narrativeManager.LoadNarrative("Content/levels/level" + LevelNumber.ToString() + "/Narrative.xml");
            }
            else if (this.GameMode == GameMode.LevelCreation)
            {
                // In the editor the player's atomicDrag is set to 0.9f instead of loading enemies.
                player.atomicDrag = 0.9f;
            }
            
            // The HUD is rebuilt here, and UnloadFiles calls GameHUD.UnloadFiles, so UnloadFiles
            // needs a prior LoadFiles or GameHUD is null.
            GameHUD=new HUD(content,this);

            // Restarts the game clock so Update resumes advancing GameManagerTime.
            GameTimerIsRunning = true;
        }

        //Unloads the level graphics tied to the given level
        public void UnloadFiles()
        {
            // Clearing the arrays makes the next LoadFiles load them again through the
            // ContentManager.
            levelLights = null;
            particleTextures = null;
            animatedSpriteTextures = null;
            projectileModels = null;

            // Powerups are unloaded here, while their manager itself stays alive.
            powerupManager.UnloadPowerups();

            objectModels = null;
            // The ship is disposed and cleared; Update and drawing must not run again until
            // LoadFiles creates a new one.
            if (player != null)
                player.Dispose();
            player = null;
            // Throws if LoadFiles never created the HUD.
            GameHUD.UnloadFiles();
        }

        #region Audio Management

        //Plays a sound if there are audio devices
        public void PlaySound(string soundName)
        {
            audioManager.PlayCue(soundName);
        }

        //Plays a sound if there are audio devices
        public void PlayMusic(string soundName)
        {
            audioManager.PlayMusic(soundName);
        }

        public void StopMusic()
        {
            audioManager.StopMusic();
        }

        public void StopSounds()
        {
            audioManager.StopSounds();
        }

        public void PauseSounds()
        {
            audioManager.PauseSounds();
        }

        public void ResumeSounds()
        {
            audioManager.ResumeSounds();
        }

        /// <summary>
        /// Narrative audio has its own play and stop calls on the audio manager, separate from cues
        /// and music.
        /// </summary>
        public void PlayNarrative(string soundName)
        {
            audioManager.PlayNarrative(soundName);
        }

        public void StopNarrative()
        {
            audioManager.StopNarrative();
        }

        

        #endregion


        /// <summary>
        /// Checks for a player, so it can be called after UnloadFiles.
        /// </summary>
        public void StopVibration()
        {
            if(player!=null)
                player.StopVibration();
        }

        /// <summary>
        /// Event ids are passed unchanged to the narrative manager, which decides what each one
        /// triggers.
        /// </summary>
        public void GameEvent(int eventID)
        {
            narrativeManager.NarrativeEvent(eventID);                            
        }

        /// <summary>
        /// Applies area damage only to a living player inside the radius. The factor is 1 minus the
        /// squared ratio of distance to radius. Example: radius 100, player 50 away, damage 40
        /// gives a squared distance of 2500, below 10000; the distance is 50, the ratio 0.5 and the
        /// factor 0.75, so 30 damage is passed on with a unit vector from the blast to the player.
        /// </summary>
        public void AddDamageSplash(int attacker, float damage, Vector3 position, float radius)
        {
            //If the player is alive check the radius damage distance
            if (player != null && player.IsAlive)
            {
                // Points from the blast position toward the player.
                Vector3 delta = player.Position - position;
                //squared distance from explosion to the player
                float distance2 = delta.LengthSquared();

                //if the player is within the radius   
                if (distance2 < radius * radius)
                {
                    //let distance be the real distance and make a direction vector
                    distance2 = (float)Math.Sqrt(distance2);
                    // distance2 now holds the true distance, and this ratio lies in [0, 1) because
                    // of the radius check above.
                    float distance = distance2 / radius;
                    //computer linear fall off of damage
                    distance = (1.0f - distance * distance);
                    //normalize the direction vector
                    delta = delta * (1.0f / distance2);
                    
                    // This call only happens when the squared distance is below the squared
                    // radius, so the damage passed on is always positive.
                    AddDamage(distance * damage, delta);
                }
            }
        }
        
        //Add damage to the player
        public void AddDamage(float damage, Vector3 pushDirection)
        {
            //Add the damage to the player (negative...energy)
            player.AddEnergy(-damage);
            // The player must be loaded, because nothing here checks for null. Each hit lowers
            // energy by damage and sets controller vibration to 0.3f and 0.6f; the death branch
            // below runs whenever energy leaves the ship not alive.
            player.SetVibration(0.3f, 0.6f);
            //if the player is dead
            if (!player.IsAlive)
            {
                //position of exploeion
                Matrix trans = player.Transform;
                // Moves the explosion point 25 units along the ship's forward vector.
                trans.Translation += 25.0f * trans.Forward;

                //particle effects for exploision 
                AddAnimSprite(AnimSpriteType.Ship, trans.Translation, 100, 0, 20.0f, DrawMode.AdditiveAndGlow,0);
                // A ship explosion particle system is added at the same transform as the sprite
                // above.
                AddParticleSystem(ParticleSystemType.ShipExplode, trans);

                // The cue name must exist in the audio manager's sound set.
                PlaySound("ship_explode");
                
                // Rewinds game time to the last checkpoint, or to the initial restart time if none
                // was saved, and lets gameplayScreen carry out the reset.
                GameManagerTime = RestartTime;
                gameplayScreen.resetting = true; 
            }

        }

        /// <summary>
        /// Only lowers the enemy's energy by damage.
        /// </summary>
        public void AddDamage2Enemy(EnemyShip enemy, float damage, Vector3 pushDirection)
        {
            //Add the damage to the enemy (negative...energy)
            enemy.AddEnergy(-damage);
        }
        
        //Basically the update for the entire game
        public bool GameTimerIsRunning { set { timerOn = value; } get { return timerOn; } }
        /// <summary>
        /// Starts true, and LoadFiles sets it true again for each level.
        /// </summary>
        protected bool timerOn = true;
        
        /// <summary>
        /// Advances the clock, then updates the player, enemies, sprites, projectiles, particles,
        /// narrative, powerups and the background in that order. Every manager runs each frame
        /// whether or not the timer is on. It needs LoadFiles to have created the player and
        /// SpaceBackground.
        /// </summary>
        public void Update(float elapsedTime)
        {
            if (GameTimerIsRunning)
                GameManagerTime += elapsedTime;

            //updates each manager
            player.Update(elapsedTime);
            enemyManager.Update(elapsedTime);
            animatedSprite.Update(elapsedTime);
            projectile.Update(elapsedTime);
            particle.Update(elapsedTime);
            narrativeManager.Update(elapsedTime);
            powerupManager.Update(elapsedTime);
            SpaceBackground.UpdateBling();

        }

        //Draws all 3D stuff (something graphics related)
        public void Draw3D(GraphicsDevice gd)
        {
            // Checks gd before any use, so a null device raises ArgumentNullException.
            if (gd == null)
                throw new ArgumentNullException("gd");

            // Clears color to BackBufferColor, depth to 1 (the far value, so the first geometry
            // always passes the depth test) and stencil to 0 before drawing the scene with
            // NormalMapping.
            gd.Clear(ClearOptions.Target | ClearOptions.DepthBuffer,
                BackBufferColor, 1, 0);
            DrawScene(gd, RenderTechnique.NormalMapping);
        }

        public HUD GameHUD;

        //Draws 2d stuff (so like text and stuff)
        public void Draw2D(FontManager font, float elapsedTime)
        {
            // Checks font first because its screen rectangle is read next.
            if (font == null)
                throw new ArgumentNullException("font");

            // The screen rectangle is passed to the HUD as its layout area.
            Rectangle rect = font.ScreenRectangle;
 
            //Draw the regular gameplay 2D stuff
            if(gameMode == GameMode.SinglePlayer)
                GameHUD.Draw(font,rect);

            // Narrative text draws in every mode, between the HUD and the editor text.
            narrativeManager.Draw(font);
           
            
            //Draws some more stuff if we are in the level editor
            if (this.GameMode == GameMode.LevelCreation)
            {
                // Only the editor shows the cursor text; in single-player the HUD above draws
                // instead.
                player.EditCursor.DrawText(font);
            }
        }

        //Does the rendering for all of the stuff
        private void DrawScene(GraphicsDevice gd, RenderTechnique technique)
        {
            //check the graphics device
            if (gd == null)
                throw new ArgumentNullException("gd");

            // Camera position and view-projection are computed once and shared by every draw
            // below. Models (player, enemies, projectiles) draw before sprites and particles.
            Vector3 cameraPosition = player.CameraPosition;
            Matrix viewProjection = player.ViewMatrix * projectionFull;
            
            //draw the player
            if (player.IsAlive)
                player.Draw(gd, technique, cameraPosition, viewProjection, levelLights);

            //draw the enemies
            enemyManager.DrawEnemies(gd, technique, cameraPosition, viewProjection, levelLights);

            //draw the projectiles
            projectile.Draw(gd, technique, cameraPosition, viewProjection, levelLights);

            //draw the sprites
            animatedSprite.Draw(gd, cameraPosition, player.ViewUp, viewProjection, 0, true);

            //draw the particle systems
            particle.Draw(gd, viewProjection);

        } 

        //Saves the point in time where the player was
        public void SaveCheckpoint()
        {
            // A later death rewinds GameManagerTime to this value, so play resumes from this
            // moment.
            RestartTime = GameManagerTime;

            // The number and text are passed straight to the narrative manager's message display.
            narrativeManager.SetMessage(3, "Checkpoint Reached!");
        }

        // This pretty much just loads the the XNA stuff (HLSL, XAudio CUE, and other Content)
        //Stuff a real game developer would know how to do
        public void LoadContent(GraphicsDevice gd, ContentManager content)
        {
            // The sprite and particle managers load their own content here, separately from the
            // per-level files in LoadFiles.
            animatedSprite.LoadContent(gd, content);
           
            particle.LoadContent(gd, content);

            float aspectRatio;
            // Example: a 1280 by 720 viewport gives an aspect ratio of about 1.78.
            Viewport vp = gd.Viewport;
            // The width is cast to float before dividing, so the division is not done in integers.
            aspectRatio =
                (float)vp.Width / gd.Viewport.Height;

            // compute the projection matrix from the Fov
            projectionFull = Matrix.CreatePerspectiveFieldOfView(
                MathHelper.ToRadians(60.0f),
                aspectRatio,
                1.0f, 10000.0f);
        }

        //Unloads the XNA content
        public void UnloadContent()
        {
            // Runs UnloadFiles first, which needs the HUD from LoadFiles. It then unloads sprite
            // and particle content and enemies, stops narrative audio, clears the subtitle with
            // empty strings and resets narrativeTime to 0.
            UnloadFiles();

            animatedSprite.UnloadContent();
            particle.UnloadContent();
            enemyManager.UnloadEnemies();
            
            StopNarrative();
            narrativeManager.SetSubtitle(1.0f, "", "", "");
            narrativeManager.narrativeTime = 0;

            // Zeroes both motors on the current player's controller so vibration does not continue
            // after unloading.
            GamePad.SetVibration(InputManager.GetInstance().CurrentPlayerIndex, 0.0f, 0.0f);
        }

        #region Collision testing functions

        //tests if the position is inside the player bounding box (point spec).
        public int GetPlayerAtPosition(Vector3 position)
        {
            //if the player is valid this frame
            if (player != null && player.IsAlive)
            {
                //collision test
                if (player.box.PointInside(position - player.Position))
                    return 0;
            }
            // Returns 0 when the point lies in the player's box and -1 otherwise, including when
            // no player is loaded or the player is dead. The point is made relative by subtracting
            // the player position only, with no rotation applied.
            return -1;
        }

        #endregion

        #region Game Entity Access Functions

        // get the Player
        public Ship GetPlayer()
        {
            // Returns the same field as the Player property; it is null outside the
            // LoadFiles–UnloadFiles span.
            return player;
        }

        #endregion






        #region Particle System Functions

        // add a particle system on the fly dynamically
        public ParticleSystem AddParticleSystem(ParticleSystemType type,
            Matrix transform)
        {
            // Builds one configured particle system per type, adds it to the particle manager and
            // returns it. A type with no case leaves ps null, so nothing is added and null is
            // returned. particleTextures must already be loaded by LoadFiles.
            ParticleSystem ps = null;

            switch (type)
            {
                case ParticleSystemType.ShipExplode:
                    // The two Vector4 values, the texture and the draw mode distinguish this
                    // variant from the others that share the same numeric layout.
                    ps = new ParticleSystem(ParticleSystemType.ShipExplode, 400, 0, 0, 0.8f, 0.8f, 20, 50, 600, 1000,
                        new Vector4(0.05f, 0.05f, 0.6f, 0.8f),
                        new Vector4(0.1f, 0.23f, 0.5f, 0.4f),
                        particleTextures[(int)type],
                        DrawMode.Additive, transform);
                    break;
                // Built as a ShipExplode system with redder Vector4 values and texture 0.
                case ParticleSystemType.ShipExplodeRed:
                    ps = new ParticleSystem(ParticleSystemType.ShipExplode, 400, 0, 0, 0.8f, 0.8f, 20, 50, 600, 1000,
                        new Vector4(0.6f, 0.05f, 0.6f, 0.2f),
                        new Vector4(0.7f, 0.23f, 0.5f, 0.4f),
                        particleTextures[0],
                        DrawMode.Additive, transform);
                    break;
                case ParticleSystemType.ShipTrail:
                    // Uses the enum value as its texture index, like ShipExplode, MissileExplode,
                    // BlasterTrail and BlasterExplode.
                    ps = new ParticleSystem(ParticleSystemType.ShipTrail, 150, -2, 0, 0.5f, 2, 50, 100, 1000, 1500,
                        new Vector4(0.015f, 0.12f, 0.8f, 0.8f),
                        new Vector4(0.3f, 0.3f, 0.8f, 0.0f),
                        particleTextures[(int)type],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.MissileExplode:
                    ps = new ParticleSystem(ParticleSystemType.MissileExplode, 150, 0, 0, 0.5f, 0.5f, 20, 60, 800, 1200,
                        new Vector4(1f, 1f, 1f, 1.5f),
                        new Vector4(1f, 1f, 1f, -0.5f),
                        particleTextures[(int)type],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.BlasterTrail:
                    ps = new ParticleSystem(ParticleSystemType.BlasterTrail, 60, 15, 0, 0.5f, 1, 75, 160, 1000, 1500,
                        new Vector4(0.05f, 0.05f, 0.6f, 0.8f),
                        new Vector4(0.1f, 0.23f, 0.5f, 0.0f),
                        particleTextures[(int)type],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.BlasterExplode:
                    ps = new ParticleSystem(ParticleSystemType.BlasterExplode, 40, 2, 0, 0.25f, 0.25f, 30, 40, 200, 800,
                        new Vector4(0.05f, 0.05f, 0.6f, 0.8f),
                        new Vector4(0.1f, 0.23f, 0.5f, 0.0f),
                        particleTextures[(int)type],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                // Uses fixed texture 3 instead of an index taken from the type.
                case ParticleSystemType.BlasterCharge:
                    ps = new ParticleSystem(ParticleSystemType.BlasterCharge, 120, 0, 0, 0.5f, 1, 15, 30, 1000, 1500,
                        new Vector4(0.05f, 0.05f, 0.6f, 0.05f),
                        new Vector4(0.03f, 0.12f, 0.5f, 0.12f),
                        particleTextures[3],
                        DrawMode.AdditiveAndGlow, transform);
                    break;

                // The negative variants reuse the BlasterTrail, BlasterExplode and BlasterCharge
                // types, with Vector4 values whose first component dominates.
                case ParticleSystemType.BlasterTrailNegative:
                    ps = new ParticleSystem(ParticleSystemType.BlasterTrail, 60, 15, 0, 0.5f, 1, 75, 160, 1000, 1500,
                        new Vector4(0.6f, 0.05f, 0.05f, 0.1f),
                        new Vector4(0.5f, 0.12f, 0.03f, 0.15f),
                        particleTextures[3],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.BlasterExplodeNegative:
                    ps = new ParticleSystem(ParticleSystemType.BlasterExplode, 30, 2, 0, 0.25f, 0.25f, 30, 40, 200, 800,
                        new Vector4(0.6f, 0.05f, 0.05f, 0.05f),
                        new Vector4(0.5f, 0.12f, 0.03f, 0.15f),
                        particleTextures[4],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.BlasterChargeNegative:
                    ps = new ParticleSystem(ParticleSystemType.BlasterCharge, 120, 0, 0, 0.5f, 1, 15, 30, 1000, 1500,
                        new Vector4(0.6f, 0.05f, 0.05f, 0.05f),
                        new Vector4(0.5f, 0.12f, 0.03f, 0.10f),
                        particleTextures[3],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.ThrustRing:
                    ps = new ParticleSystem(ParticleSystemType.ThrustRing, 800, 0, 24.75f, 0.50f, 2.5f, 12, 16, 1000, 1500,
                        new Vector4(0.500f, 7.0f, 0.0f, 0.02f),
                        new Vector4(0.6f, 7.0f, 0.0f, 0.1f),
                        particleTextures[5],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.BlingParticles:
                    // One argument is the distance of InitPlayerPosition from the origin, taken
                    // with Length().
                    ps = new ParticleSystem(ParticleSystemType.BlingParticles, 4000, 0, GameOptions.InitPlayerPosition.Length(), 5f, 10.5f, 0, 20, 1000, 1500,
                        new Vector4(0.8f, 0.8f, 0.8f, 0.23f),
                        new Vector4(0.8f, 0.8f, 0.8f, 0.43f),
                        particleTextures[6],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                // Both Rugoid variants are built as BlasterTrail systems and differ only in
                // Vector4 values and texture.
                case ParticleSystemType.RugoidProjectile:
                    ps = new ParticleSystem(ParticleSystemType.BlasterTrail, 75, 0, 0, 0.5f, 10, 15, 30, 1000, 1500,
                        new Vector4(0.7f, 0.2f, 0.3f, 0.8f),
                        new Vector4(0.7f, 0.2f, 0.3f, 0.2f),
                        particleTextures[5],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.RugoidProjectileBlue:
                    ps = new ParticleSystem(ParticleSystemType.BlasterTrail, 75, 0, 0, 0.5f, 10, 15, 30, 1000, 1500,
                        new Vector4(0.1f, 0.2f, 0.3f, 0.7f),
                        new Vector4(0.1f, 0.2f, 0.3f, 0.6f),
                        particleTextures[6],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.Beam:
                    ps = new ParticleSystem(ParticleSystemType.Beam, 600, 25, 24.75f, 0.50f, 2.5f, 12, 16, 1000, 1500,
                        new Vector4(0.500f, 7.0f, 0.0f, 0.1f),
                        new Vector4(0.6f, 7.0f, 0.0f, 0.5f),
                        particleTextures[5],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                // Built as a ShipTrail system with texture 1.
                case ParticleSystemType.TankThruster:
                    ps = new ParticleSystem(ParticleSystemType.ShipTrail, 175, 0, 20, 0.5f, 2f, 50, 100, 1000, 1500,
                        new Vector4(0.015f, 0.12f, 0.8f, 0.8f),
                        new Vector4(0.3f, 0.5f, 0.8f, 0.1f),
                        particleTextures[1],
                        DrawMode.AdditiveAndGlow, transform);
                    break;
                case ParticleSystemType.CannonExplode:
                    // Uses texture 0 with plain additive drawing, like the ship explosions.
                    ps = new ParticleSystem(ParticleSystemType.CannonExplode, 600, 0, 0, 0.8f, 0.8f, 40, 60, 600, 1000,
                        new Vector4(0.8f, 0.1f, 0.6f, 0.8f),
                        new Vector4(0.7f, 0.1f, 0.5f, 0.2f),
                        particleTextures[0],
                        DrawMode.Additive, transform);
                    break;


           }

            // add the particle system
            if (ps != null)
                particle.Add(ps);

            return ps;
        }

        #endregion

        #region Animated Sprite Functions

        // Add a new animated sprite
        public AnimSprite AddAnimSprite(AnimSpriteType type,
            Vector3 position, float radius, float viewOffset, float frameRate, DrawMode mode, int player)
        {
            // Picks the texture by the AnimSpriteType value and passes 256, 256 along. The int
            // parameter named player hides the player field inside this method. The sprite is
            // registered with the manager and returned so the caller can keep it.
            AnimSprite aSprite = new AnimSprite(type,
                position, radius, viewOffset, animatedSpriteTextures[(int)type],
                256, 256, frameRate, mode, player);

            animatedSprite.Add(aSprite);

            return aSprite;
        }

        #endregion

        #region Projectile Functions

        // add a new projectile
        public Projectile AddProjectile(ProjectileType type, int player,
            Matrix transform, float velocity, float damage, Vector3 destination, RenderTechnique technique)
        {
            // Always uses projectile model 0; the type is passed to the projectile separately.
            Projectile proj = new Projectile(type, projectileModels[0],
                player, velocity, damage, transform, destination, technique);

            projectile.Add(proj);

            return proj;
        }

        // Draws the projectile
        public void DrawProjectile(GraphicsDevice gd,
            ProjectileType p, RenderTechnique technique,
            Vector3 cameraPosition,
            Matrix world,
            Matrix viewProjection, LightList lights)
        {
            // Looks up the model by the ProjectileType value, which must fall inside
            // projectileModels.
            DrawModel(gd, projectileModels[(int)p], technique,
                cameraPosition, world, viewProjection, lights);
        }

        #endregion

        #region Model Functions

        // Drawing the player and other models cannot be done in a framework
        //It just runs too damn slow <_<
        //DrawModle just draws whatever you send it
        public void DrawModel(GraphicsDevice gd,
            Model model, RenderTechnique technique,
            Vector3 cameraPosition,
            Matrix world,
            Matrix viewProjection, LightList lights)
        {

            // Restores opaque drawing state with point sprites, alpha blending and alpha test off
            // and depth read/write on, whatever earlier draws left set. The same block opens each
            // model-drawing method below.
            gd.RenderState.PointSpriteEnable = false;
            gd.RenderState.DepthBufferWriteEnable = true;
            gd.RenderState.AlphaBlendEnable = false;
            gd.RenderState.AlphaTestEnable = false;
            gd.RenderState.DepthBufferEnable = true;

            if (gd == null)
                throw new ArgumentNullException("gd");

            //XNA stuff that I still don't know :D
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            // Fills each bone's transform relative to the model root; a mesh's parent bone times
            // world places that mesh in the scene.
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                // The foreach casts every effect to BasicEffect, so a mesh with a different effect
                // type throws InvalidCastException.
                foreach (BasicEffect effect in mesh.Effects)
                {
                    // Turns on BasicEffect's default three-light setup. View and projection come
                    // from the player and projectionFull rather than from the camera and lights
                    // parameters.
                    effect.EnableDefaultLighting();
                    effect.LightingEnabled = true;
                    effect.TextureEnabled = true;
                    effect.World = boneTransforms[mesh.ParentBone.Index] * world;
                    effect.View = player.ViewMatrix;
                    effect.Projection = projectionFull;
                    // A mid grey specular of 0.4f; the Scout and Leaper methods use a much dimmer
                    // 0.01f.
                    effect.SpecularColor = new Vector3(0.4f, 0.4f, 0.4f);
                }
                mesh.Draw();
            }


        }

        /// <summary>
        /// Works like DrawModel but does not set TextureEnabled, leaving that effect setting as it
        /// was, and uses a near-black specular.
        /// </summary>
        public void DrawScout(GraphicsDevice gd,
            Model model, RenderTechnique technique,
            Vector3 cameraPosition,
            Matrix world,
            Matrix viewProjection, LightList lights)
        {

            gd.RenderState.PointSpriteEnable = false;
            gd.RenderState.DepthBufferWriteEnable = true;
            gd.RenderState.AlphaBlendEnable = false;
            gd.RenderState.AlphaTestEnable = false;
            gd.RenderState.DepthBufferEnable = true;

            if (gd == null)
                throw new ArgumentNullException("gd");

            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();

                    effect.World = boneTransforms[mesh.ParentBone.Index] * world;
                    effect.View = player.ViewMatrix;
                    effect.Projection = projectionFull;

                    effect.SpecularColor = new Vector3(.01f, .01f, .01f);
                }
                mesh.Draw();
            }


        }

        /// <summary>
        /// The mesh world comes from the caller's boneTransforms, which must have an entry for
        /// every mesh's ParentBone.Index; the transforms copied from the model do not feed the
        /// effect.
        /// </summary>
        public void DrawLeaper(GraphicsDevice gd,
            Model model, RenderTechnique technique,
            Vector3 cameraPosition,
            Matrix world,
            Matrix viewProjection, LightList lights, Matrix[] boneTransforms)
        {

            gd.RenderState.PointSpriteEnable = false;
            gd.RenderState.DepthBufferWriteEnable = true;
            gd.RenderState.AlphaBlendEnable = false;
            gd.RenderState.AlphaTestEnable = false;
            gd.RenderState.DepthBufferEnable = true;

            if (gd == null)
                throw new ArgumentNullException("gd");

            //XNA stuff that I still don't know :D
            Matrix[] bones = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(bones);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.World = boneTransforms[mesh.ParentBone.Index] * world;
                    effect.EnableDefaultLighting();
                    effect.View = player.ViewMatrix;
                    effect.Projection = projectionFull;

                    effect.SpecularColor = new Vector3(.01f, .01f, .01f);
                }
                mesh.Draw();
            }


        }

        /// <summary>
        /// Skips EnableDefaultLighting and sets a white specular.
        /// </summary>
        public void DrawSpace(GraphicsDevice gd,
            Model model, RenderTechnique technique,
            Vector3 cameraPosition,
            Matrix world,
            Matrix viewProjection, LightList lights)
        {

            gd.RenderState.PointSpriteEnable = false;
            gd.RenderState.DepthBufferWriteEnable = true;
            gd.RenderState.AlphaBlendEnable = false;
            gd.RenderState.AlphaTestEnable = false;
            gd.RenderState.DepthBufferEnable = true;

            if (gd == null)
                throw new ArgumentNullException("gd");

            //XNA stuff that I still don't know :D
            Matrix[] boneTransforms = new Matrix[model.Bones.Count];
            model.CopyAbsoluteBoneTransformsTo(boneTransforms);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.LightingEnabled = true;

                    // An ambient color far above 1 per channel makes ambient light alone drive lit
                    // surfaces to full brightness.
                    effect.AmbientLightColor = new Vector3(200, 200, 200);
                    effect.SpecularColor = Color.White.ToVector3();

                    effect.World = boneTransforms[mesh.ParentBone.Index] * world;

                    effect.View = player.ViewMatrix;
                    effect.Projection = projectionFull;
                }
                mesh.Draw();
            }

        }


        #endregion

        #region IDisposable Members

        /// <summary>
        /// Becomes true after the first Dispose(true) call completes.
        /// </summary>
        public bool IsDisposed { get { return isDisposed; } }
        private bool isDisposed;

        public void Dispose()
        {
            // Suppresses finalization after disposing the managed members.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Repeat calls do nothing. The sprite and particle managers are nulled, so Update or
            // drawing after Dispose would throw.
            if (disposing && !isDisposed)
            {
                if (animatedSprite != null)
                {
                    animatedSprite.Dispose();
                    animatedSprite = null;
                }

                if (particle != null)
                {
                    particle.Dispose();
                    particle = null;
                }
                isDisposed = true;
            }
        }



        #endregion
    }
}
