/*
 * Checks the start and menu side of the game: the main menu after the demo's About dialog, the
 * trial minute timer, starting an easy game, panning and the minimap, leaving to the menu and
 * closing, the help dialog's pause, and the sound setting kept across starts. Handlers are called
 * by name on the live form.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;

namespace StarDefender.Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartsInTheMainMenuAfterTheDemoAboutDialog()
        {
            var form = Game.Start();
            Assert.Contains(Game.Closed, f => f is AboutForm);
            Assert.Equal("MainMenu", Game.Get<object>(form, "gameState").ToString());
            var buttons = new[] { "easyModeBtn", "mediumModeBtn", "hardModeBtn", "bestScoresBtn" }.Select(n => Game.Get<gButton>(form, n)).ToList();
            Assert.All(buttons, b => Assert.True(b.Visible));
            // Four distinct Top values mean each button sits on its own row.
            Assert.Equal(4, buttons.Select(b => b.Top).Distinct().Count());
            // With no game under way, there is nothing to continue.
            Assert.False(Game.Get<gButton>(form, "continueGameBtn").Visible);
        }

        [Fact]
        public void TrialMinuteTickLowersTheMinutesLeft()
        {
            var form = Game.Start();
            var manager = form.GetExpirationManager();
            int before = manager.CheckExpirationTime();
            // Calling the tick by hand counts one minute off, as the timer would.
            manager.expTimer_Tick(Game.Get<Timer>(manager, "expTimer"), EventArgs.Empty);
            Assert.Equal(before - 1, manager.CheckExpirationTime());
        }

        [Fact]
        public void EasyStartsAGameWithAsteroidsAndMinerals()
        {
            var form = Game.Start();
            form.easyModeBtnClick(null, EventArgs.Empty);
            Assert.Equal("Game", Game.Get<object>(form, "gameState").ToString());
            var start = Map.GetInstance().GetAsteroidList()[0];
            // The first asteroid, turned into screen coordinates by subtracting the view's corner,
            // lies on screen, so the game opens with it in view.
            Assert.True(form.ClientRectangle.Contains(start.GetPX() - Map.GetInstance().GetVPX(), start.GetPY() - Map.GetInstance().GetVPY()));
            Assert.True(Map.GetInstance().GetAsteroidList().Count >= 36);
            Assert.Equal(2000L, Game.Get<long>(form, "minerals"));
            foreach (var b in new[] { "solarStationBtn", "energyRelayBtn", "extractorBtn", "repairBtn" }.Select(n => Game.Get<ButtonControl>(form, n)))
                Assert.True(form.ClientRectangle.Contains(new Rectangle(b.GetPos(), b.GetSize())));
        }

        [Fact]
        public void DragPansTheViewAndTheMinimapMovesIt()
        {
            var form = Game.StartEasy();
            Map.GetInstance().SetVP(300, 300);
            Game.Call(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 100, 100, 0));
            Game.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 1, 90, 80, 0));
            // Dragging the finger by -10,-20 moves the view by +20,+40, twice the distance and the
            // opposite way: 300,300 becomes 320,340.
            Assert.Equal(new Point(320, 340), new Point(Map.GetInstance().GetVPX(), Map.GetInstance().GetVPY()));
            Game.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 10, 10, 0));
            // A move with no button down does not pan.
            Assert.Equal(new Point(320, 340), new Point(Map.GetInstance().GetVPX(), Map.GetInstance().GetVPY()));

            int mmW = Map.GetInstance().GetMinimapW(), mmH = Map.GetInstance().GetMinimapH();
            // A buttonless move over the middle of the minimap, set 5 pixels in from the
            // bottom-left corner, places the view's corner within one screen of the map's centre.
            Game.Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 5 + mmW / 2, form.ClientSize.Height - 5 - mmH / 2, 0));
            Assert.InRange(Map.GetInstance().GetVPX(), Map.GetInstance().GetWidth() / 2 - form.ClientSize.Width, Map.GetInstance().GetWidth() / 2);
            Assert.InRange(Map.GetInstance().GetVPY(), Map.GetInstance().GetHeight() / 2 - form.ClientSize.Height, Map.GetInstance().GetHeight() / 2);
        }

        [Fact]
        public void ExitToMenuShowsTheMenuAndExitCloses()
        {
            var form = Game.StartEasy();
            Game.Call(form, "menuExitToMenu_Click", null, EventArgs.Empty);
            Assert.Equal("MainMenu", Game.Get<object>(form, "gameState").ToString());
            Assert.True(Game.Get<gButton>(form, "easyModeBtn").Visible);
            Game.Call(form, "menuExit_Click", null, EventArgs.Empty);
            // Exit closes the form itself, leaving it disposed.
            Assert.True(form.IsDisposed);
        }

        [Fact]
        public void HowToPlayPausesTheGameUntilClosed()
        {
            var form = Game.StartEasy();
            bool pausedWhileOpen = false;
            // The callback runs just before the closer shuts the dialog, so it sees the pause
            // while the dialog is open.
            Game.OnDialog = f => pausedWhileOpen = f is HowToPlay && Game.Get<bool>(form, "paused");
            Game.Call(form, "menuHowToPlay_Click", null, EventArgs.Empty);
            Assert.True(pausedWhileOpen);
            // The handler returns only after the dialog has closed, and by then the game is
            // unpaused.
            Assert.False(Game.Get<bool>(form, "paused"));
        }

        [Fact]
        public void SoundChoiceTogglesAndLastsIntoTheNextStart()
        {
            var form = Game.Start();
            var item = Game.Get<MenuItem>(form, "menuSoundEnable");
            Assert.True(item.Checked);
            Game.Call(form, "menuSoundEnable_Click", null, EventArgs.Empty);
            Assert.False(item.Checked);
            Assert.False(PlayModule.GetInstance().IsSoundEnabled());

            // A new start reads the choice back, so the item is still unchecked.
            form = Game.Start();
            item = Game.Get<MenuItem>(form, "menuSoundEnable");
            Assert.False(item.Checked);
            // Turning sound back on leaves it enabled for the starts that follow.
            Game.Call(form, "menuSoundEnable_Click", null, EventArgs.Empty);
            Assert.True(item.Checked);
            Assert.True(PlayModule.GetInstance().IsSoundEnabled());
            form.easyModeBtnClick(null, EventArgs.Empty);
        }
    }
}
