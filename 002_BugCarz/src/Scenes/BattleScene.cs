/*
 * Runs one arena match for up to four players and provides a decaying shake helper. LoadContent
 * builds the arena, the particle effects, eight candidate inputs, four players and four tinted
 * cars, and it starts two music layers; it must run before Update or Draw. Each Update lets an
 * idle input claim the next free player slot, which puts that slot's car into the world. It then
 * advances music, physics, particles, zoom and spawners, and it checks for a player who has
 * reached a score of 5. Draw renders the world in layered passes through the zoom transform, then
 * a score panel in screen space.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Bismuth.Framework;
using Bismuth.Framework.Graphics;
using Bismuth.Framework.Particles;
using Bismuth.Framework.Storyboarding;
using Bismuth.Framework.Mathematics;
using Bismuth.Framework.SceneFramework;
using Bismuth.Framework.Physics;
using Bismuth.Framework.Physics.Collision;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using BugCarz.Actors;
using BugCarz.Collision;
using BugCarz.Audio;

namespace BugCarz.Scenes
{
    /// <summary>
    /// Produces a shake offset on each axis whose amplitude shrinks linearly with time. StartX or
    /// StartY arms an axis, Update advances it, and Matrix exposes the current offset as a
    /// translation.
    /// </summary>
    public class Earthquake 
    {
        private Vector3 _translation;
        private Vector2 _timer;
        private Vector2 _amount;
        private bool _isStoppedX = true;
        private bool _isStoppedY = true;

        public bool IsStoppedX
        {
            get { return _isStoppedX; }
        }

        public bool IsStoppedY
        {
            get { return _isStoppedY; }
        }

        public void StartX(float amount)
        {
            _timer.X = 0;
            _amount.X = amount;
            _isStoppedX = false;

        }

        public void StartY(float amount)
        {
            _timer.Y = 0;
            _amount.Y = amount;
            _isStoppedY = false;
        }

        public Matrix Matrix
        {
            // Z is never written, so the shift stays in the plane.
            get { return Matrix.CreateTranslation(_translation); }
        }

        /// <summary>
        /// Each running axis advances its phase by 0.03 radians and loses 0.02 of amplitude per
        /// millisecond, so StartX(20) stops after 1000 ms. After StartX(20) and one 16 ms frame,
        /// the phase is 0.48 and the amplitude is 19.68, which gives (int)(sin 0.48 × 19.68) = 9.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            float elapsed = (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            if (!_isStoppedX)
            {
                _timer.X += 0.03f * elapsed;
                _amount.X -= 0.02f * elapsed;

                if (_amount.X > 0)
                {
                    // The cast truncates toward zero, so the offset moves in whole units.
                    _translation.X = (int)(Math.Sin(_timer.X) * _amount.X);
                }
                else
                {
                    // When an axis stops, its translation keeps the last value it had until that
                    // axis is started again.
                    _isStoppedX = true;
                }
            }

            if (!_isStoppedY)
            {
                _timer.Y += 0.03f * elapsed;
                _amount.Y -= 0.02f * elapsed;

                if (_amount.Y > 0)
                {
                    _translation.Y = (int)(Math.Sin(_timer.Y) * _amount.Y);
                }
                else
                {
                    _isStoppedY = true;
                }
            }
        }
    }

    public class BattleScene : GameScene
    {
        public SoundElement AlienConquestLayer1, AlienConquestLayer2;

        /// <summary>Gets the Game that owns this scene.</summary>
        public new BugCarzGame Game { get; private set; }
        public World World { get; private set; }
        public Matrix WorldTransform { get; set; }

        public ZoomManager ZoomManager { get; private set; }
        public BorderCollisionSpace BorderCollisionSpace { get; private set; }
        public CircleCollisionSpace LarvaeCollisionSpace { get; private set; }

        public IParticleEffect SlimeBallParticleEffect { get; set; }
        public IParticleEffect SlimeImpactParticleEffect { get; set; }
        public IParticleEffect BloodParticleEffect { get; set; }
        public IParticleEffect BloodSpringParticleEffect { get; set; }
        public IParticleEffect BloodSplatterParticleEffect { get; set; }
        public IParticleEffect TyreTracksParticleEffect { get; set; }
        public IParticleEffect DustParticleEffect { get; set; }

        public Arena Arena { get; set; }
        public Player[] Players { get; private set; }
        /// <summary>
        /// Eight input configurations waiting to join. An entry becomes null once it claims a
        /// player slot.
        /// </summary>
        private PlayerInput[] _inactivePlayerInputs;
        public List<BugCar> BugCars;

        private Texture2D[] _winner;
        /// <summary>
        /// Swatch color for each slot in the score panel, shifted by that slot's HSL offset when
        /// its car is created.
        /// </summary>
        private Color[] _colors;
        private HslColor[] _hslColors;
        /// <summary>
        /// Counts the joined players and is also the index of the next free slot in Players.
        /// </summary>
        private int _playerCount;
        /// <summary>
        /// Stays 0 until a player reaches 5 points, then serves as a one-based index into _winner.
        /// </summary>
        private int _winnerPlayerIndex;
        /// <summary>
        /// One car per player slot, built and tinted in LoadContent and placed in the world only
        /// when its slot is filled.
        /// </summary>
        private BugCar[] _preload;

        public BattleScene(BugCarzGame game)
            : base(game.SceneManager)
        {
            this.Game = game;
            World = new World();
            World.PhysicsSimulator.LinkIterations = 4;

            BorderCollisionSpace = new BorderCollisionSpace();
            // Cars are kept inside the rectangle from 40 to 1240 across and from 40 to 760 down.
            BorderCollisionSpace.BoundingBox = new BoundingBox2D(40, 40, 1240, 760);
            LarvaeCollisionSpace = new CircleCollisionSpace();
            LarvaeCollisionSpace.HandleCollision = false;

            ZoomManager = new ZoomManager(Game);
            ZoomManager.ScreenBox = new BoundingBox2D(0, 0, Game.ResolutionManager.VirtualWidth, Game.ResolutionManager.VirtualHeight);
            ZoomManager.ActorBox = new BoundingBox2D(-200, 200);
            
            _inactivePlayerInputs = new PlayerInput[8];
            BugCars = new List<BugCar>();

            _winner = new Texture2D[4];
            _colors = new Color[4];
            _hslColors = new HslColor[4];
            _preload = new BugCar[4];
        }

        /// <summary>
        /// Order matters here: _hslColors must be filled before CreateBugCar reads them. Resetting
        /// _colors first means each slot's color is shifted only once per load.
        /// </summary>
        public override void LoadContent()
        {
            _colors[0] = new Color(217, 158, 103);
            _colors[1] = _colors[0];
            _colors[2] = _colors[0];
            _colors[3] = _colors[0];

            _hslColors[0] = new HslColor { H = 0, L = 0, S = 0 };
            _hslColors[3] = new HslColor { H = 0.2, L = 0, S = -0.3 };
            _hslColors[1] = new HslColor { H = -0.06, L = 0, S = -0.2 };
            _hslColors[2] = new HslColor { H = 0.4, L = 0, S = -0.3 };

            Arena = Game.XmlContent.Load<Arena>(@"Arenas/Arena", @"Arena");

            // Only larvae spawners among the doodads are loaded, and Update and Draw use the same
            // filter.
            foreach (Doodad dood in Arena.Doodads)
                if (dood is LarvaeSpawner)
                    dood.LoadContent();

            for (int i = 0; i < 4; i++)
                _winner[i] = Game.Content.Load<Texture2D>(@"Textures/Menu/Win" + (i + 1));

            // The zoom limits come from the background size scaled by 0.625.
            ZoomManager.WorldBox = new BoundingBox2D(0, 0, Arena.Background.Width * 0.625f, Arena.Background.Height * 0.625f);

            // Every effect draws its particles from the game's shared particle pool.
            SlimeBallParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/Slime", "SlimeBall");
            SlimeBallParticleEffect.Pool = Game.ParticlePool;
            SlimeImpactParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/Slime", "SlimeImpact");
            SlimeImpactParticleEffect.Pool = Game.ParticlePool;
            BloodParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/Damage", "Blood");
            BloodParticleEffect.Pool = Game.ParticlePool;
            BloodSpringParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/Damage", "BloodSpring");
            BloodSpringParticleEffect.Pool = Game.ParticlePool;
            BloodSplatterParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/Damage", "BloodSplatter");
            BloodSplatterParticleEffect.Pool = Game.ParticlePool;
            TyreTracksParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/TyreTracks", "TyreTracks");
            TyreTracksParticleEffect.Pool = Game.ParticlePool;
            DustParticleEffect = Game.XmlContent.Load<IParticleEffect>(@"ParticleEffects/Dusty", "Dusty");
            DustParticleEffect.Pool = Game.ParticlePool;

            for (int i = 0; i < 8; i++)
                _inactivePlayerInputs[i] = Game.XmlContent.Load<PlayerInput>(@"Input/PlayerInput", @"Player" + (i + 1));

            Players = new Player[4];

            for (int i = 0; i < 4; i++)
                Players[i] = new Player(Game, i + 1);

            // Cars for all four slots are created up front, so joining only adds an existing car
            // to the world.
            for (int i = 0; i < 4; i++)
                _preload[i] = CreateBugCar(i);

            #region AlienConquest

            // Both layers repeat and are not registered with the sound manager, so this scene
            // drives them through its own Update calls. Layer 2 starts at volume 0 and is raised
            // by Update.
            AlienConquestLayer1 = new SoundElement("Music_AlienConquestLayer1", Game.SoundManager, false, true, 100, 100);
            AlienConquestLayer1.AddTrack("AlienConquestLayer1");
            AlienConquestLayer1.Play();
            AlienConquestLayer2 = new SoundElement("Music_AlienConquestLayer1", Game.SoundManager, false, true, 0, 100);
            AlienConquestLayer2.AddTrack("AlienConquestLayer2");
            AlienConquestLayer2.Play();

            
            #endregion
        }

        /// <summary>
        /// Wires a joining car into physics. The new car and every car already in BugCars add each
        /// other's collision spaces, then the car gets the arena and border spaces and is tracked
        /// by the zoom. The caller adds the car to BugCars only afterwards, so the loop never pairs
        /// a car with its own space.
        /// </summary>
        private void AddCarToWorld(BugCar bugCar)
        {
            bugCar.SetWheelPositions();
            bugCar.CreateLinks();

            bugCar.AddToWorld(World);
            bugCar.AddLarvaeCollisionSpace(LarvaeCollisionSpace);

            foreach (BugCar otherCar in BugCars)
            {
                bugCar.AddCollisionSpace(otherCar.CollisionSpace);
                otherCar.AddCollisionSpace(bugCar.CollisionSpace);
            }

            bugCar.AddCollisionSpace(Arena.CollisionSpace);
            bugCar.AddCollisionSpace(BorderCollisionSpace);

            ZoomManager.Actors.Add(bugCar);
        }

        /// <summary>
        /// Puts the car at its slot's start point and shifts its body colors, except the eyes, by
        /// the slot's HSL offset. The slot's swatch color gets the same shift, so the score panel
        /// matches the car.
        /// </summary>
        private BugCar CreateBugCar(int playerIndex)
        {
            BugCar bugCar = new BugCar(Game);
            bugCar.LoadContent();

            if (playerIndex == 0)
                bugCar.Position = new Vector2(200, 200);
            if (playerIndex == 1)
                bugCar.Position = new Vector2(1100, 150);
            if (playerIndex == 2)
                bugCar.Position = new Vector2(1100, 650);
            if (playerIndex == 3)
                bugCar.Position = new Vector2(200, 650);

            ColorHelper.AddHsl(bugCar.BodyVisual, _hslColors[playerIndex], new string[] { "EyeLeft", "EyeRight" });
            _colors[playerIndex] = ColorHelper.AddHsl(_colors[playerIndex], _hslColors[playerIndex]);

            return bugCar;
        }

        /// <summary>
        /// Recursively sets the slot color on each visual whose Name is not in ignoreList. The
        /// children of an ignored visual are still visited.
        /// </summary>
        public void TintBugCar(GameVisual gameVisual, int colorIndex, params string[] ignoreList)
        {
            if (!ignoreList.Contains(gameVisual.Name))
                gameVisual.Color = _colors[colorIndex];

            foreach (GameVisual child in gameVisual.Children)
                TintBugCar(child, colorIndex, ignoreList);
        }

        /// <summary>
        /// Scans the eight idle inputs in order. A first press of ActionA, ActionB or Up claims the
        /// next slot, so slots go by join order and not by input number: if input 6 presses first,
        /// it becomes Players[0]. The inner _playerCount check stops a fifth join when several
        /// inputs press in the same frame.
        /// </summary>
        private void UpdatePlayerSpawn()
        {
            if (_playerCount < 4)
            {
                for (int i = 0; i < 8; i++)
                {
                    PlayerInput pi = _inactivePlayerInputs[i];
                    if (pi != null && _playerCount < 4)
                        if (pi.ActionA.IsPressedOnce || pi.ActionB.IsPressedOnce || pi.Up.IsPressedOnce)
                        {
                            Player player = Players[_playerCount];
                            player.Input = pi;

                            // The car is chosen by the player's index, not by the input, so each
                            // slot keeps its own start position and tint.
                            BugCar bugCar = _preload[player.PlayerIndex - 1];

                            AddCarToWorld(bugCar);
                            bugCar.Player = player;
                            bugCar.Input = pi;
                            BugCars.Add(bugCar);
                            // Clearing the entry takes the input out of the idle pool, so it
                            // cannot join twice.
                            _inactivePlayerInputs[i] = null;
                            _playerCount++;
                        }
                }
            }
        }

        public override void Update(GameTime gameTime)
        {
            // The rest of this Update still runs for the current frame after the switch to the
            // menu.
            if (Keyboard.GetState().IsKeyDown(Keys.Escape))
            {
                AlienConquestLayer1.Stop();
                AlienConquestLayer2.Stop();
                Game.ReloadBattleScene();
                Game.SoundManager.getElement("Music_Theme").Play();
                Game.SceneManager.ChangeScene(@"MenuScene", new SceneTransitions.FadeSceneTransition(Game));
            }
            // Once there is a winner, the match stops advancing, and only the Escape check above
            // still runs.
            if (_winnerPlayerIndex > 0)
                return;

            UpdatePlayerSpawn();

            #region AlienConquest
            AlienConquestLayer1.Update(gameTime);
            // With two or more players, layer 2's volume follows the zoom scale: a scale of 1.0
            // gives 60 and a scale of 0.6 gives 100.
            if(_playerCount > 1)
            AlienConquestLayer2.Volume = 160 - (int)(ZoomManager._scale * 100);
            AlienConquestLayer2.Update(gameTime);
            #endregion

            World.Update(gameTime);

            SlimeBallParticleEffect.Update(gameTime);
            SlimeImpactParticleEffect.Update(gameTime);
            BloodParticleEffect.Update(gameTime);
            BloodSpringParticleEffect.Update(gameTime);
            BloodSplatterParticleEffect.Update(gameTime);
            TyreTracksParticleEffect.Update(gameTime);
            DustParticleEffect.Update(gameTime);

            ZoomManager.Update(gameTime);
            WorldTransform = ZoomManager.WorldTransform;

            foreach (Doodad dood in Arena.Doodads)
                if (dood is LarvaeSpawner)
                    dood.Update(gameTime);

            // A player wins at exactly 5 points. If several players reach it in the same frame,
            // the last one in slot order is kept.
            for (int i = 0; i < _playerCount; i++)
                if (Players[i].Score == 5)
                    _winnerPlayerIndex = Players[i].PlayerIndex;
        }

        public override void Draw(GameTime gameTime)
        {
            Game.GraphicsDevice.Clear(Color.Black);

            Game.PrimitiveBatch.WorldTransform = WorldTransform;

            // Immediate sort mode draws in call order, so the sequence below sets the layering.
            // The zoom transform is combined with the resolution scale.
            Game.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, WorldTransform * Game.ResolutionManager.Matrix);

            Arena.Draw(gameTime);
            
            // Ground effects are drawn under everything that moves.
            BloodSplatterParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);
            TyreTracksParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);
            DustParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);

            foreach (BugCar bugCar in BugCars)
                bugCar.DrawShadow(gameTime);

            // Larvae shadows, and larvae that are not free, are drawn below the cars. Free larvae
            // are drawn later, above the cars and slime balls.
            foreach (Actor actor in World.Actors)
                if (actor is Larvae)
                {
                    Larvae larvae = (Larvae)actor;
                    larvae.DrawShadow(gameTime);
                    if (!larvae.IsFree)
                        actor.Draw(gameTime);

                }

            foreach (Doodad dood in Arena.Doodads)
                if (dood is LarvaeSpawner)
                    dood.Draw(gameTime);

            // All wheels are drawn before any car body, so a body also covers the wheels of a car
            // beside it.
            foreach (BugCar bugCar in BugCars)
                bugCar.DrawWheels(gameTime);

            foreach (BugCar bugCar in BugCars)
                bugCar.Draw(gameTime);

            foreach (Actor actor in World.Actors)
                if (actor is SlimeBall)
                    actor.Draw(gameTime);

            foreach (Actor actor in World.Actors)
                if (actor is Larvae)
                {
                    Larvae larvae = (Larvae)actor;
                    if (larvae.IsFree)
                        actor.Draw(gameTime);

                }

            SlimeBallParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);
            SlimeImpactParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);
            BloodParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);
            BloodSpringParticleEffect.Draw(gameTime, Game.SpriteBatch, Vector2.Zero);

            Game.SpriteBatch.End();

            //UI
            Game.SpriteBatch.Begin(SpriteSortMode.Immediate, null, null, null, null, null, Game.ResolutionManager.Matrix);
            // The panel height is 16 plus 20 per joined player, so two players get a box 56 pixels
            // high.
            Game.SpriteBatch.Draw(TextureHelper.WhitePixel, new Rectangle(0, 0, 130, 16 + 20 * _playerCount), Color.Black * 0.5f);

            for (int i = 0; i < _playerCount; i++)
            {
                Game.SpriteBatch.Draw(TextureHelper.WhitePixel, new Rectangle(4, i * 20 + 12, 8, 8), _colors[i]);
                Game.SpriteBatch.DrawString(Game.Font, @"Player " + (i + 1) + @":", new Vector2(20, i * 20 + 4), Color.White);

                string score = Players[i].Score.ToString();
                Vector2 scoreSize = Game.Font.MeasureString(score);
                // Scores are right-aligned at x = 122 by subtracting the measured width of the
                // text.
                Game.SpriteBatch.DrawString(Game.Font, score, new Vector2(122 - scoreSize.X, i * 20 + 4), Color.White);
            }

            if (_winnerPlayerIndex > 0)
                Game.SpriteBatch.Draw(_winner[_winnerPlayerIndex - 1], new Vector2(300,180), Color.White);

            Game.SpriteBatch.End();
            Game.PrimitiveBatch.Apply();
        }
    }
}
