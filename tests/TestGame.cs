/*
 * Runs the real Game1 one frame at a time with a clock kept by hand. Step writes keys straight
 * into MonoGame's static keyboard state and calls Update, Frame calls Draw, and reflection reads
 * Game1's private fields and the exit flag for asserts. Because the keyboard and media player
 * state are static, test parallelization is turned off.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using IBully.Classes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IBully.Tests
{
    /// <summary>Game1 run for real, one frame at a time, with keys put into MonoGame's keyboard.</summary>
    class TestGame : Game1
    {
        static readonly TimeSpan FrameTime = TimeSpan.FromMilliseconds(16);
        /// <summary>
        /// Total game time, advanced by FrameTime on each Step.
        /// </summary>
        TimeSpan clock;

        public static TestGame Start()
        {
            TestGame game = new TestGame();
            // Running one frame performs initialization and content loading, so the fields and the
            // GraphicsDevice exist before any test step.
            game.RunOneFrame();
            return game;
        }

        public void Step(params Keys[] keys)
        {
            // Overwrites the keys MonoGame reports as down, so the keyboard state read in Update
            // sees exactly these keys.
            List<Keys> pressed = (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            pressed.Clear();
            pressed.AddRange(keys);
            clock += FrameTime;
            Update(new GameTime(clock, FrameTime));
        }

        /// <summary>Presses and releases a key: two updates.</summary>
        public void Press(Keys key)
        {
            Step(key);
            Step();
        }

        public void StepAt(TimeSpan time)
        {
            // Backs the clock off by one frame so that the following Step lands exactly on the
            // requested time.
            clock = time - FrameTime;
            Step();
        }

        public void Frame()
        {
            Draw(new GameTime(clock, FrameTime));
        }

        public T Get<T>(string field)
        {
            // Throws if Game1 has no private instance field with this name, or if the field holds
            // a different type.
            return (T)typeof(Game1).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this);
        }

        public bool ExitRequested
        {
            get { return (bool)typeof(Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(this); }
        }

        public Color ScreenPixel(int x, int y)
        {
            Color[] pixel = new Color[1];
            GraphicsDevice.GetBackBufferData(new Rectangle(x, y, 1, 1), pixel, 0, 1);
            return pixel[0];
        }

        public Color ImagePixel(string image)
        {
            return Pixel(Get<Dictionary<string, Texture2D>>("images")[image]);
        }

        public static Color Pixel(Texture2D texture)
        {
            Color[] pixel = new Color[1];
            texture.GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
            return pixel[0];
        }
    }
}
