using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace WindowsGame1.Tests
{
    /// <summary>
    /// Plays the built game as a user does: each test starts it on the display that
    /// the README's test command provides, clicks with xdotool and reads the screen
    /// with ImageMagick. The tests of one class run one at a time.
    /// </summary>
    public class GameTests : IDisposable
    {
        // The placeholders' colours in src/Content, as 0xRRGGBB.
        static readonly int[] Faces = { 0xFF0000, 0x00FF00, 0x0000FF, 0xFFFF00, 0x00FFFF, 0xFF0080, 0xFF8000, 0x8000FF };
        static readonly int[] Frames = { 0x000000, 0x404040, 0x008000, 0x800000, 0x000080 };
        const int Back = 0x808080;
        const int Victory = 0xFFFFFF;

        Process game;

        /// <summary>
        /// Starts the game and waits until its first card shows the back.
        /// </summary>
        public GameTests()
        {
            game = Process.Start("dotnet", Path.Combine(AppContext.BaseDirectory, "WindowsGame1.dll"));
            Assert.True(WaitFor(() => ColourAt(0) == Back, 60), "the game did not open its window");
        }

        public void Dispose()
        {
            // This also ends the processes that the dotnet host started.
            game.Kill(true);
            game.WaitForExit();
        }

        [Fact]
        public void StartDealsSixteenCardsFaceDown()
        {
            for (int card = 0; card < 16; card++)
            {
                Assert.Equal(Back, ColourAt(card));
            }
        }

        [Fact]
        public void ClickTurnsCardWithAnimationAndIgnoresFaceUpCardsAndThirdClick()
        {
            int seen = Back;
            Click(0);
            // This captures the first colour after the back. If none comes, it stays Back, which
            // is not in Frames, so the next check fails.
            WaitFor(() => (seen = ColourAt(0)) != Back, 5);
            Assert.Contains(seen, Frames);
            int face = Face(0);

            Click(0);
            Assert.Equal(Faces[face], ColourAt(0));
            Click(1);
            Face(1);

            Click(2);
            Assert.Equal(Back, ColourAt(2));
        }

        [Fact]
        public void DifferentFacesTurnBackAfterOneAndAHalfSecondsAndAPairStaysUp()
        {
            int[] faces = new int[16];
            bool turnedBack = false, stayedUp = false;
            int a = 0, b = 1;
            while (!(turnedBack && stayedUp))
            {
                if (Turn(a, b, faces))
                {
                    stayedUp = true;
                    // After a pair, two fresh cards are tried; after different faces, card a stays
                    // and b moves on.
                    a = b + 1;
                    b = a + 1;
                }
                else
                {
                    turnedBack = true;
                    b++;
                }
            }
        }

        [Fact]
        public void MatchingAllEightPairsShowsVictory()
        {
            int[] faces = new int[16];
            for (int card = 0; card < 16; card += 2)
            {
                Turn(card, card + 1, faces);
            }
            // Every card's face is known after the first pass, and each face must lie on exactly
            // two cards.
            int[][] pairs = Enumerable.Range(0, 8).Select(face => Enumerable.Range(0, 16).Where(card => faces[card] == face).ToArray()).ToArray();
            Assert.All(pairs, cards => Assert.Equal(2, cards.Length));
            // Pairs already matched by an even card and the odd card after it in the first pass
            // are left out.
            int[][] left = pairs.Where(cards => cards[0] % 2 != 0 || cards[1] != cards[0] + 1).ToArray();
            for (int i = 0; i < left.Length; i++)
            {
                // The victory picture covers the middle cards, so the last pair is only clicked.
                if (i < left.Length - 1)
                {
                    Turn(left[i][0], left[i][1], faces);
                }
                else
                {
                    Click(left[i][0]);
                    Click(left[i][1]);
                }
            }
            Assert.True(WaitFor(() => ColourAt(400, 400) == Victory, 10), "no victory picture");
        }

        /// <summary>
        /// Turns two cards and notes their faces. Both stay up for a second; then
        /// different faces turn back down, and a pair is still up after three.
        /// Tells whether the two were a pair.
        /// </summary>
        bool Turn(int a, int b, int[] faces)
        {
            Click(a);
            faces[a] = Face(a);
            Stopwatch second = Stopwatch.StartNew();
            Click(b);
            faces[b] = Face(b);
            bool pair = faces[a] == faces[b];
            // The wait counts from the second click, so the checks fall one or three seconds after
            // it; if reading the face already took longer, there is no sleep.
            Thread.Sleep(Math.Max(0, (pair ? 3000 : 1000) - (int)second.ElapsedMilliseconds));
            Assert.Equal(Faces[faces[a]], ColourAt(a));
            Assert.Equal(Faces[faces[b]], ColourAt(b));
            Assert.True(pair || WaitFor(() => ColourAt(a) == Back && ColourAt(b) == Back, 10), "different faces stayed up");
            return pair;
        }

        /// <summary>
        /// Waits for a card to show a face and tells which.
        /// </summary>
        int Face(int card)
        {
            int seen = Back;
            Assert.True(WaitFor(() => Faces.Contains(seen = ColourAt(card)), 10), "card " + card + " shows no face");
            return Array.IndexOf(Faces, seen);
        }

        static bool WaitFor(Func<bool> condition, int seconds)
        {
            Stopwatch waited = Stopwatch.StartNew();
            while (!condition())
            {
                // The condition is always checked at least once, even with a wait of zero.
                if (waited.Elapsed.TotalSeconds > seconds)
                {
                    return false;
                }
                Thread.Sleep(50);
            }
            return true;
        }

        static void Click(int card)
        {
            // Cards sit in 4 columns of 200 pixels, and this aims at a card's centre: card 6 is at
            // (500, 300).
            Run("xdotool", "mousemove " + (100 + 200 * (card % 4)) + " " + (100 + 200 * (card / 4)) + " mousedown 1");
            Thread.Sleep(100);
            Run("xdotool", "mouseup 1");
            Thread.Sleep(100);
        }

        static int ColourAt(int card)
        {
            return ColourAt(100 + 200 * (card % 4), 100 + 200 * (card / 4));
        }

        /// <summary>
        /// Reads the screen's colour at a point, as 0xRRGGBB.
        /// </summary>
        static int ColourAt(int x, int y)
        {
            byte[] screen = Run("import", "-window root -depth 8 rgb:-");
            // The screen is read as 3 bytes per pixel, rows 800 pixels wide, so card 5 at (300,
            // 300) starts at byte 3 * (240000 + 300) = 720900.
            int i = 3 * (800 * y + x);
            return screen[i] << 16 | screen[i + 1] << 8 | screen[i + 2];
        }

        static byte[] Run(string program, string arguments)
        {
            ProcessStartInfo start = new ProcessStartInfo(program, arguments) { RedirectStandardOutput = true };
            using (Process process = Process.Start(start))
            using (MemoryStream output = new MemoryStream())
            {
                // Standard output is drained before waiting for exit, so a full pipe cannot stall
                // the screenshot program.
                process.StandardOutput.BaseStream.CopyTo(output);
                process.WaitForExit();
                return output.ToArray();
            }
        }
    }
}
