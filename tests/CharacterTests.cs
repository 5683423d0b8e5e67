/*
 * Checks Character.Move and Draw directly: clamping to the walkable band, facing, actions that
 * lock movement until their animation ends, the back-and-forth walk of non-player characters, and
 * a victim at zero self-esteem ignoring input. Only the action test starts a TestGame, and it does
 * so to get a GraphicsDevice for its SpriteBatch and texture; the other tests pass a null texture
 * and never draw.
 */
using System;
using IBully.Classes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace IBully.Tests
{
    public class CharacterTests
    {
        /// <summary>
        /// These are the bounds passed to Move; the asserts below show the walkable area runs from
        /// x 0 to Width - 128 = 4672 and from y 220 to Height - 128 = 352.
        /// </summary>
        const int Height = 480, Width = 4800;

        [Fact]
        public void WalkingMovesOnePixelACallInsideTheWalkableBand()
        {
            Character player = new Character(50, null, new Vector2(0, 220), false, true, false, 0, 0);
            // At the band's top-left corner the second and third flags push outward, so nothing
            // moves; the next call, with the first and fourth flags, steps +1 on each axis and
            // faces right.
            player.Move(Height, Width, false, true, true, false, false, false, false);
            Assert.Equal(new Vector2(0, 220), player.Position);
            player.Move(Height, Width, true, false, false, true, false, false, false);
            Assert.Equal(new Vector2(1, 221), player.Position);
            Assert.Equal(AnimationHandler.AnimationType.Walking, player.CharAnimation);
            Assert.False(player.FacingLeft);

            // At the bottom-right corner the same call is clamped; the second flag alone then
            // steps one pixel left and turns the character to face left.
            player.Position = new Vector2(Width - 128, Height - 128);
            player.Move(Height, Width, true, false, false, true, false, false, false);
            Assert.Equal(new Vector2(Width - 128, Height - 128), player.Position);
            player.Move(Height, Width, false, true, false, false, false, false, false);
            Assert.Equal(new Vector2(Width - 129, Height - 128), player.Position);
            Assert.True(player.FacingLeft);
        }

        [Theory]
        [InlineData(true, false, false, AnimationHandler.AnimationType.Punch)]
        [InlineData(false, true, false, AnimationHandler.AnimationType.Insult)]
        [InlineData(false, false, true, AnimationHandler.AnimationType.Threaten)]
        public void ActionWinsOverWalkingAndBlocksItUntilItsAnimationHasRun(bool punch, bool insult, bool threaten, AnimationHandler.AnimationType action)
        {
            using (TestGame game = TestGame.Start())
            {
                SpriteBatch batch = new SpriteBatch(game.GraphicsDevice);
                Texture2D texture = new Texture2D(game.GraphicsDevice, 1, 1);
                // Each Draw advances 200 ms; after three such draws the action animation has
                // finished.
                GameTime frameStep = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(200));
                Character player = new Character(50, texture, new Vector2(100, 300), false, true, false, 0, 0);

                player.Move(Height, Width, true, false, false, false, punch, insult, threaten);
                Assert.Equal(action, player.CharAnimation);
                Assert.True(player.StartOfAnim());
                batch.Begin();
                player.Draw(batch, frameStep, texture, 0);
                Assert.False(player.StartOfAnim());
                // While the action plays, the first flag still leaves X at 100.
                player.Move(Height, Width, true, false, false, false, false, false, false);
                Assert.Equal(action, player.CharAnimation);
                Assert.Equal(100, player.Position.X);
                player.Draw(batch, frameStep, texture, 0);
                player.Draw(batch, frameStep, texture, 0);
                batch.End();

                Assert.Equal(AnimationHandler.AnimationType.Standing, player.CharAnimation);
                player.Move(Height, Width, true, false, false, false, false, false, false);
                Assert.Equal(101, player.Position.X);
            }
        }

        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void TeacherOrWatchingKidWalksItsDirectionForHalfItsWalkTimerThenBack(bool isTeacher, bool isNormal)
        {
            // With 4 as the walk value, X goes 99, 98, 97 and then 98, 99 before turning left
            // again.
            Character walker = new Character(0, null, new Vector2(100, 250), isTeacher, false, isNormal, 4, 0);
            foreach (float x in new float[] { 99, 98, 97, 98, 99, 98 })
            {
                walker.Move(Height, Width, false, true, false, false, false, false, false);
                Assert.Equal(x, walker.Position.X);
            }
        }

        [Fact]
        public void VictimWithNoSelfEsteemIgnoresAllInput()
        {
            Character victim = new Character(0, null, new Vector2(100, 300), false, false, false, 0, 1);
            victim.Move(Height, Width, true, false, false, false, true, false, false);
            victim.Move(Height, Width, true, false, false, false, false, false, false);
            Assert.Equal(AnimationHandler.AnimationType.Standing, victim.CharAnimation);
            Assert.Equal(new Vector2(100, 300), victim.Position);
        }
    }
}
