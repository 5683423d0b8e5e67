/*
 * Holds one character's state in a hallway scene, whether player, teacher, normal student or
 * victim, and moves and draws it. Move turns the flags for one update into an animation choice and
 * one-pixel steps. Draw picks a sprite-sheet cell from the animation, the frame counter and self
 * esteem, then renders it with an optional self esteem bar. The two share frame and frameSwitch:
 * Move restarts them when the animation changes, and Draw advances them through UpdateFrame.
 * UpdateFrame also returns one-shot actions to Standing, so Draw has to keep running before Move
 * will walk again.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IBully.Classes
{
    public class Character
    {
    //accessors
    public int SelfEsteem { get; set; }
    public Texture2D CharTexture { get; private set; }
    public Vector2 Position { get; set; }
    public AnimationHandler.AnimationType CharAnimation { get; set; }
    public bool FacingLeft { get; set; }
    public bool IsPlayer { get; set; }
    public bool IsTeacher { get; set; }
    public bool IsNormal { get; set; }
    public bool CloseToPlayer { get; set; }
    public int WalkTimer { get; set; }
    public int VictimType { get; private set; }

    private int teacherDirectionDuration = 0; //a variable to count time to see how long the teacher has gone in a certain direction
    private int frame = 0; //current animation frame
    private int frameSwitch = 0; //time since last switch

    //constructor
    public Character(int selfesteem, Texture2D chartexture, Vector2 position, bool isTeacher, bool isPlayer, bool isNormal, int teacherWalkTimer, int victimType)
    {
        SelfEsteem = selfesteem;
        CharTexture = chartexture;
        Position = position;
        CharAnimation = AnimationHandler.AnimationType.Standing;
        IsPlayer = isPlayer;
        IsTeacher = isTeacher;
        IsNormal = isNormal;
        CloseToPlayer = false;
        WalkTimer = teacherWalkTimer;
        VictimType = victimType;
    }

    /// <summary>
    /// Each call is a single step of at most one pixel per axis, so walking speed depends on how
    /// often this is called.
    /// </summary>
    public void Move(int windowH, int hallwayW, bool moveRight, bool moveLeft, bool moveUp, bool moveDown, bool punch, bool insult, bool threaten)
    {//for when any player inputs wsad
        AnimationHandler.AnimationType previousAnimation = CharAnimation;

        // Victims whose self esteem has reached zero ignore every flag and keep their position and
        // animation; teachers, normal students and the player always respond.
        if (SelfEsteem > 0 || IsTeacher || IsNormal || IsPlayer)
        {
            // Action flags win over movement in the order punch, insult, threaten, and a new
            // action replaces a running one at once.
            if (punch)
                CharAnimation = AnimationHandler.AnimationType.Punch;
            else if (insult)
                CharAnimation = AnimationHandler.AnimationType.Insult;
            else if (threaten)
                CharAnimation = AnimationHandler.AnimationType.Threaten;
            else if ((moveRight || moveLeft || moveUp || moveDown)
                && CharAnimation != AnimationHandler.AnimationType.Punch
                && CharAnimation != AnimationHandler.AnimationType.Insult
                && CharAnimation != AnimationHandler.AnimationType.Threaten
                && CharAnimation != AnimationHandler.AnimationType.Laughing
                && CharAnimation != AnimationHandler.AnimationType.Angry)
            {
                // Movement is refused while an action, laughing or angry animation runs, and those
                // only end in UpdateFrame during Draw, so a character that is not drawn stays
                // locked in that animation.
                CharAnimation = AnimationHandler.AnimationType.Walking;

                //teachers and normal students turn around after half their walk time
                if (IsTeacher || IsNormal)
                {
                    // Example with WalkTimer 100: counts 0 to 50 keep the given direction, 51 to
                    // 100 swap left and right, and the call that finds 101 resets to 0 and moves
                    // in the given direction. The counter only advances on calls that reach
                    // walking.
                    if (teacherDirectionDuration > WalkTimer)
                    {
                        teacherDirectionDuration = 0;
                    }
                    else if (teacherDirectionDuration > WalkTimer / 2)
                    {
                        // Only horizontal flags are swapped; up and down keep the caller's
                        // direction.
                        moveLeft = !moveLeft;
                        moveRight = !moveRight;
                        teacherDirectionDuration++;
                    }
                    else
                    {
                        teacherDirectionDuration++;
                    }
                }

                // Each call moves one pixel; 128 keeps the sprite inside the hallway and window, and 220
                // is the top limit of the walkable area.
                if (moveRight && Position.X < hallwayW - 128)
                {
                    Position += new Vector2(1, 0);
                    FacingLeft = false;
                }
                if (moveLeft && Position.X > 0)
                {
                    Position -= new Vector2(1, 0);
                    FacingLeft = true;
                }
                if (moveUp && Position.Y > 220)
                    Position -= new Vector2(0, 1);
                if (moveDown && Position.Y < windowH - 128)
                    Position += new Vector2(0, 1);
            }
            else if (CharAnimation != AnimationHandler.AnimationType.Punch
                && CharAnimation != AnimationHandler.AnimationType.Insult
                && CharAnimation != AnimationHandler.AnimationType.Threaten
                && CharAnimation != AnimationHandler.AnimationType.Laughing
                && CharAnimation != AnimationHandler.AnimationType.Angry)
            {
                // With no movement input and no running action the character falls back to
                // Standing; running actions are left alone here so they can finish.
                CharAnimation = AnimationHandler.AnimationType.Standing;
            }

            //restart the animation when it changes
            if (previousAnimation != CharAnimation)
            {
                // Starting the new animation at frame 0 with no elapsed time is what lets
                // StartOfAnim report true right after a change, until the next Draw adds time.
                frame = 0;
                frameSwitch = 0;
            }
        }
    }

    /// <summary>
    /// Besides rendering, this advances the animation and can end actions, so it is part of each
    /// update. xSub only shifts the drawn X; Position is unchanged.
    /// </summary>
    public void Draw(SpriteBatch batch, GameTime gameTime, Texture2D boxTexture, int xSub)
    {
        int offset = 0;
        Rectangle sourceRect = Rectangle.Empty;
        SpriteEffects effects = SpriteEffects.None;
        if (FacingLeft)
            effects = SpriteEffects.FlipHorizontally;

        int size = 128; //teachers are drawn bigger
        if (IsTeacher)
            size = 192;

        if (SelfEsteem > 0 || IsPlayer || IsTeacher || IsNormal)
        {
            switch (CharAnimation)
            {
                case AnimationHandler.AnimationType.Standing:
                    // Standing pins frame to 0 and never adds to frameSwitch.
                    frame = 0;
                    // Victims at 15 or less self esteem stand in the second cell of row 0 instead
                    // of the first.
                    if (!IsPlayer && !IsTeacher && !IsNormal && SelfEsteem <= 15)
                        offset = size;
                    sourceRect = new Rectangle(offset, 0, size, size);
                    break;
                case AnimationHandler.AnimationType.Walking:
                    UpdateFrame(gameTime, 4);
                    // Walking victims switch rows at 25 or less: with 20 self esteem they walk on
                    // row 2, with 30 on row 1.
                    if (!IsPlayer && !IsTeacher && !IsNormal && SelfEsteem <= 25)
                        offset = size;
                    sourceRect = new Rectangle(size * frame, size + offset, size, size);
                    break;
                case AnimationHandler.AnimationType.Punch:
                    UpdateFrame(gameTime, 3);
                    // The three-frame cycle shows row 2 column 2 on frame 0, and column 1 on
                    // frames 1 and 2.
                    if (frame == 0)
                        sourceRect = new Rectangle(size * 2, size * 2, size, size);
                    else
                        sourceRect = new Rectangle(size, size * 2, size, size);
                    break;
                case AnimationHandler.AnimationType.Insult:
                    UpdateFrame(gameTime, 3);
                    // Insult and threaten both open on cell (0,0); insult then shows row 2 column
                    // 0, threaten row 0 column 1.
                    if (frame == 0)
                        sourceRect = new Rectangle(0, 0, size, size);
                    else
                        sourceRect = new Rectangle(0, size * 2, size, size);
                    break;
                case AnimationHandler.AnimationType.Threaten:
                    UpdateFrame(gameTime, 3);
                    if (frame == 0)
                        sourceRect = new Rectangle(0, 0, size, size);
                    else
                        sourceRect = new Rectangle(size, 0, size, size);
                    break;
                case AnimationHandler.AnimationType.Laughing:
                    UpdateFrame(gameTime, 3);
                    sourceRect = new Rectangle(size * frame, 0, size, size);
                    break;
                case AnimationHandler.AnimationType.Angry:
                    UpdateFrame(gameTime, 3);
                    sourceRect = new Rectangle(size * frame, 0, size, size);
                    // Angry therefore plays columns 0, 1, 0 of row 0, while laughing plays 0, 1,
                    // 2.
                    if (frame == 2)
                        sourceRect.X = 0;
                    break;
            }
        }
        else if (!IsPlayer)
        {//victims with no self esteem left
            // This two-frame loop on row 3 repeats for as long as self esteem stays at zero,
            // because UpdateFrame only returns the listed action animations to Standing.
            UpdateFrame(gameTime, 2);
            sourceRect = new Rectangle(size * frame, size * 3, size, size);
        }

        if (CloseToPlayer && !IsTeacher && !IsNormal)
            batch.Draw(CharTexture, new Rectangle((int)Position.X - xSub, (int)Position.Y, size, size), sourceRect, Color.White, 0f, Vector2.Zero, effects, 0f);
        else
            batch.Draw(CharTexture, new Rectangle((int)Position.X - xSub, (int)Position.Y, size, size), sourceRect, Color.White, 0f, Vector2.Zero, effects, 0f);

        //self esteem bar above victims near the player
        if (!IsTeacher && !IsPlayer && !IsNormal && SelfEsteem > 0 && CloseToPlayer)
        {
            // The black bar is 100 pixels wide, 12 pixels in from the sprite's left edge and 15
            // above it. The yellow fill is four pixels per point, so 10 self esteem fills 40
            // pixels and 25 fills the whole bar.
            batch.Draw(boxTexture, new Rectangle((int)Position.X + 12 - xSub, (int)Position.Y - 15, 100, 10), Color.Black);
            batch.Draw(boxTexture, new Rectangle((int)Position.X + 12 - xSub, (int)Position.Y - 15, SelfEsteem * 4, 10), Color.Yellow);
        }
    }

    //changes animation frame
    private void UpdateFrame(GameTime gameTime, int maxFrames)
    {//time should be updated every frame, xna uses this to update frames less often if the hardware slows
        // Milliseconds is only the millisecond part of the TimeSpan, so it matches the elapsed
        // time while one update takes under a second.
        frameSwitch += gameTime.ElapsedGameTime.Milliseconds;
        // At about 16 ms per call, the 11th call reaches 176 and advances the frame; time above
        // 175 is dropped rather than carried over.
        if (frameSwitch > 175)
        {
            frame++;
            frameSwitch = 0;
            if (frame >= maxFrames)
            {
                frame = 0;
                // One-shot animations end after one full cycle by returning to Standing, while
                // Walking and the zero self esteem loop keep cycling.
                if (CharAnimation == AnimationHandler.AnimationType.Punch
                    || CharAnimation == AnimationHandler.AnimationType.Insult
                    || CharAnimation == AnimationHandler.AnimationType.Threaten
                    || CharAnimation == AnimationHandler.AnimationType.Laughing
                    || CharAnimation == AnimationHandler.AnimationType.Angry)
                {
                    CharAnimation = AnimationHandler.AnimationType.Standing;
                }
            }
        }
    }

    //for checking if the player is starting the punch animation
    public bool StartOfAnim()
    {
        // This is true whenever both counters are zero: right after Move changes the animation or
        // ResetAnim runs, right after a cycle wraps, and for all of Standing, which never adds
        // time.
        return frame == 0 && frameSwitch == 0;
    }

    public void ResetAnim()
    {
        // Restarts the current animation from its first frame without changing which animation it
        // is.
        frame = 0;
        frameSwitch = 0;
    }
    }
}
