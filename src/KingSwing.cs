/*
 * Sets up the game's window, fixed display and simulation dimensions, named gamepad input maps,
 * renderer and UI screens, then drives each frame through static managers. The constructor points
 * AssetManager at the content manager and sets every load path before anything is loaded.
 * Initialize registers the input maps before calling base.Initialize, which in XNA then calls
 * LoadContent. LoadContent registers every screen, loads them all, loads gameplay content and
 * shows the loading screen first. Each Update ticks network, UI, input and sound in that order
 * using measured frame time, and Draw clears to black and hands drawing to UIManager.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;

using LorreNor.KingSwing.Audio;
using LorreNor.KingSwing.DebugTools;
using LorreNor.KingSwing.HighScores;
using LorreNor.KingSwing.Input;
using LorreNor.KingSwing.Net;
using LorreNor.KingSwing.UI;

using Matrix = Microsoft.Xna.Framework.Matrix;

namespace LorreNor.KingSwing
{
    public class KingSwing : Game
    {        
        #region Constant Declarations

        /// <summary>
        /// The game views are scaled so that the screen is always <see cref="ViewportDisplayWidth"/> pixels wide  
        /// </summary>
        public const float ViewportDisplayWidth = 1280;

        /// <summary>
        /// The game views are scaled so that the screen is always <see cref="ViewportDisplayHeight"/> pixels high    
        /// </summary>
        public const float ViewportDisplayHeight = 720;

        /// <summary>
        /// Half of <see cref="ViewportDisplayWidth"/>
        /// </summary>
        public const float HalfViewportDisplayWidth = ViewportDisplayWidth / 2;

        /// <summary>
        /// Half of <see cref="ViewportDisplayHeight"/>
        /// </summary>
        public const float HalfViewportDisplayHeight = ViewportDisplayHeight / 2;

        /// <summary>
        /// The width of the viewport in meters in the simulation
        /// </summary>
        public const float ViewportSimWidth = 2560f / ViewportDisplayWidth * ViewportDisplayWidth / 100f; //25.6

        /// <summary>
        /// The height of the viewport in meters in the simulation. 
        /// </summary> 
        /// Used to determine <see cref="SimScreensHigh"/>.
        public const float ViewportSimHeight = 1440f / ViewportDisplayWidth * ViewportDisplayWidth / 100f; //14.4
        
        /// <summary>
        /// Number of 1280x720 screens high
        /// </summary>
        public const float ScreensHigh = 3;
        
        /// <summary>
        /// The total display height in pixels is <see cref="ScreensHigh"/> times <see cref="ViewportDisplayHeight"/>
        /// </summary>
        public const float DisplayScreensHigh = ScreensHigh * HalfViewportDisplayHeight * 2; //2160

        /// <summary>
        /// The height in meters of the simulation world
        /// </summary>
        public const float SimScreensHigh = ScreensHigh * ViewportSimHeight; //43.2
        
        /// <summary>
        /// The display size as a vector, 1280 by 720, the same size requested for the back buffer
        /// in the constructor.
        /// </summary>
        public static readonly Vector2 ViewportDisplaySize = new Vector2(KingSwing.ViewportDisplayWidth, KingSwing.ViewportDisplayHeight);

        /// <summary>
        /// About one thirtieth of a second, in the same unit (seconds) as the timeStep computed in
        /// Update.
        /// </summary>
        public const float FixedTimeStep = 0.0333333f;

        /// <summary>
        /// The larger of 25.6 and 14.4 metres, so 25.6; it is static readonly rather than const
        /// because Math.Max is not a constant expression.
        /// </summary>
        public static readonly float ViewportSpan = Math.Max(ViewportSimWidth, ViewportSimHeight);

        #endregion

        #region Managers

        /// <summary>
        /// Created once in the constructor; the private setter means only this class can replace
        /// it.
        /// </summary>
        public static HighscoreManager ScoreManager { get; private set; }

        #endregion

        /// <summary>
        /// Must be created in the constructor, before Initialize, because XNA builds the graphics
        /// device from its preferred settings.
        /// </summary>
        GraphicsDeviceManager mGraphicsManager;

        /// <summary>
        /// Stays null until LoadContent, since it needs the graphics device; Draw uses it every
        /// frame.
        /// </summary>
        private Graphics mGraphics;

        public KingSwing()
        {
            mGraphicsManager = new GraphicsDeviceManager(this);
            // The float display constants are cast to int, giving a 1280x720 back buffer.
            mGraphicsManager.PreferredBackBufferWidth = (int)KingSwing.ViewportDisplayWidth;
            mGraphicsManager.PreferredBackBufferHeight = (int)KingSwing.ViewportDisplayHeight;

            // With a variable time step, Update runs once per drawn frame and receives the real
            // elapsed time rather than a fixed interval.
            IsFixedTimeStep = false;
            IsMouseVisible = true;

            Window.Title = "King Swing";

            Content.RootDirectory = "Content";

            // Shares this game's content manager with AssetManager so later loads resolve against
            // the same "Content" root.
            AssetManager.ContentManager = Content;

            // Sub-folders under the content root for each asset kind; they are set here so they
            // are in place before LoadContent loads any asset.
            Font.LoadPath = "Fonts";
            Texture.LoadPath = "Graphics";
            Sound.LoadPath = "Sounds";
            Shader.LoadPath = "Shaders";

            // Built in the constructor, so the static ScoreManager already exists when Initialize
            // and LoadContent run.
            ScoreManager = new HighscoreManager(this);
        }


        protected override void Initialize()
        {
            // Maps are registered by name, and one button can serve several: A feeds Prompt,
            // Action and Trial Limit Buy; Start feeds Prompt and Pause; B feeds Cancel and Trial
            // Limit Reset; RightTrigger feeds Action2 and ToggleRight.
            InputMap ContinueMap = new InputMap("Prompt");
            ContinueMap.AssociateButton(Buttons.Start);
            ContinueMap.AssociateButton(Buttons.A);
            InputManager.AddInputMap(ContinueMap);

            InputMap ActionMap = new InputMap("Action");
            ActionMap.AssociateButton(Buttons.A);
            InputManager.AddInputMap(ActionMap);

            InputMap Action2Map = new InputMap("Action2");
            Action2Map.AssociateButton(Buttons.RightTrigger);
            InputManager.AddInputMap(Action2Map);

            InputMap CancelMap = new InputMap("Cancel");
            CancelMap.AssociateButton(Buttons.B);
            InputManager.AddInputMap(CancelMap);

            InputMap PauseMap = new InputMap("Pause");
            PauseMap.AssociateButton(Buttons.Start);
            InputManager.AddInputMap(PauseMap);

            InputMap MoveMap = new InputMap("Move Vertical");
            // Bound to the left stick's vertical axis instead of to buttons.
            MoveMap.AssociateAnalogAxis(Analog.Left, Axis.Vertical);
            InputManager.AddInputMap(MoveMap);

            InputMap UpMap = new InputMap("MenuUp");
            UpMap.AssociateButton(Buttons.DPadUp);
            // Each menu direction takes both the D-pad and the matching thumbstick direction, so
            // either control moves through menus.
            UpMap.AssociateButton(Buttons.LeftThumbstickUp);
            InputManager.AddInputMap(UpMap);

            InputMap DownMap = new InputMap("MenuDown");
            DownMap.AssociateButton(Buttons.DPadDown);
            DownMap.AssociateButton(Buttons.LeftThumbstickDown);
            InputManager.AddInputMap(DownMap);

            InputMap LeftMap = new InputMap("MenuLeft");
            LeftMap.AssociateButton(Buttons.DPadLeft);
            LeftMap.AssociateButton(Buttons.LeftThumbstickLeft);
            InputManager.AddInputMap(LeftMap);

            InputMap RightMap = new InputMap("MenuRight");
            RightMap.AssociateButton(Buttons.DPadRight);
            RightMap.AssociateButton(Buttons.LeftThumbstickRight);
            InputManager.AddInputMap(RightMap);

            InputMap ToggleRightMap = new InputMap("ToggleRight");
            ToggleRightMap.AssociateButton(Buttons.RightTrigger);
            InputManager.AddInputMap(ToggleRightMap);

            InputMap ToggleLeftMap = new InputMap("ToggleLeft");
            ToggleLeftMap.AssociateButton(Buttons.LeftTrigger);
            InputManager.AddInputMap(ToggleLeftMap);

            InputMap BuyFullGameMap = new InputMap("Purchase");
            BuyFullGameMap.AssociateButton(Buttons.X);
            InputManager.AddInputMap(BuyFullGameMap);

            InputMap ResetTrialMap = new InputMap("Trial Limit Reset");
            ResetTrialMap.AssociateButton(Buttons.B);
            InputManager.AddInputMap(ResetTrialMap);

            InputMap BuyTrialLimitMap = new InputMap("Trial Limit Buy");
            BuyTrialLimitMap.AssociateButton(Buttons.A);
            InputManager.AddInputMap(BuyTrialLimitMap);

            // XNA calls LoadContent from here, so every input map above is registered before any
            // screen is loaded.
            base.Initialize();
        }


        protected override void LoadContent()
        {
            // Created here because the graphics device only exists once Initialize has run; the
            // identity transform leaves drawing coordinates unchanged.
            mGraphics = new Graphics(GraphicsDevice);
            mGraphics.Transform = Matrix.Identity;

			// Initialize Managers
            NetworkManager.Initialize(this);
            // The texture factory and UI manager are set up before any screen's Load is called
            // below.
            TextureFactory.Initialize(GraphicsDevice);
            UIManager.Load(this, GraphicsDevice, Content);
			
            // Splash screens
            Screen LoadingScreen = new LoadingScreen(this);
            // Kept in a local so the same instance can be shown once everything has loaded.
            AssetManager.Associate<Screen>(LoadingScreen);
            AssetManager.Associate<Screen>(new QualetroLogoScreen());
            AssetManager.Associate<Screen>(new DGLogoScreen());

            // Main menu screens
            AssetManager.Associate<Screen>(new TitleScreen(this));
            AssetManager.Associate<Screen>(new MainMenuScreen());
            AssetManager.Associate<Screen>(new EndlessModeScreen());
            AssetManager.Associate<Screen>(new TimeAttackModeScreen());
            AssetManager.Associate<Screen>(new RopesModeScreen());
            AssetManager.Associate<Screen>(new ModesMenuScreen());
            AssetManager.Associate<Screen>(new TutorialScreenA());
            AssetManager.Associate<Screen>(new TutorialScreenB());
            AssetManager.Associate<Screen>(new TutorialScreenC());
            AssetManager.Associate<Screen>(new TutorialScreenD());
            AssetManager.Associate<Screen>(new CreditsScreen());
            AssetManager.Associate<Screen>(new OptionsScreen());
            AssetManager.Associate<Screen>(new HighscoreScreen());

            // Load all registered UI screens
            Screen[] uiScreens = AssetManager.FindGroup<Screen>();
            // Loads every screen associated above, each exactly once with the device and content
            // manager; a screen associated after this loop is not loaded here.
            foreach (Screen screen in uiScreens)
                screen.Load(GraphicsDevice, Content);

            // Gameplay content loads after all UI screens.
            GameplayManager.Load(GraphicsDevice, Content);

            // The first screen shown is the loading screen.
            UIManager.ShowScreen(LoadingScreen);

            base.LoadContent();
        }

        protected override void Update(GameTime gameTime)
        {
            // Seconds since the previous frame; this varies because the time step is not fixed,
            // e.g. about 0.0167 at 60 frames per second.
            float timeStep = (float)gameTime.ElapsedGameTime.TotalSeconds;
            // Per-frame order: network, then UI with the full GameTime, then input sync with the
            // step in seconds, then sound.
            NetworkManager.Update(); 
            UIManager.Update(gameTime);
            InputManager.Sync(timeStep);
            SoundManager.Update();
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            // Cleared to black every frame, so any area the UI does not draw over stays black.
            GraphicsDevice.Clear(Color.Black);

            // All visible output is drawn by UIManager through the shared Graphics wrapper.
            UIManager.Draw(mGraphics, gameTime);
            // Lets XNA draw any registered drawable components after the UI.
            base.Draw(gameTime);
        }
    }
}
