/*
 * Builds the in-game scene's content and state in one pass, then supplies the bullet splash
 * callback and the route back to the main menu. Load sets label positions and lookup tables and
 * loads textures and effects. It then creates the bullet pool, the enemy and object lists, the
 * per-column tile values and the camera, and hands all of these to a FlagScene controller, so the
 * scene and the controller work on the same collections. World bounds come from the controller
 * afterwards. OnSplashUpdate is wired to every pooled bullet and emits one particle chosen by
 * bullet kind, and ReturnToMainMenu swaps the whole screen stack for a freshly loaded main menu.
 */
using System.Collections.Generic;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using RendaTro.GameModel;
using RendaTro;
using FENNOMEX.Gfx.ParticleEx;

namespace FENNOMEX.Scene
{
    public partial class InGameScene : Screen2
    {
        public override void Load() 
        {
            // Loaded once: the saved-game ctor loads before Restart, and SetScene's Initialize
            // must not build the scene again over the restored state.
            if (isLoaded)
            {
                return;
            }
            // The flag is set before any loading, so if a later step throws, every further call
            // returns at once and nothing is retried.
            isLoaded = true;
            // Each label is centred within the width of the back button texture: (buttonWidth -
            // textWidth) / 2, so a 200-pixel button and a 120-pixel label give X = 40; the top
            // pair sit at Y 120 and the bottom pair at Y 300.
            TopLeftPosition.X = (game.GetBackButtonT2D().Width - game.monoFontSmall.MeasureString(TopLeftLabel).X) / 2;
            TopLeftPosition.Y = 120;
            BasePosition.X = (game.GetBackButtonT2D().Width - game.monoFontSmall.MeasureString(TopRightLabel).X) / 2;
            BasePosition.Y = 120;
            BottomRightPosition.X = (game.GetBackButtonT2D().Width - game.monoFontSmall.MeasureString(BottomRightLabel).X) / 2;
            BottomRightPosition.Y = 300;
            BottomLeftPosition.X = (game.GetBackButtonT2D().Width - game.monoFontSmall.MeasureString(BottomLeftLabel).X) / 2;
            BottomLeftPosition.Y = 300;

            // Nine fixed 2D offsets, kept in this order.
            SlotOrigins = new Vector2[] {
                                                    new Vector2(79.0f,  95.0f),
                                                    new Vector2(141.0f, 27.0f),
                                                    new Vector2(157.0f, 91.0f),
                                                    new Vector2(141.0f, 155.0f),
                                                    new Vector2(80.0f,  175.0f),
                                                    new Vector2(20.0f,  155.0f),
                                                    new Vector2(1.0f,   87.0f),
                                                    new Vector2(19.0f,  25.0f),
                                                    new Vector2(79.0f,  -10.0f),
                                                     };

            // Eight rows of eight entries; column 0 of every row is -1, row 4 ends in two -1
            // entries, and the last two rows hold only -1.
            BuildButtonIndices = new int[,]{
                                {-1, 50,51,52,53,54,55,57},
                                {-1, 0,1,10,11,12,13,14},
                                {-1, 45,40,46,41,49,47,48},
                                {-1, 20,21,22,31,30,32,33},
                                {-1, 61,60,62,63,64,-1,-1},
                                {-1, 76,73,72,70,71,74,75} ,
                                {-1, -1,-1,-1,-1,-1,-1,-1} ,
                                {-1, -1,-1,-1,-1,-1,-1,-1} ,
                            };

            CategoryTooltipLines1 = new string[] 
            {
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE"
            };

            CategoryTooltipLines2 = new string[] 
            {
                LocalizedText.Get(184334020),
                LocalizedText.Get(184333997),
                LocalizedText.Get(184334006),
                LocalizedText.Get(184333982),
                LocalizedText.Get(184330597),
                LocalizedText.Get(184330571),
                LocalizedText.Get(184330577),
                LocalizedText.Get(184330535)
            };

            // Seven localized lines, then "NONE", an empty string and "NONE" again.
            CategoryTooltipLines3 = new string[] 
            {
                LocalizedText.Get(184330511),
                LocalizedText.Get(184330728),
                LocalizedText.Get(184330737),
                LocalizedText.Get(184330712),
                LocalizedText.Get(184330670),
                LocalizedText.Get(184330677),
                LocalizedText.Get(184330653),
                "NONE",
                string.Empty,
                "NONE"
            };

            CategoryTooltipLines4 = new string[] 
            {
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE",
                "NONE"
            };

            // The saved settings are applied before any asset is loaded or any object created.
            game.ApplySettings(SaveStorage.Data.Settings);

            //
            //	Load the texures that will be used in the InGame Scene
            //

            mIIconT2D = contentManager.Load<Texture2D>(".//img//widget//IIcon");

            // Textures come from three sources: the scene's contentManager, the game-wide
            // game.mContent, and GameAssets.TextureCache, which is read by key instead of being
            // loaded here.
            MenuFrameTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184330359));


            #region BULDING_PANEL_TEXTURES


            mBuildSelTexture = game.mContent.Load<Texture2D>(".//img//widget//BuildingPanel");
            mBuildSelTexture2 = game.mContent.Load<Texture2D>(".//img//widget//XBuildings Select");

            mBuildCoolDownTexture = game.mContent.Load<Texture2D>(".//img//widget//XBuildings CoolDown");
            BuildIconTexture = game.mContent.Load<Texture2D>(".//img//widget//XBuildings CoolDown Select");

            
            #endregion BUILDING_PANEL_TEXTURES

            EmptySlotTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184330402));
            BlockedSlotTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184330373));

            //
            //	Effects
            //
            ParticleEffect = game.mContent.Load<Effect>(LocalizedText.Get(184331111));

            GroundTexture = GameAssets.TextureCache[LocalizedText.Get(184331096)];
            BackdropTexture = GameAssets.TextureCache[LocalizedText.Get(184331048)];
            FrameTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331068));
            IconTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331032));
            AmmoLockTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331258));
            BannerTexture = GameAssets.TextureCache[LocalizedText.Get(184331229)];
            ExtensionOverlayTexture = GameAssets.TextureCache[LocalizedText.Get(184331180)];
            // This texture must be assigned before CardTextures is filled, because slot 7 reuses
            // it.
            EnemyHandTexture = GameAssets.TextureCache[".//img//FX//BuildingOnFire"];
            PanelTexture = GameAssets.TextureCache[LocalizedText.Get(184331147)];

            mCashBarT2D = game.mContent.Load<Texture2D>(LocalizedText.Get(184331152));
            mHomeBarT2D = game.mContent.Load<Texture2D>(".//img//widget//Bar");
            mBrainsBarT2D = game.mContent.Load<Texture2D>(".//img//widget//BrainsBar");

            // Nine slots; slot 7 is the same texture object as EnemyHandTexture rather than a
            // separate load.
            CardTextures = new Texture2D[9];
            CardTextures[0] = game.mContent.Load<Texture2D>(".//img//widget//FirstRocketIcon");
            CardTextures[1] = game.mContent.Load<Texture2D>(".//img//widget//MrPlowIcon");
            CardTextures[2] = game.mContent.Load<Texture2D>(".//img//widget//HaremIcon");
            CardTextures[3] = game.mContent.Load<Texture2D>(".//img//widget//KabinettoIcon");
            CardTextures[4] = game.mContent.Load<Texture2D>(".//img//widget//PirateShipIcon");
            CardTextures[5] = game.mContent.Load<Texture2D>(".//img//widget//FirstRocketIcon");
            CardTextures[6] = game.mContent.Load<Texture2D>(".//img//widget//CarwashIcon");
            CardTextures[7] = EnemyHandTexture;
            CardTextures[8] = game.mContent.Load<Texture2D>(".//img//widget//NoBuildingOnTile");

            GateTexture = GameAssets.TextureCache[LocalizedText.Get(184331602)];
            WaveTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331553));
            FrameTexture2 = contentManager.Load<Texture2D>(LocalizedText.Get(184331573));
            SelectionTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331544));
            ScoreTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331755));
            PauseTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331773));
            ScorePanelTexture = contentManager.Load<Texture2D>(LocalizedText.Get(184331727));
            PortraitTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331735));
            PortraitFrameTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331699));
            DropTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331670));
            SlotTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331378));
            SlotHighlightTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331334));
            MarkerTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331306));
            MarkerShadowTexture = game.mContent.Load<Texture2D>(LocalizedText.Get(184331324));
            LaneTexture = GameAssets.TextureCache[LocalizedText.Get(184331279)];
            mSep541x30 = GameAssets.TextureCache[".//img//menu//LevelSelectSep-541x30"];

            MarkerFrames = new Texture2D[3];
            MarkerFrames[0] = contentManager.Load<Texture2D>(".//img//npc//NpcB"); 
            MarkerFrames[1] = contentManager.Load<Texture2D>(".//img//npc//NpcY"); 
            MarkerFrames[2] = contentManager.Load<Texture2D>(".//img//npc//NpcR"); 

            HudTexture = GameAssets.TextureCache[LocalizedText.Get(184331427)];
            CashIconTexture = GameAssets.HudPanel;
            mGunInfoBackT2D = game.mContent.Load<Texture2D>(".//img//widget//eInfo_Back");

            // Text sizes are measured once here, so the draw code need not measure them again each
            // frame.
            BannerOffset = game.monoFontSmall.MeasureString(TitleText);
            FooterSize = game.monoFontSmall.MeasureString(FooterText);

            BlastFrames = new Texture2D[5];
            SmokeFrames = new Texture2D[5];
            // Frame paths take a 1-based suffix, so i = 0 loads base + "1" and i = 4 loads base +
            // "5".
            for (int i = 0; i < 5; ++i)
            {
                SmokeFrames[i] = game.mContent.Load<Texture2D>(LocalizedText.Get(184331409) + (i + 1));
                BlastFrames[i] = game.mContent.Load<Texture2D>(LocalizedText.Get(184332110) + (i + 1));
            }

            //
            //	Create the particle systems for the scene
            //
            bulletPool = new BulletPool(MaxSplashes);
            // Only bullets that are already in the pool get OnSplashUpdate as their splash
            // trigger.
            for (int i = 0; i < bulletPool.Bullets.Count; ++i)
                bulletPool.Bullets[i].SetOnSplashTrigger(OnSplashUpdate);


            // 250 is only the starting capacity; the list grows past it if needed.
            enemies = new List<Enemy>(250);


            // One random value from Rand.Next(0, 3) for each map column, passed on to the
            // controller.
            int[] aTileSizes = new int[level.GameMap.WidthInTiles];
            for (int i = 0; i < level.GameMap.WidthInTiles; i++)
                aTileSizes[i] = GameUtilities.Rand.Next(0, 3);

            GameObjects = new List<InGameObject>(50);

            // Starts with the eye at (0, CameraHeight, 9) looking at the origin.
            camera = new SceneCamera(game.GetGraphicsDevice(), new Vector3(0.0f, CameraHeight, 9.0f), new Vector3(0.0f, 0.0f, 0.0f));

            // Re-aims the camera at the point CameraOffset away from the eye, dropped onto the Y =
            // 0 plane: with the eye at (0, h, 9) and an offset of (0, -5, -3), the target is (0,
            // 0, 6).
            Vector3 aTempTarget = camera.Eye() + CameraOffset;
            aTempTarget.Y = 0.0f;
            camera.recalc_proj_view(game.GetGraphicsDevice(), camera.Eye(), aTempTarget, Vector3.Up);

            //
            // Game State
            //
            Controller = new FlagScene(game, this, level, playerTeam, bulletPool, enemies, GameObjects, TileSize, DroppedItems, BuildOrders, camera, aTileSizes, PlacedUnits);

            // Depends on Controller, so it cannot move above it. Rectangle takes x, y, width,
            // height; with a map size of 2 on a 10 by 8 tile map this gives (-20, -16, 20, 16),
            // covering X from -20 to 0 and Y from -16 to 0, with each product truncated to int.
            WorldBounds = new Rectangle((int)(-Controller.GetMapSize() * level.GameMap.WidthInTiles),
                                            (int)(-Controller.GetMapSize() * level.GameMap.HeightInTiles),
                                            (int)(Controller.GetMapSize() * level.GameMap.WidthInTiles),
                                            (int)(Controller.GetMapSize() * level.GameMap.HeightInTiles));

            MenuBackground = game.mContent.Load<Texture2D>(LocalizedText.Get(184332071));
            MenuOverlay = game.mContent.Load<Texture2D>(LocalizedText.Get(184332038));
            ShadowTexture = GameAssets.TextureCache[LocalizedText.Get(184332261)];
            mCloudParticleT2D = GameAssets.TextureCache[".//img//FX//CloudParticle"];

            HeaderCenter = GameUtilities.HCenteredText(HeaderText, game.monoFontSmall, game.GetScreenWidth(), HeaderLine);
            SubtitleSize = game.monoFontSmall.MeasureString(SubtitleText);

            // The HUD is anchored 370 pixels in from the right edge and 75 up from the bottom, so
            // a 1280 by 720 screen gives (910, 645).
            HudOffset.X = game.GetScreenWidth() - 370;
            HudOffset.Y = game.GetScreenHeight() - 75;

            // Takes the effect of the first mesh part of each shared model; each cast throws
            // InvalidCastException if that effect is not an EffectSource.
            SoldierEffect = (EffectSource)GameAssets.PropModel.Meshes[0].MeshParts[0].Effect;
            VehicleEffect = (EffectSource)GameAssets.SignModels[0].Meshes[0].MeshParts[0].Effect;
            AircraftEffect = (EffectSource)GameAssets.TerrainModel.Meshes[0].MeshParts[0].Effect;
            HeavyEffect = (EffectSource)GameAssets.SkyModel.Meshes[0].MeshParts[0].Effect;
        }

        /// <summary>
        /// Makes a background splash
        /// </summary>
        void OnSplashUpdate(Bullet e)
        {
            // tempPosition is a scene field reused on every call; only X and Z are jittered, each
            // by up to 1 unit either way, so the particle keeps the bullet's height.
            tempPosition = e.Pos;
            tempPosition.X += GameUtilities.RandomFloat(-1.0f, 1.0f);
            tempPosition.Z += GameUtilities.RandomFloat(-1.0f, 1.0f);
            
            // SplashOffset is set to SplashTarget raised by 0.01 to 0.10 on Y, while the emit
            // calls below pass SplashTarget itself.
            SplashOffset = SplashTarget;
            SplashOffset.Y += GameUtilities.RandomFloat(0.01f, 0.10f);

            // The checks run in the order cobra, dragon, yeti, and the first match emits one
            // particle and returns; a bullet matching none emits nothing.
            if (e.IsCobra())
            {
                mFastSplashParticleSystem.AddNewCobraBulletParticle(tempPosition, SplashTarget);
                return;
            }
            if (e.IsDragon())
            {
                mFastSplashParticleSystem.AddNewDragonParticle(tempPosition, SplashTarget);
                return;
            }
            if (e.IsYeti())
            {
                mFastSplashParticleSystem.AddNewYetiParticle(tempPosition, SplashTarget);
                return;
            }
            
        }

        /// <summary>
        /// Switches from the in-game scene to a new main menu.
        /// </summary>
        void ReturnToMainMenu()
        {
            // Clearing the stack first means no earlier screen remains under the new menu.
            game.GetScreenManager().GetScreens().Clear();
            MainMenuScreen aMenu = new MainMenuScreen(game);
            // The menu is loaded before the switch, so its StartButton exists when focus is set on
            // it below.
            aMenu.Load();
            game.ChangeScreen(aMenu);
            game.GetScreenManager().SetFocus(aMenu.StartButton);
            // Blocks the calling thread for 20 ms after the switch.
            Thread.Sleep(20);
        }

    }
}
