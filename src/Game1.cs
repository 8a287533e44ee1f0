/*
 * Runs a 16-card memory game on a 4x4 grid of 200-pixel cells. LoadContent deals two copies of
 * each of eight faces into cards. Update turns up to two cells per round from mouse clicks, and
 * 1500 ms after the second pick it either keeps a matching pair or turns both cells back. Draw
 * paints every face, covers unturned cells with the back image, plays a five-frame flip over the
 * last two cells turned, and shows the victory image once eight pairs are kept. All timing runs on
 * the tT millisecond clock, which Update advances and Draw reads.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace WindowsGame1
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        MouseState oldMouseState;
        Texture2D[] faces = new Texture2D[8];
        Texture2D backP;
        Texture2D back1;
        Texture2D back2;
        Texture2D back3;
        Texture2D back4;
        Texture2D back5;
        /// <summary>
        /// Face index (0 to 7) for each cell in row-major order, so cell 6 is row 1, column 2.
        /// </summary>
        int[] cards=new int[16];
        /// <summary>
        /// Counts how many times each face has been dealt; it is used only while shuffling, to cap
        /// each face at two.
        /// </summary>
        int[] count=new int[8];
        Random rng = new Random();
        int pick;
        /// <summary>
        /// Holds 1 where a cell is face up (picked or matched) and 0 where Draw covers it with the
        /// back image.
        /// </summary>
        int[] back = new int[16];
        /// <summary>
        /// Cells of the current first and second pick; both are -1 until the first click.
        /// </summary>
        int c1 = -1, c2 = -1;
        /// <summary>
        /// Number of matched pairs kept; reaching 8 means all 16 cells are face up.
        /// </summary>
        int pair = 0;
        /// <summary>
        /// Picks made in the current round: 0, 1, or 2 while the 1500 ms check is pending.
        /// </summary>
        int clickC = 0;
        Texture2D victory;
        /// <summary>
        /// Set when a pick starts its flip animation and cleared by Draw after five frames.
        /// </summary>
        bool turn1 = false;
        bool turn2 = false;
        /// <summary>
        /// t1T and t2T hold tT at each pick for the animations; fT holds tT at the second pick for
        /// the match check.
        /// </summary>
        double t1T=0;
        double t2T=0;
        double fT=0;
        /// <summary>
        /// Game clock in whole milliseconds, summed from each frame's elapsed time.
        /// </summary>
        double tT=0;

        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            Content.RootDirectory = "Content";
            IsMouseVisible = true;
            Window.AllowUserResizing = false;
            // An 800 by 800 back buffer fits exactly four 200-pixel cells per row and per column.
            graphics.PreferredBackBufferWidth = 800;
            graphics.PreferredBackBufferHeight = 800;
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// LoadContent will be called once per game and is the place to load
        /// all of your content.
        /// </summary>
        protected override void LoadContent()
        {
            // Create a new SpriteBatch, which can be used to draw textures.
            spriteBatch = new SpriteBatch(GraphicsDevice);
            faces[0] = Content.Load<Texture2D>("1");
            faces[1] = Content.Load<Texture2D>("2");
            faces[2] = Content.Load<Texture2D>("3");
            faces[3] = Content.Load<Texture2D>("4");
            faces[4] = Content.Load<Texture2D>("5");
            faces[5] = Content.Load<Texture2D>("6");
            faces[6] = Content.Load<Texture2D>("7");
            faces[7] = Content.Load<Texture2D>("8");
            backP = Content.Load<Texture2D>("back");
            back1 = Content.Load<Texture2D>("back 1");
            back2 = Content.Load<Texture2D>("back 2");
            back3 = Content.Load<Texture2D>("back 3");
            back4 = Content.Load<Texture2D>("back 4");
            back5 = Content.Load<Texture2D>("back 5");
            victory = Content.Load<Texture2D>("victory");
            // Rejection sampling: a face already dealt twice is drawn again, so the 16 slots end
            // with each of the 8 faces exactly twice.
            for (int i = 0; i < 16; i++)
            {
                do
                {
                    pick = rng.Next(8);
                }
                while (count[pick] == 2);
                count[pick]++;
                cards[i] = pick;
            }
        }

        /// <summary>
        /// UnloadContent will be called once per game and is the place to unload
        /// all content.
        /// </summary>
        protected override void UnloadContent()
        {
        }

        /// <summary>
        /// Allows the game to run logic such as updating the world,
        /// checking for collisions, gathering input, and playing audio.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Update(GameTime gameTime)
        {

            // Allows the game to exit
            if (GamePad.GetState(PlayerIndex.One).Buttons.Back == ButtonState.Pressed)
               { this.Exit();}
            // Milliseconds is only the millisecond component of the elapsed span, so any
            // sub-millisecond time is dropped each frame.
            tT = tT + gameTime.ElapsedGameTime.Milliseconds;
            
            MouseState mouseState = Mouse.GetState();

            // Comparing against the previous state makes a held button count as a single click.
            if (mouseState.LeftButton == ButtonState.Pressed && oldMouseState.LeftButton == ButtonState.Released)
            {
                if ((mouseState.X <= 800)&&(mouseState.Y <= 800)&&(clickC==0))
                {
                    // The cell index is row times four plus column; a click at (450, 230) gives
                    // 4*1 + 2 = 6.
                    c1 = 4 * (mouseState.Y / 200) + mouseState.X / 200 ;
                    // Clicks on cells that are already face up do not count as a pick.
                    if(back[c1] == 0) 
                    { 
                        back[c1] = 1; 
                        clickC++; 
                        turn1 = true;
                        t1T = tT;
                    }
                    
                }
                // This block also runs in the same frame right after a first pick, but c2 is then
                // the cell just turned, so back[c2] is 1 and nothing changes until a later click.
                if ((mouseState.X <= 800) && (mouseState.Y <= 800) && (clickC == 1))
                {
                    c2 = 4 * (mouseState.Y / 200) + mouseState.X / 200;
                    if (back[c2] == 0)
                    {
                        back[c2] = 1;
                        clickC++;
                        fT = tT;
                        turn2 = true;
                        t2T = tT;
                    }
                }
            }
           oldMouseState = mouseState;

           // The 1500 ms wait leaves both picks visible, and further clicks are ignored meanwhile
           // because clickC is 2.
           if ((tT > (fT + 1500)) && (clickC == 2))
           {
               clickC = 0;
               // A match leaves both cells face up for good; a mismatch turns them back so they
               // can be picked again.
               if (cards[c1] == cards[c2])
               {
                   pair++;
               }
               else
               {
                   back[c1] = 0;
                   back[c2] = 0;
               }
           }

            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);


            Rectangle r = new Rectangle(0, 0, 200, 200);
            spriteBatch.Begin();
            for (int i = 0; i < 16; i++)
            {
                // Cell i sits at column i % 4 and row i / 4, so cell 6 is drawn at (400, 200).
                r = new Rectangle((i % 4) * 200, 200 * (i / 4), 200, 200);
                // Every face is drawn first and the back is drawn over it unless the cell is up,
                // so revealing a cell only requires setting back[i].
                spriteBatch.Draw(faces[cards[i]], r, Color.White);
                if (back[i] == 0)
                {
                    spriteBatch.Draw(backP, r, Color.White);
                }
            }



          

            // The flip frames are drawn after the grid so they lie on top of the face just
            // revealed.
            r = new Rectangle((c1 % 4) * 200, (c1 / 4) * 200, 200, 200);

            int frameTime = 100;

            if (turn1 == true)
            {
                // Each frame lasts 100 ms: with t1T at 1000 and tT at 1250, tT is not below 1100
                // or 1200 but is below 1300, so back3 shows.
                if (tT < t1T + frameTime)
                {
                    spriteBatch.Draw(back1, r, Color.White);
                }
                else
                    if (tT < t1T + 2 * frameTime)
                    {
                        spriteBatch.Draw(back2, r, Color.White);
                    }
                    else
                        if (tT < t1T + 3 * frameTime)
                        {
                            spriteBatch.Draw(back3, r, Color.White);
                        }
                        else
                            if (tT < t1T + 4 * frameTime)
                            {
                                spriteBatch.Draw(back4, r, Color.White);
                            }
                            else
                                if (tT < t1T + 5 * frameTime)
                                {
                                    spriteBatch.Draw(back5, r, Color.White);
                                }
                // After 500 ms the animation ends and the plain face shows.
                if (tT >= t1T + 5 * frameTime)
                {
                    turn1 = false;
                }
            }


            // The second pick gets the same five-frame flip, timed from t2T.
            r = new Rectangle((c2 % 4) * 200, (c2 / 4) * 200, 200, 200);


            if (turn2 == true)
            {
                if (tT < t2T + frameTime)
                {
                    spriteBatch.Draw(back1, r, Color.White);
                }
                else
                    if (tT < t2T + 2 * frameTime)
                    {
                        spriteBatch.Draw(back2, r, Color.White);
                    }
                    else
                        if (tT < t2T + 3 * frameTime)
                        {
                            spriteBatch.Draw(back3, r, Color.White);
                        }
                        else
                            if (tT < t2T + 4 * frameTime)
                            {
                                spriteBatch.Draw(back4, r, Color.White);
                            }
                            else
                                if (tT < t2T + 5 * frameTime)
                                {
                                    spriteBatch.Draw(back5, r, Color.White);
                                }
                if (tT >= t2T + 5 * frameTime)
                {
                    turn2 = false;
                }
            }

            // Drawn last so the 400 by 300 image, centred in the 800 by 800 window, sits above the
            // grid.
            if (pair == 8)
            {
                r = new Rectangle(200, 250, 400, 300);
                spriteBatch.Draw(victory, r, Color.White);
            }

            spriteBatch.End();

            base.Draw(gameTime);
        }
    }
}
