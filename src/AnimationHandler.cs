/*
 * Declares the animation states a character can show, as a nested enum.
 */
namespace IBully.Classes
{
    public class AnimationHandler
    {
        public enum AnimationType { Standing, Walking, Punch, Insult, Threaten, Laughing, Angry }
    }
}
