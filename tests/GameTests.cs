/*
 * Drives a whole Game1 through TestGame and reads its private fields by name to check the start
 * screen and music, walking and camera limits, attacks and how watching kids and teachers change
 * them, the end-screen sequence, and the five-minute limit. Begin leaves the start screen with one
 * Space press, and Scene strips the hallway to fixed characters so self-esteem changes can be
 * predicted exactly.
 */
using System;
using System.Collections.Generic;
using IBully.Classes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace IBully.Tests
{
    public class GameTests
    {
        static TestGame Begin()
        {
            TestGame game = TestGame.Start();
            game.Press(Keys.Space);
            return game;
        }

        /// <summary>
        /// Leaves one victim of the type 50 px in front of the player, one watching kid beside
        /// the player and one far off, and a teacher beside the player or none.
        /// </summary>
        static Character Scene(TestGame game, int victimType, int victimEsteem, bool teacher)
        {
            List<Character> victims = game.Get<List<Character>>("victims");
            // Takes the first victim of the wanted type before the list is cleared; if there is
            // none, victim is null and the next assignment throws.
            Character victim = victims.Find(v => v.VictimType == victimType);
            victims.Clear();
            victims.Add(victim);
            victim.Position = new Vector2(1000, 300);
            victim.SelfEsteem = victimEsteem;
            Character player = game.Get<Character>("player");
            // With the player at 950 facing right, the victim is 50 px ahead, the first kid 50 px
            // behind, the second kid 550 px off, and the teacher 100 px ahead and 50 px up.
            player.Position = new Vector2(950, 300);
            player.FacingLeft = false;

            List<Character> kids = game.Get<List<Character>>("normalKids");
            kids.Clear();
            kids.Add(new Character(0, null, new Vector2(900, 300), false, false, true, 500, 0));
            kids.Add(new Character(0, null, new Vector2(1500, 300), false, false, true, 500, 0));
            List<Character> teachers = game.Get<List<Character>>("teachers");
            teachers.Clear();
            if (teacher)
                teachers.Add(new Character(0, null, new Vector2(1050, 250), true, false, false, 400, 0));
            return victim;
        }

        [Fact]
        public void StartsOnTheStartScreenWithMusicAndSpaceShowsTheHallwayWithTheHud()
        {
            using (TestGame game = TestGame.Start())
            {
                Assert.Equal(MediaState.Playing, MediaPlayer.State);
                Assert.True(MediaPlayer.IsRepeating);
                Assert.Equal(0.5f, MediaPlayer.Volume);
                game.Frame();
                Assert.Equal(game.ImagePixel("startscreen"), game.ScreenPixel(400, 240));

                game.Press(Keys.Space);
                Assert.False(game.Get<bool>("startScreen"));
                game.Frame();
                // 50 self-esteem lights the first 10 of the 40 boxes.
                Assert.Equal(Color.White, game.ScreenPixel(163 + 10 * 9 + 4, 12));
                Assert.Equal(Color.DimGray, game.ScreenPixel(163 + 10 * 10 + 4, 12));
                Assert.Equal(game.ImagePixel("controls"), game.ScreenPixel(800 - 220 + 10, 10));
            }
        }

        [Fact]
        public void ArrowKeysWalkThePlayerAndTheCameraStopsAtTheHallwayEnd()
        {
            using (TestGame game = Begin())
            {
                Character player = game.Get<Character>("player");
                Vector2 start = player.Position;
                for (int i = 0; i < 10; i++)
                    game.Step(Keys.Right, Keys.Down);
                // Each Step is one Update, and Move adds one pixel per axis per call, so ten steps
                // give (10, 10).
                Assert.Equal(start + new Vector2(10, 10), player.Position);

                // At the bottom of the band the player is drawn over everyone else.
                player.Position = new Vector2(2000, 352);
                game.Frame();
                Assert.Equal(TestGame.Pixel(player.CharTexture), game.ScreenPixel(380, 470));
                // At x 4672, the right end of the band, the sprite is still found at screen x 700,
                // near the right edge of the view, because the camera no longer follows the
                // player.
                player.Position = new Vector2(4672, 352);
                game.Frame();
                Assert.Equal(TestGame.Pixel(player.CharTexture), game.ScreenPixel(700, 470));
            }
        }

        /// <summary>
        /// The columns are victim type, key, victim self-esteem before and after, player
        /// self-esteem after, and whether the nearby kid laughs; since the player starts at 50, a
        /// 5-point hit gives 55 and a backfire gives 47.
        /// </summary>
        [Theory]
        [InlineData(1, Keys.E, 25, 20, 55, true)]  // effective: 3 plus 2 for the watching kid
        [InlineData(2, Keys.Q, 25, 20, 55, true)]
        [InlineData(3, Keys.W, 25, 20, 55, true)]
        [InlineData(1, Keys.Q, 24, 25, 47, false)] // backfires: the victim gains 3 up to 25
        [InlineData(1, Keys.W, 25, 23, 52, true)]  // weak: 1 plus 1 for the watching kid
        public void AttackOnAVictimInFrontActsByItsType(int victimType, Keys attack, int victimBefore, int victimAfter, int playerAfter, bool kidLaughs)
        {
            using (TestGame game = Begin())
            {
                Character victim = Scene(game, victimType, victimBefore, false);
                game.Step(attack);
                Assert.Equal(victimAfter, victim.SelfEsteem);
                Assert.Equal(playerAfter, game.Get<Character>("player").SelfEsteem);
                List<Character> kids = game.Get<List<Character>>("normalKids");
                // Only the kid 50 px from the player reacts; the one at 1500 never laughs.
                Assert.Equal(kidLaughs, kids[0].CharAnimation == AnimationHandler.AnimationType.Laughing);
                Assert.NotEqual(AnimationHandler.AnimationType.Laughing, kids[1].CharAnimation);
            }
        }

        [Fact]
        public void TeacherInRangeTurnsTheAttackAroundAndMoreTeachersComeWithSelfEsteem()
        {
            using (TestGame game = Begin())
            {
                Character player = game.Get<Character>("player");
                player.SelfEsteem = 100;
                // One Update at 100 self-esteem raises the teacher count to 7.
                game.Step();
                Assert.Equal(7, game.Get<List<Character>>("teachers").Count);

                player.SelfEsteem = 50;
                Character victim = Scene(game, 1, 22, true);
                // With the teacher 100 px ahead the attack flips: the victim gains 3 (from 22 to
                // 25), the player loses 5 (from 50 to 45), the teacher turns Angry, and the kid
                // does not laugh.
                game.Step(Keys.E);
                Assert.Equal(25, victim.SelfEsteem);
                Assert.Equal(45, player.SelfEsteem);
                Assert.Equal(AnimationHandler.AnimationType.Angry, game.Get<List<Character>>("teachers")[0].CharAnimation);
                Assert.NotEqual(AnimationHandler.AnimationType.Laughing, game.Get<List<Character>>("normalKids")[0].CharAnimation);
            }
        }

        [Fact]
        public void VictimBroughtToZeroUnlocksItsEndScreenAndSpaceStepsToTheCreditsAndExit()
        {
            using (TestGame game = Begin())
            {
                Character victim = Scene(game, 2, 4, false);
                game.Step(Keys.Q);
                // Subtracting 5 from 4 stops at 0, not -1, and sets only this victim type's flag.
                Assert.Equal(0, victim.SelfEsteem);
                Assert.True(game.Get<bool>("asianbullied"));
                Assert.False(game.Get<bool>("fatbullied") || game.Get<bool>("nerdbullied"));

                // At 200 self-esteem the round ends on the next Update, which stops the music and
                // shows this victim's end screen.
                game.Get<Character>("player").SelfEsteem = 200;
                game.Step();
                Assert.True(game.Get<bool>("gameOver"));
                Assert.Equal(MediaState.Stopped, MediaPlayer.State);
                game.Frame();
                Assert.Equal(game.ImagePixel("asiandead"), game.ScreenPixel(400, 240));

                // A held Space counts once.
                game.Step(Keys.Space);
                game.Press(Keys.Space);
                game.Frame();
                Assert.Equal(game.ImagePixel("endscreen"), game.ScreenPixel(400, 240));
                game.Press(Keys.Space);
                game.Frame();
                Assert.Equal(game.ImagePixel("credits"), game.ScreenPixel(400, 240));
                Assert.False(game.ExitRequested);
                game.Press(Keys.Space);
                game.Frame();
                Assert.True(game.ExitRequested);
            }
        }

        [Fact]
        public void RoundEndsAfterFiveMinutes()
        {
            using (TestGame game = Begin())
            {
                // StepAt sets the total game time, so one second on either side of five minutes
                // brackets the limit.
                game.StepAt(TimeSpan.FromMinutes(5) - TimeSpan.FromSeconds(1));
                Assert.False(game.Get<bool>("gameOver"));
                game.StepAt(TimeSpan.FromMinutes(5) + TimeSpan.FromSeconds(1));
                Assert.True(game.Get<bool>("gameOver"));
            }
        }
    }
}
