/*
 * Runs a side-scrolling hallway game on the XNA/MonoGame Game loop: a start screen, a timed play
 * phase, then a chain of end screens. LoadContent builds the player, victims, teachers and normal
 * kids as Character objects and fills string-keyed texture and sound dictionaries that Update and
 * Draw later look up by name. Update reads the keyboard, moves characters and tests who is near
 * the player. When an attack animation starts next to a living victim, it moves self-esteem
 * between the two, queues speech bubbles, plays sounds and records which victim types reached
 * zero. Draw scrolls the hallway by a camera offset, draws characters in depth order, the
 * self-esteem bar, bubbles and the countdown, and at game over walks the end screens using the
 * flags Update set. The startScreen, gameOver and gameoverscreen fields together decide which
 * phase both methods run.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using System.Collections.Generic;
using Microsoft.Xna.Framework.Media;

namespace IBully.Classes
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public class Game1 : Game
    {
        /// <summary>
        /// Total scrollable width in pixels. It is passed to every Move call as the horizontal
        /// limit, and Draw uses it to clamp the camera so the view never scrolls past the hallway's
        /// right end.
        /// </summary>
        private const int HALLWAY_WIDTH = 4800;
        /// <summary>
        /// Play length in whole minutes. Update ends the game when the truncated elapsed minutes
        /// reach it, and Draw counts down from it.
        /// </summary>
        private const int TIMER = 5;

        /// <summary>
        /// Created in the constructor and kept for the game's lifetime; the SpriteBatch it backs is
        /// made in LoadContent.
        /// </summary>
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        /// <summary>
        /// The player and the three character lists are filled in LoadContent. Update may add
        /// teachers as the player's self-esteem crosses thresholds. Draw borrows victims as a
        /// scratch list for depth sorting and removes the extra characters again before it returns.
        /// </summary>
        Character player;
        List<Character> victims;
        List<Character> teachers;
        List<Character> normalKids;
        /// <summary>
        /// A bubble stays in this list until Draw has accumulated more than 500 ms of frame time on
        /// it.
        /// </summary>
        List<SpeechBubble> speechBubbles; // does not belong to a character
        /// <summary>
        /// Set once when time runs out or the player's self-esteem reaches 200, and never cleared.
        /// </summary>
        bool gameOver = false;
        /// <summary>
        /// True until the first fresh Space press; while it holds, Update skips all gameplay and
        /// Draw shows only the start image.
        /// </summary>
        bool startScreen = true;
        /// <summary>
        /// Index of the current end screen. Values 1 to 3 are the per-type result screens, 4 is the
        /// closing message, 5 is the credits, and anything above 5 exits. Update raises it on each
        /// fresh Space press, and Draw raises it past result screens whose flag is false.
        /// </summary>
        int gameoverscreen = 1;
        /// <summary>
        /// Each flag is set when a victim of VictimType 1, 2 or 3 has its self-esteem driven to
        /// zero or below. The flag decides whether that type's result screen is shown at game over.
        /// </summary>
        bool fatbullied = false;
        bool asianbullied = false;
        bool nerdbullied = false;

        /// <summary>
        /// Asset caches filled once in LoadContent. Lookups use the indexer, so a misspelled key
        /// throws KeyNotFoundException when it is used, not when assets load.
        /// </summary>
        Dictionary<string, Texture2D> images;
        Dictionary<string, SoundEffect> sounds;

        // timer stuff
        double elapsedSec;
        /// <summary>
        /// Play time since the start-screen Space press. Each Update recomputes it as total game
        /// time minus the matching start value. Both values are fractional; the code truncates them
        /// with (int) wherever it needs whole minutes or seconds.
        /// </summary>
        double elapsedMin;
        double startSec;
        double startMin;
        /// <summary>
        /// Font for the countdown and the "[Press SPACE]" prompts; it is loaded in LoadContent.
        /// </summary>
        SpriteFont timerFont;

        // keyboard stuff
        KeyboardState oldState;

        // random
        Random rand;

        // sound stuff
        Song music;

        /// <summary>
        /// Allocates only the graphics manager and empty collections; LoadContent fills them later.
        /// </summary>
        public Game1()
        {
            graphics = new GraphicsDeviceManager(this);
            // Names passed to Content.Load later are resolved relative to this folder.
            Content.RootDirectory = "Content";

            images = new Dictionary<string, Texture2D>();
            sounds = new Dictionary<string, SoundEffect>();
            victims = new List<Character>();
            teachers = new List<Character>();
            normalKids = new List<Character>();
            speechBubbles = new List<SpeechBubble>();
            rand = new Random();
        }

        /// <summary>
        /// Allows the game to perform any initialization it needs to before starting to run.
        /// This is where it can query for any required services and load any non-graphic
        /// related content.  Calling base.Initialize will enumerate through any components
        /// and initialize them as well.
        /// </summary>
        protected override void Initialize()
        {
            // The base call is what leads XNA/MonoGame to run LoadContent, so the assets exist
            // before the first Update.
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

            // load texture
            timerFont = Content.Load<SpriteFont>("TimerFont");
            // The player starts at half the window width minus 25. Draw uses that same point as
            // its camera threshold, so the view stays at offset 0 until the player walks to the
            // right of the start spot.
            player = new Character(50,
                                   Content.Load<Texture2D>("BullySpriteMap"),
                                   new Vector2(Window.ClientBounds.Width / 2 - 25,
                                               301), false, true, false, 0, 0);
            // Twelve victims are spread along the hallway, four for each last-argument value 1, 2
            // and 3. Those are the same values Update compares VictimType against when it decides
            // how an attack turns out.
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("FatGirlSpriteMap"),
                                      new Vector2(600, 300),
                                      false, false, false, 0, 1));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("AsianSpriteMap"),
                                      new Vector2(1025, 225),
                                      false, false, false, 0, 2));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("NerdSpriteMap"),
                                      new Vector2(1950, 325),
                                      false, false, false, 0, 3));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("FatGirlSpriteMap"),
                                      new Vector2(3330, 275),
                                      false, false, false, 0, 1));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("AsianSpriteMap"),
                                      new Vector2(2425, 250),
                                      false, false, false, 0, 2));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("NerdSpriteMap"),
                                      new Vector2(3950, 300),
                                      false, false, false, 0, 3));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("FatGirlSpriteMap"),
                                      new Vector2(4530, 265),
                                      false, false, false, 0, 1));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("NerdSpriteMap"),
                                      new Vector2(2780, 230),
                                      false, false, false, 0, 3));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("AsianSpriteMap"),
                                      new Vector2(4225, 250),
                                      false, false, false, 0, 2));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("NerdSpriteMap"),
                                      new Vector2(150, 270),
                                      false, false, false, 0, 3));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("AsianSpriteMap"),
                                      new Vector2(3075, 250),
                                      false, false, false, 0, 2));
            victims.Add(new Character(25,
                                      Content.Load<Texture2D>("FatGirlSpriteMap"),
                                      new Vector2(1530, 265),
                                      false, false, false, 0, 1));
            // Five teachers start in the hallway; the spawn checks in Update can add up to five
            // more.
            teachers.Add(new Character(0,
                                       Content.Load<Texture2D>("TeacherSpriteMap"),
                                       new Vector2(1000, 250),
                                       true, false, false, 400, 0));
            teachers.Add(new Character(0,
                                        Content.Load<Texture2D>("TeacherSpriteMap"),
                                       new Vector2(2125, 275),
                                       true, false, false, 600, 0));
            teachers.Add(new Character(0,
                                       Content.Load<Texture2D>("TeacherSpriteMap"),
                                       new Vector2(2700, 235),
                                       true, false, false, 750, 0));
            teachers.Add(new Character(0,
                                       Content.Load<Texture2D>("TeacherSpriteMap"),
                                       new Vector2(3800, 265),
                                       true, false, false, 1000, 0));
            teachers.Add(new Character(0,
                                       Content.Load<Texture2D>("TeacherSpriteMap"),
                                       new Vector2(4625, 225),
                                       true, false, false, 750, 0));
            // Eight normal kids. Any kid within range of the player when an attack lands counts as
            // a watcher, which raises the amount transferred, and is set to laugh afterwards.
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalBoySpriteMap"),
                                         new Vector2(1900, 300),
                                         false, false, true, 500, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalGirlSpriteMap"),
                                         new Vector2(450, 250),
                                         false, false, true, 450, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalBoySpriteMap"),
                                         new Vector2(2900, 290),
                                         false, false, true, 300, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalGirlSpriteMap"),
                                         new Vector2(3450, 270),
                                         false, false, true, 550, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalGirlSpriteMap"),
                                         new Vector2(4150, 230),
                                         false, false, true, 450, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalBoySpriteMap"),
                                         new Vector2(1500, 265),
                                         false, false, true, 600, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalGirlSpriteMap"),
                                         new Vector2(2450, 240),
                                         false, false, true, 250, 0));
            normalKids.Add(new Character(0,
                                         Content.Load<Texture2D>("NormalBoySpriteMap"),
                                         new Vector2(3700, 290),
                                         false, false, true, 340, 0));
            // Dictionary.Add throws on a duplicate key, so every asset needs a unique key. These
            // keys are the names Update, Draw and the bubble-name helpers look up.
            images.Add("box", Content.Load<Texture2D>("Box"));
            images.Add("selfesteem", Content.Load<Texture2D>("esteemText"));
            images.Add("selfesteembox", Content.Load<Texture2D>("selfEsteemBox"));
            images.Add("cowbubble", Content.Load<Texture2D>("BubbleCow"));
            images.Add("eyesbubble", Content.Load<Texture2D>("BubbleFourEyes"));
            images.Add("bottlebubble", Content.Load<Texture2D>("BubbleBottle"));
            images.Add("drugsbubble", Content.Load<Texture2D>("BubbleDrugs"));
            images.Add("stupidbubble", Content.Load<Texture2D>("BubbleStupid"));
            images.Add("teachbubble", Content.Load<Texture2D>("BubbleTeacher"));
            images.Add("qmarkbubble", Content.Load<Texture2D>("BubbleWhat"));
            images.Add("racistbubble", Content.Load<Texture2D>("BubbleRacist"));
            images.Add("threaten1bubble", Content.Load<Texture2D>("BubbleMoney"));
            images.Add("threaten2bubble", Content.Load<Texture2D>("BubblePunch"));
            images.Add("threaten3bubble", Content.Load<Texture2D>("BubbleKnife"));
            images.Add("threaten4bubble", Content.Load<Texture2D>("BubbleKill"));
            images.Add("background1", Content.Load<Texture2D>("hallway1"));
            images.Add("background2", Content.Load<Texture2D>("hallway2"));
            images.Add("background3", Content.Load<Texture2D>("hallway3"));
            images.Add("background4", Content.Load<Texture2D>("hallway4"));
            images.Add("controls", Content.Load<Texture2D>("ControlScheme - 3"));
            images.Add("fatgirldead", Content.Load<Texture2D>("FatgirlText"));
            images.Add("asiandead", Content.Load<Texture2D>("AsianText"));
            images.Add("nerddead", Content.Load<Texture2D>("NerdText"));
            images.Add("credits", Content.Load<Texture2D>("Credits"));
            images.Add("startscreen", Content.Load<Texture2D>("Start-1"));
            images.Add("endscreen", Content.Load<Texture2D>("End message"));
            // Update looks these sounds up by key; "endsound" is played as a looping instance at
            // game over.
            sounds.Add("bad", Content.Load<SoundEffect>("Bad"));
            sounds.Add("cry", Content.Load<SoundEffect>("Cry"));
            sounds.Add("laugh", Content.Load<SoundEffect>("Hahaha"));
            sounds.Add("hit", Content.Load<SoundEffect>("Hit"));
            sounds.Add("slap", Content.Load<SoundEffect>("Threaten"));
            sounds.Add("what", Content.Load<SoundEffect>("Dunno"));
            sounds.Add("endsound", Content.Load<SoundEffect>("EndScreenSound2"));
            music = Content.Load<Song>("Soundtrack");
            // The soundtrack loops at half volume until Update stops it when the game ends.
            MediaPlayer.IsRepeating = true;
            MediaPlayer.Volume = 0.5f;
            MediaPlayer.Play(music);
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
                this.Exit();

            // Only a fresh Space press is handled here: the key must be down now and up in
            // oldState, which is saved at the end of every Update. Holding Space down therefore
            // triggers only once.
            if (startScreen)
            {
                if (Keyboard.GetState().IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                {
                    startScreen = false;
                    // Recording the start time makes the countdown begin at this press, not at
                    // program launch.
                    startSec = gameTime.TotalGameTime.TotalSeconds;
                    startMin = gameTime.TotalGameTime.TotalMinutes;
                }
            }
            else
            {
                elapsedSec = gameTime.TotalGameTime.TotalSeconds - startSec;
                elapsedMin = gameTime.TotalGameTime.TotalMinutes - startMin;

                // Each fresh Space press during game over advances the end-screen index, and Draw
                // shows the matching screen.
                if (gameOver && Keyboard.GetState().IsKeyDown(Keys.Space) && !oldState.IsKeyDown(Keys.Space))
                {
                    gameoverscreen++;
                }

                // At 4 min 59.9 s, elapsedMin truncates to 4, so 5 - 4 = 1 and play continues. At
                // 5 min it truncates to 5 and the game ends. Reaching the 200 self-esteem cap ends
                // it as well. The rest of this block keeps running after gameOver is set.
                if (TIMER - (int)elapsedMin == 0 || player.SelfEsteem >= 200)
                {
                    // Checking gameOver first means the music stops and the looping end sound
                    // starts only on the first frame the condition holds. Later frames only set
                    // the flag to true again.
                    if (!gameOver)
                    {
                        MediaPlayer.Stop();
                        SoundEffectInstance endSoundInstance = sounds["endsound"].CreateInstance();
                        endSoundInstance.IsLooped = true;
                        endSoundInstance.Play();
                    }
                    gameOver = true;
                }

                // The current key state is read each frame, so a held key counts on every frame.
                // The arrow keys come first, followed by Q, E and W.
                player.Move(Window.ClientBounds.Height, HALLWAY_WIDTH,
                            Keyboard.GetState().IsKeyDown(Keys.Right),
                            Keyboard.GetState().IsKeyDown(Keys.Left),
                            Keyboard.GetState().IsKeyDown(Keys.Up),
                            Keyboard.GetState().IsKeyDown(Keys.Down),
                            Keyboard.GetState().IsKeyDown(Keys.Q),
                            Keyboard.GetState().IsKeyDown(Keys.E),
                            Keyboard.GetState().IsKeyDown(Keys.W));

                // Holds the last teacher, in list order, found in range this frame. Any teacher in
                // range turns the player's attacks against the player.
                Character teacherInRange = null;
                // all the characters
                foreach (Character c in teachers)
                {
                    // Every frame clears the flags first, so only characters in range right now
                    // are marked.
                    c.CloseToPlayer = false;
                    // Teachers are moved with the same flag pattern the Left key alone gives the
                    // player. The move happens before the range test, so the test uses their new
                    // position.
                    c.Move(Window.ClientBounds.Height, HALLWAY_WIDTH, false, true, false, false, false, false, false);
                    // The range is a 300-by-300 box centred on the teacher with open edges: the
                    // player must be strictly less than 150 pixels away on both axes.
                    if (player.Position.X < c.Position.X + 150 &&
                        player.Position.X > c.Position.X - 150 &&
                        player.Position.Y < c.Position.Y + 150 &&
                        player.Position.Y > c.Position.Y - 150)
                    {
                        teacherInRange = c;
                        c.CloseToPlayer = true;
                    }
                }
                // Normal kids are tested using their positions from before their own Move call
                // further down in this method.
                foreach (Character c in normalKids)
                {
                    c.CloseToPlayer = false;
                    if (player.Position.X < c.Position.X + 150 &&
                        player.Position.X > c.Position.X - 150 &&
                        player.Position.Y < c.Position.Y + 150 &&
                        player.Position.Y > c.Position.Y - 150)
                    {
                        c.CloseToPlayer = true;
                    }
                }
                // Victims at zero or below are skipped. They keep CloseToPlayer false and can't be
                // targeted again.
                foreach (Character c in victims)
                {
                    c.CloseToPlayer = false;
                    if (c.SelfEsteem > 0)
                    {
                        // Each living victim turns to face the player every frame.
                        c.FacingLeft = (c.Position.X > player.Position.X);
                        // A hit needs the player in front of the victim, on the side the player
                        // faces: 30 to 100 pixels to the left when facing right, or 30 to 100 to
                        // the right when facing left, and within 25 pixels vertically. For a
                        // victim at X 600, a right-facing player at X 550 qualifies, while one at
                        // X 580 is too close.
                        if (((player.Position.X < c.Position.X - 30 && player.Position.X > c.Position.X - 100 && player.FacingLeft == false) ||
                            (player.Position.X < c.Position.X + 100 && player.Position.X > c.Position.X + 30 && player.FacingLeft == true))
                            && player.Position.Y < c.Position.Y + 25 &&
                            player.Position.Y > c.Position.Y - 25)
                        {
                            c.CloseToPlayer = true;
                            // The effects below run only when the animation is Punch, Insult or
                            // Threaten and StartOfAnim returns true.
                            if ((player.CharAnimation == AnimationHandler.AnimationType.Punch ||
                                 player.CharAnimation == AnimationHandler.AnimationType.Insult ||
                                 player.CharAnimation == AnimationHandler.AnimationType.Threaten) && player.StartOfAnim())
                            {
                                // With a teacher in range the attack backfires. The victim gains 5
                                // (up to 25), the player loses 5 (down to 0), and the teacher
                                // turns angry and faces the player. No watcher, zero-check or
                                // attack-sound logic runs in this case.
                                if (teacherInRange != null)
                                {
                                    c.SelfEsteem = Math.Min(25, c.SelfEsteem + 5);
                                    player.SelfEsteem = Math.Max(0, player.SelfEsteem - 5);
                                    speechBubbles.Add(new SpeechBubble(
                                        teacherInRange,
                                        images["teachbubble"], 0));
                                    teacherInRange.CharAnimation = AnimationHandler.AnimationType.Angry;
                                    teacherInRange.ResetAnim();
                                    teacherInRange.FacingLeft = (teacherInRange.Position.X > player.Position.X);
                                    sounds["bad"].Play(0.5f, 0f, 0f);
                                }
                                else
                                {
                                    // n counts the watching normal kids, and watchers keeps them so
                                    // they can be made to laugh after the result is known.
                                    int n = 0;
                                    // Only the failed-attack branch sets this. It picks the "what"
                                    // sound, and that branch also cancels the watchers' laughter.
                                    bool question = false;
                                    List<Character> watchers = new List<Character>();
                                    // Watchers are the normal kids marked in range earlier in this
                                    // same frame.
                                    foreach (Character chara in normalKids)
                                    {
                                        if (chara.CloseToPlayer)
                                        {
                                            n++;
                                            watchers.Add(chara);
                                        }
                                    }
                                    // The matching attack for each type is Insult for 1, Punch for
                                    // 2 and Threaten for 3. The transfer is 2n+3: with two
                                    // watchers the victim loses 7 (floored at 0) and the player
                                    // gains 7 (capped at 200). A victim starting at 25 drops to
                                    // 18.
                                    if ((c.VictimType == 1 && player.CharAnimation == AnimationHandler.AnimationType.Insult) ||
                                        (c.VictimType == 2 && player.CharAnimation == AnimationHandler.AnimationType.Punch) ||
                                        (c.VictimType == 3 && player.CharAnimation == AnimationHandler.AnimationType.Threaten))
                                    {
                                        c.SelfEsteem = Math.Max(0, c.SelfEsteem - 2 * n - 3);
                                        player.SelfEsteem = Math.Min(200, player.SelfEsteem + 2 * n + 3);
                                        // Types 1 and 3 show a player bubble in this branch; type
                                        // 2 shows none.
                                        if (c.VictimType == 1)
                                            speechBubbles.Add(new SpeechBubble(player,
                                                images[GetInsultBubbleName(1)], 0));
                                        else if (c.VictimType == 3)
                                            speechBubbles.Add(new SpeechBubble(player,
                                                images[GetThreatenBubbleName()], 0));
                                    }
                                    else if ((c.VictimType == 1 && player.CharAnimation == AnimationHandler.AnimationType.Punch) ||
                                 (c.VictimType == 2 && player.CharAnimation == AnimationHandler.AnimationType.Threaten) ||
                                 (c.VictimType == 3 && player.CharAnimation == AnimationHandler.AnimationType.Insult))
                                    {
                                        // The failing pairs are Punch for type 1, Threaten for
                                        // type 2 and Insult for type 3. The victim regains 3 (up
                                        // to 25) and the player loses 3 (down to 0), whatever the
                                        // number of watchers.
                                        question = true;
                                        c.SelfEsteem = Math.Min(25, c.SelfEsteem + 3);
                                        player.SelfEsteem = Math.Max(0, player.SelfEsteem - 3);
                                        speechBubbles.Add(new SpeechBubble(c,
                                                            images["qmarkbubble"], 0));
                                        if (c.VictimType == 2)
                                            speechBubbles.Add(new SpeechBubble(player,
                                                images[GetThreatenBubbleName()], 0));
                                        else if (c.VictimType == 3)
                                            speechBubbles.Add(new SpeechBubble(player,
                                                images[GetInsultBubbleName(3)], 0));
                                        // Emptying the list means the laugh loop below does
                                        // nothing after a failed attack.
                                        watchers.Clear();
                                    }
                                    else
                                    {
                                        // Every remaining pair (Threaten for 1, Insult for 2,
                                        // Punch for 3) transfers n+1. With two watchers the victim
                                        // loses 3 and the player gains 3.
                                        c.SelfEsteem = Math.Max(0, c.SelfEsteem - n - 1);
                                        player.SelfEsteem = Math.Min(200, player.SelfEsteem + n + 1);
                                        if (c.VictimType == 1)
                                            speechBubbles.Add(new SpeechBubble(player,
                                                images[GetThreatenBubbleName()], 0));
                                        if (c.VictimType == 2)
                                            speechBubbles.Add(new SpeechBubble(player,
                                                images[GetInsultBubbleName(2)], 0));
                                    }
                                    // After a matching or remaining-pair attack, each watcher
                                    // restarts a laughing animation and turns to face the player.
                                    foreach (Character chara in watchers)
                                    {
                                        chara.CharAnimation = AnimationHandler.AnimationType.Laughing;
                                        chara.ResetAnim();
                                        chara.FacingLeft = (chara.Position.X > player.Position.X);
                                    }
                                    // A victim reaching zero records its type for the end screens
                                    // and plays the cry sound in place of any attack sound. The
                                    // flag, once set, is never cleared. Otherwise the chain picks
                                    // one sound: "what" for a failed attack, then one by the
                                    // animation type.
                                    if (c.SelfEsteem <= 0)
                                    { 
                                        sounds["cry"].Play(0.5f,0f,0f);
                                        if (c.VictimType == 1)
                                            fatbullied = true;
                                        else if (c.VictimType == 2)
                                            asianbullied = true;
                                        else if (c.VictimType == 3)
                                            nerdbullied = true;
                                    }
                                    else if (question)
                                        sounds["what"].Play(0.5f,0f,0f);
                                    else if (player.CharAnimation == AnimationHandler.AnimationType.Punch)
                                        sounds["hit"].Play(0.5f,0f,0f);
                                    else if (player.CharAnimation == AnimationHandler.AnimationType.Insult)
                                        sounds["laugh"].Play(0.5f,0f,0f);
                                    else if (player.CharAnimation == AnimationHandler.AnimationType.Threaten)
                                        sounds["slap"].Play(0.5f,0f,0f);
                                }
                            }
                        }
                    }
                }

                // Normal kids move after the attack checks, so the next frame's range test uses
                // these new positions.
                foreach (Character c in normalKids)
                {
                    c.Move(Window.ClientBounds.Height, HALLWAY_WIDTH, false, true, false, false, false, false, false);
                }

                // spawn new teachers
                if (teachers.Count < 6 && player.SelfEsteem >= 75)
                {
                    // These spawn checks run every frame, in order. Each one needs the count below
                    // a cap one higher than the check before it, and nothing here removes
                    // teachers. So each threshold adds at most one teacher over the whole game,
                    // starting from the five loaded. Jumping from below 75 to 100 in one frame
                    // passes both of the first two checks and adds two. A new teacher always
                    // appears in the half of the hallway, split at X 2400, that the player is not
                    // in.
                    if (player.Position.X < 2400)
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(3225, 245),
                                                   true, false, false, 550, 0));
                    else
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(1225, 245),
                                                   true, false, false, 550, 0));
                }
                // At 100 self-esteem a seventh teacher is added, with the same half-of-hallway
                // choice.
                if (teachers.Count < 7 && player.SelfEsteem >= 100)
                {
                    if (player.Position.X < 2400)
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(3500, 265),
                                                   true, false, false, 250, 0));
                    else
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(1500, 265),
                                                   true, false, false, 250, 0));
                }
                // At 125 an eighth teacher is added; the left-half spawn point sits near the
                // hallway's start, at X 200.
                if (teachers.Count < 8 && player.SelfEsteem >= 125)
                {
                    if (player.Position.X < 2400)
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(4500, 275),
                                                   true, false, false, 750, 0));
                    else
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(200, 275),
                                                   true, false, false, 150, 0));
                }
                // At 150 a ninth teacher is added.
                if (teachers.Count < 9 && player.SelfEsteem >= 150)
                {
                    if (player.Position.X < 2400)
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(3600, 260),
                                                   true, false, false, 2000, 0));
                    else
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(1700, 260),
                                                   true, false, false, 1500, 0));
                }
                // At 175 a tenth and last teacher is added; at 200 the game ends in the next
                // Update.
                if (teachers.Count < 10 && player.SelfEsteem >= 175)
                {
                    if (player.Position.X < 2400)
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(3300, 235),
                                                   true, false, false, 1500, 0));
                    else
                        teachers.Add(new Character(0,
                                                   Content.Load<Texture2D>("TeacherSpriteMap"),
                                                   new Vector2(1300, 235),
                                                   true, false, false, 900, 0));
                }
            }

            // remember keys
            oldState = Keyboard.GetState();

            // Saving the keyboard state first, just above, gives the next frame's fresh-press
            // checks their previous state.
            base.Update(gameTime);
        }

        /// <summary>
        /// This is called when the game should draw itself.
        /// </summary>
        /// <param name="gameTime">Provides a snapshot of timing values.</param>
        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.CornflowerBlue);
            // Camera offset in hallway pixels. It stays at zero until the player passes the start
            // X. After that it keeps the player 25 pixels left of window centre, clamped so the
            // view ends at HALLWAY_WIDTH. With an 800-pixel window, player X 1000 gives 1000 - 400
            // + 25 = 625, and the largest offset is 4800 - 800 = 4000.
            int cameraPos = 0;
            if ((int)player.Position.X > Window.ClientBounds.Width / 2 - 25)
            {
                cameraPos = Math.Min((int)player.Position.X - Window.ClientBounds.Width / 2 + 25, HALLWAY_WIDTH - Window.ClientBounds.Width);
            }
            spriteBatch.Begin();

            // Draw picks its phase with the same flags Update uses, and start screen takes
            // priority over game over.
            if (startScreen)
            {
                spriteBatch.Draw(images["startscreen"], new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), Color.White);
            }
            else if (gameOver)
            {
                // The result screens are tested one after another in a single Draw. A false flag
                // bumps the index at once, so the next test in the same frame can show the
                // following screen. If no victim reached zero, the first game-over frame goes
                // straight to screen 4.
                if (gameoverscreen == 1)
                {
                    if (fatbullied)
                    {
                        spriteBatch.Draw(images["fatgirldead"], new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), Color.White);
                        // The prompt is drawn twice, black and then white shifted 2 pixels, which
                        // gives a drop shadow. It is centred by subtracting half its measured
                        // width from half the window width.
                        string continueText = "[Press SPACE]";
                        spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2, 20), Color.Black);
                        spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2 + 2, 22), Color.White);
                    }
                    else
                        gameoverscreen++;
                }
                if (gameoverscreen == 2)
                { 
                    if (asianbullied)
                    {
                        spriteBatch.Draw(images["asiandead"], new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), Color.White);
                        string continueText = "[Press SPACE]";
                        spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2, 20), Color.Black);
                        spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2 + 2, 22), Color.White);
                    }
                    else
                        gameoverscreen++;
                }
                if (gameoverscreen == 3)
                { 
                    if (nerdbullied)
                    {
                        spriteBatch.Draw(images["nerddead"], new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), Color.White);
                        string continueText = "[Press SPACE]";
                        spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2, 20), Color.Black);
                        spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2 + 2, 22), Color.White);
                    }
                    else
                        gameoverscreen++;
                }
                if (gameoverscreen == 4)
                {
                    spriteBatch.Draw(images["endscreen"], new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), Color.White);
                    string continueText = "[Press SPACE]";
                    spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2, 20), Color.Black);
                    spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2 + 2, 22), Color.White);
                }
                if (gameoverscreen == 5)
                {
                    spriteBatch.Draw(images["credits"], new Rectangle(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height), Color.White);
                    string continueText = "[Press SPACE]";
                    spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2, 20), Color.Black);
                    spriteBatch.DrawString(timerFont, continueText, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(continueText).X / 2 + 2, 22), Color.White);
                }
                // A Space press on the credits pushes the index past 5, and the game then exits
                // from inside Draw.
                if (gameoverscreen > 5)
                    Exit();
            }
            else
            {

                // draw game stuff here
                spriteBatch.Draw(images["background1"], new Vector2(-cameraPos, 0), Color.White);
                // The four hallway images sit at 1200-pixel steps (0, 1200, 2400, 3600), each
                // shifted left by the camera offset.
                spriteBatch.Draw(images["background2"], new Vector2(-cameraPos + 1200, 0), Color.White);
                spriteBatch.Draw(images["background3"], new Vector2(-cameraPos + 2400, 0), Color.White);
                spriteBatch.Draw(images["background4"], new Vector2(-cameraPos + 3600, 0), Color.White);

                // sort the victims by their y position (top to bottom); this is so that perspective works properly
                victims.Add(player);
                // The victims list is borrowed here so every character can be sorted and drawn
                // together. After drawing, the player, teachers and normal kids are removed again.
                // Only the victims are left, now in sorted order.
                victims.AddRange(teachers);
                victims.AddRange(normalKids);
                victims.Sort(delegate(Character c1, Character c2)
                {
                    // The sort key is Y plus a base offset: 128 for most characters and 192 for
                    // teachers, so a teacher sorts as if it were 64 pixels lower. Lower keys are
                    // drawn first and end up behind the others.
                    int a = 128, b = 128;
                    if (c1.IsTeacher) a = 192;
                    if (c2.IsTeacher) b = 192;
                    return (c1.Position.Y + a).CompareTo((c2.Position.Y + b));
                });
                foreach (Character c in victims)
                {
                    // Every character gets the shared box texture and the camera offset, so it
                    // draws in screen space.
                    c.Draw(spriteBatch, gameTime, images["box"], cameraPos);
                }
                victims.Remove(player);
                foreach (Character c in teachers)
                {
                    victims.Remove(c);
                }
                foreach (Character c in normalKids)
                {
                    victims.Remove(c);
                }

                // draw the self esteem thingy
                spriteBatch.Draw(images["selfesteem"], new Rectangle(8, 8, 140, 10), Color.DimGray);
                // The bar has 40 dim slots, 10 pixels apart, starting at X 163. One slot lights up
                // for each 5 points of self-esteem, using integer division: 200 lights all 40
                // slots, and 37 lights 7.
                for (int k = 0; k < 40; k++)
                {
                    spriteBatch.Draw(images["selfesteembox"], new Rectangle(163 + 10 * k, 8, 8, 10), Color.DimGray);
                }
                for (int k = 0; k < player.SelfEsteem / 5; k++)
                {
                    spriteBatch.Draw(images["selfesteembox"], new Rectangle(163 + 10 * k, 8, 8, 10), Color.White);
                }

                // draw speech bubbles, then update their timers so that they can remove themselves
                List<SpeechBubble> bubbles = new List<SpeechBubble>();
                foreach (SpeechBubble bubble in speechBubbles)
                {
                    // Bubble age is added up here in Draw from each frame's elapsed milliseconds.
                    // Once past 500, a bubble is collected for removal instead of being drawn.
                    bubble.Timer += gameTime.ElapsedGameTime.Milliseconds;
                    if (bubble.Timer > 500)
                        bubbles.Add(bubble);
                    else
                        bubble.Draw(spriteBatch, cameraPos);
                }
                // Bubbles are removed after the loop because removing from a List inside its own
                // foreach throws InvalidOperationException.
                foreach (SpeechBubble bubble in bubbles)
                {
                    speechBubbles.Remove(bubble);
                }

                // draw timer
                string leadingZero = (59 - (int)elapsedSec % 60).ToString().Length == 1 ? "0" : "";
                // The countdown shows TIMER - 1 minus whole elapsed minutes, then 59 minus elapsed
                // seconds mod 60. At 65.3 s elapsed, 65 % 60 = 5 gives 54 seconds and the minutes
                // are 5 - 1 - 1 = 3, so it shows "3:54". At 115 s the seconds work out to 4, and
                // leadingZero turns that into "3:04".
                string outputStr = (TIMER - 1 - (int)elapsedMin) + ":" + leadingZero + (59 - (int)elapsedSec % 60);
                spriteBatch.DrawString(timerFont, outputStr, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(outputStr).X / 2, 10), Color.Black);
                spriteBatch.DrawString(timerFont, outputStr, new Vector2(Window.ClientBounds.Width / 2 - timerFont.MeasureString(outputStr).X / 2 + 2, 12), Color.White);
                // The controls image is anchored 220 pixels in from the window's right edge, over
                // the gameplay view.
                spriteBatch.Draw(images["controls"], new Vector2(Window.ClientBounds.Width - 220, 5), Color.White);
                // end drawing game stuff here
            }
            spriteBatch.End();

            base.Draw(gameTime);
        }

        /// <summary>
        /// Picks a bubble key from rand.Next(5), which returns 0 to 4. Values 0, 1 and 2 give
        /// generic keys; 3 or 4 give the key tied to victimType, a 2-in-5 chance for types 1 to 3.
        /// Update calls this with type 1 after a matching attack, 3 after a failed one, and 2 in
        /// the remaining-pair branch.
        /// </summary>
        private string GetInsultBubbleName(int victimType)
        {
            int n = rand.Next(5);
            if (n == 0)
                return "bottlebubble";
            else if (n == 1)
                return "drugsbubble";
            else if (n == 2)
                return "stupidbubble";
            else if (n >= 3 && victimType == 1)
                return "cowbubble";
            else if (n >= 3 && victimType == 2)
                return "racistbubble";
            else if (n >= 3 && victimType == 3)
                return "eyesbubble";
            else
                return "";
        }

        /// <summary>
        /// Chooses evenly among the four threaten keys: rand.Next(4) returns 0 to 3, and each value
        /// maps to one key.
        /// </summary>
        private string GetThreatenBubbleName()
        {
            int n = rand.Next(4);
            if (n == 0)
                return "threaten1bubble";
            else if (n == 1)
                return "threaten2bubble";
            else if (n == 2)
                return "threaten3bubble";
            else if (n == 3)
                return "threaten4bubble";
            else
                return "";
        }
    }
}
