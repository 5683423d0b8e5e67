using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace IBully.Classes
{
    /// <summary>
    /// Binds a speech bubble picture to the character who speaks it; the bubble follows the
    /// talker's current position each draw.
    /// </summary>
    public class SpeechBubble
    {
    public int Timer { get; set; }
    public Texture2D Picture { get; private set; }
    public Character Talker { get; private set; }

    public SpeechBubble(Character talker, Texture2D picture, int timer)
    {
        Talker = talker;
        Picture = picture;
        Timer = timer;
    }

    /// <summary>
    /// xSub is the horizontal camera scroll, subtracted so the bubble stays over the talker on
    /// screen.
    /// </summary>
    public void Draw(SpriteBatch batch, int xSub)
    {//to draw the speechbubble
        batch.Draw(Picture, new Rectangle((int)Talker.Position.X + 50 - xSub, (int)Talker.Position.Y - 100, 102, 93), Color.White);//draw the speechbubble at the top of the character
    }
    }}
