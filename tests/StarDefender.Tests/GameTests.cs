/*
 * Plays whole game scenarios: placing buildings and linking power, refused placements, build mode,
 * mining, repair, cannon fire, the first wave, losing with a best score, and the sine table. Most
 * tests start a fresh form with the view at 0,0 and move the asteroids out of the way. They then
 * advance frames by hand and read the form's private fields by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace StarDefender.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Returns the building the taps just added, which is last in the list, after 200 frames.
        /// At one hit point a frame, that covers the 119 steps a 120-point building needs once the
        /// form lets it grow.
        /// </summary>
        static GameObject Built(DefenderForm form, string button, int x, int y)
        {
            Game.Build(form, button, x, y);
            var go = Game.Buildings(form).Last();
            Game.Frames(form, 200);
            return go;
        }

        static string LastMessage(DefenderForm form)
        {
            return Game.Get<string[]>(form, "messages")[0];
        }

        [Fact]
        public void BuildingsGoUpOnlyWithPowerAndRelaysPassItOn()
        {
            var form = Game.StartEasy();
            Game.ClearField();
            Game.Build(form, "laserCannonBtn", 220, 60);
            var laser = Game.Buildings(form)[0];
            // The laser's 90 minerals are taken as soon as it is placed, even though it cannot go
            // up yet.
            Assert.Equal(1910L, Game.Get<long>(form, "minerals"));
            Game.Frames(form, 50);
            // Without power the form keeps it at 1 hit point in the Initial state.
            Assert.Equal(GameObject.State.Initial, laser.GetState());
            Assert.Equal(1, laser.GetHitPoints());

            var solar = Built(form, "solarStationBtn", 60, 60);
            Assert.Equal(GameObject.State.Normal, solar.GetState());
            // Finished but unlinked, the laser uses no energy, so the total is the station's 150
            // alone.
            Assert.Equal(GameObject.State.Normal, laser.GetState());
            Assert.False(laser.connected);
            Assert.Equal(150L, Game.Get<long>(form, "energy"));

            Built(form, "energyRelayBtn", 150, 60);
            Assert.True(laser.connected);
            // The relay at 150,60 links the station to the laser, giving two connections; 150 less
            // 5 for the relay and 20 for the laser is 125.
            Assert.Equal(150L - 5 - 20, Game.Get<long>(form, "energy"));
            Assert.Equal(2, Game.Get<List<Connection>>(form, "connectionList").Count);
            Assert.Equal(2000L - 90 - 200 - 10, Game.Get<long>(form, "minerals"));

            // Two relays in reach of each other but of nothing powered get no power.
            var relay1 = Built(form, "energyRelayBtn", 30, 180);
            var relay2 = Built(form, "energyRelayBtn", 90, 180);
            Assert.False(relay1.connected || relay2.connected);
            Assert.Equal(150L - 5 - 20, Game.Get<long>(form, "energy"));
        }

        [Fact]
        public void BuildingIsRefusedOnAsteroidsBuildingsAndWithoutMinerals()
        {
            // On a 480x640 screen a station is larger than an asteroid: a tap on its centre encloses it.
            var form = Game.StartEasy(480, 640);
            // Puts one asteroid at 100,100, so the tap at 120,120 lands on it.
            Game.ClearField(100, 100);
            Game.Build(form, "solarStationBtn", 120, 120);
            Assert.Equal("Cannot put building on asteroid", LastMessage(form));
            // A refused first tap does not end the game.
            form.AdvanceFrame();
            Assert.Equal("Game", Game.Get<object>(form, "gameState").ToString());
            // Build mode stays on after a refusal: this tap places the station, and the next one
            // overlaps it.
            Game.Tap(form, 40, 40);
            Game.Tap(form, 50, 50);
            Assert.Equal("Cannot put on another building", LastMessage(form));
            Game.Tap(form, 40, 40);
            form.SetMinerals(100);
            // With 100 minerals, a 200-mineral station is refused and nothing is taken.
            Game.Tap(form, 40, 200);
            Assert.Equal("No minerals, build extractor", LastMessage(form));
            Assert.Single(Game.Buildings(form));
            Assert.Equal(100L, Game.Get<long>(form, "minerals"));
        }

        [Fact]
        public void ButtonSelectsAndCancelClearsTheBuildMode()
        {
            var form = Game.StartEasy();
            Game.ClearField();
            var laser = Game.Get<ButtonControl>(form, "laserCannonBtn").GetPos();
            Game.Tap(form, laser.X + 2, laser.Y + 2);
            Assert.Equal("Laser cannon selected", LastMessage(form));
            Assert.Equal("laserCannon", Game.Get<object>(form, "buildMode").ToString());
            var cancel = Game.Get<ButtonControl>(form, "cancelBtn").GetPos();
            Game.Tap(form, cancel.X + 2, cancel.Y + 2);
            Game.Tap(form, 60, 60);
            Assert.Empty(Game.Buildings(form));
        }

        [Fact]
        public void ExtractorDronesMineTheNearestAsteroid()
        {
            var form = Game.StartEasy();
            // The only reachable asteroid is put at 150,150, near the extractor at 100,110, so
            // both drones mine it.
            Game.ClearField(150, 150);
            var asteroid = Map.GetInstance().GetAsteroidList()[0];
            int stock = asteroid.GetMinerals();
            Built(form, "solarStationBtn", 60, 60);
            Built(form, "extractorBtn", 100, 110);
            Game.Frames(form, 200);
            Assert.True(asteroid.GetMinerals() < stock);
            // The asteroid must lose minerals in steps of 10, and loads brought home must lift the
            // stock above what was left after paying for the two buildings.
            Assert.Equal(0, (stock - asteroid.GetMinerals()) % 10);
            Assert.True(Game.Get<long>(form, "minerals") > 2000L - 200 - 40);
        }

        [Fact]
        public void RepairDronesMendADamagedBuildingForAMineralAStep()
        {
            var form = Game.StartEasy();
            Game.ClearField();
            var solar = Built(form, "solarStationBtn", 60, 60);
            Built(form, "repairBtn", 130, 60);
            // This takes 30 points, so at one mineral a point the repair costs 30.
            solar.hit_points -= 30;
            Game.Frames(form, 100);
            Assert.Equal(solar.GetMaxHitPoints(), solar.GetHitPoints());
            // Each drone's last call, on a whole building, still costs its mineral.
            Assert.InRange(Game.Get<long>(form, "minerals"), 2000L - 200 - 280 - 30 - 2, 2000L - 200 - 280 - 30);
        }

        [Fact]
        public void CannonShotHitsTheShipInRange()
        {
            var form = Game.StartEasy();
            Game.ClearField();
            Built(form, "solarStationBtn", 60, 60);
            // The ship at 140,120 lies within the laser's 100-per-scale range of the cannon at
            // 120,60.
            Built(form, "laserCannonBtn", 120, 60);
            // A burst ship ahead of it in the list is removed while the shot flies.
            var gone = new AttackerObject { remove = 1 };
            gone.SetPos(2000, 2000);
            var ship = new AttackerObject();
            ship.SetPos(140, 120);
            Game.Get<List<AttackerObject>>(form, "attackerObjects").AddRange(new[] { gone, ship });
            // The loop stops at the first frame the ship loses hit points, so it measures a single
            // hit of the laser's 6 damage: 20 down to 14.
            for (int i = 0; i < 10 && ship.hit_points == 20; i++)
                form.AdvanceFrame();
            Assert.Equal(20 - 6, ship.hit_points);
        }

        [Fact]
        public void WaveComesOnceTheFirstBuildingStands()
        {
            var form = Game.StartEasy();
            Game.ClearField();
            var timer = Game.Get<Timer>(form, "wavesTimer");
            form.AdvanceFrame();
            Assert.False(timer.Enabled);
            Game.Build(form, "solarStationBtn", 60, 60);
            form.AdvanceFrame();
            // Placing a station, even before it is finished, starts the wave timer.
            Assert.True(timer.Enabled);
            Game.Call(form, "wavesTimerTick", timer, EventArgs.Empty);
            var ships = Game.Get<List<AttackerObject>>(form, "attackerObjects");
            Assert.InRange(ships.Count, 7, 10);
            Assert.All(ships, s => Assert.Equal(AttackerObject.Type.Scout, s.GetAttackerType()));
            Assert.StartsWith("Enemy ships detected: wave 1, ", LastMessage(form));
            var battleShip = new AttackerObject();
            battleShip.SetType(AttackerObject.Type.BattleShip);
            Assert.True(battleShip.width > ships[0].width && battleShip.height > ships[0].height);
        }

        [Fact]
        public void LastBuildingBurstsAndTheGameEndsWithItsBestScore()
        {
            var form = Game.Start();
            form.hardModeBtnClick(null, EventArgs.Empty);
            Map.GetInstance().SetVP(0, 0);
            Game.ClearField();
            var solar = Built(form, "solarStationBtn", 60, 60);
            Game.Call(form, "wavesTimerTick", Game.Get<Timer>(form, "wavesTimer"), EventArgs.Empty);
            Game.Get<List<AttackerObject>>(form, "attackerObjects").Clear();
            form.AdvanceFrame();
            var bullet = new AttackerBullet { px = 1000, py = 1000, dest_x = 1000, dest_y = 1000 };
            Game.Get<List<AttackerBullet>>(form, "attackerBullets").Add(bullet);
            // At 0 hit points, the next frame kills the station, bursting it into 5 to 14
            // particles.
            solar.hit_points = 0;
            form.AdvanceFrame();
            Assert.Equal(GameObject.State.DyingState, solar.GetState());
            var burst = solar.exploding_points;
            Assert.InRange(burst.Length, 5, 14);
            form.AdvanceFrame();
            // The same array shows that the burst was not made again on a later frame.
            Assert.Same(burst, solar.exploding_points);
            // The particles last width/2 + 1 frames. After that the station is removed, the game
            // is lost, and the end dialog opens and is closed.
            Game.Frames(form, 20);

            Assert.Equal(1, form.GetLost());
            Assert.Contains(Game.Closed, f => f is EndGameDlg);
            Assert.Equal("MainMenu", Game.Get<object>(form, "gameState").ToString());
            new BestScoreForm();
            // The hard best read back is 10, and 9 does not beat it, so SaveScores returns 0 and
            // writes nothing.
            Assert.Equal(10, BestScoreManager.GetInstance().GetHardScore());
            Assert.Equal(0, BestScoreManager.GetInstance().SaveScores(3, 9));
        }

        [Fact]
        public void SinCosTableFoldsAnyAngle()
        {
            // The constructor also makes this table the shared instance that GetInstance returns.
            var table = new SinCosTable();
            // -90 folds to 270, and 450 folds to 90.
            Assert.Equal(-1.0, table.Sin(-90), 6);
            Assert.Equal(table.Cos(90), table.Cos(450), 6);
            Assert.Equal(1.0, table.Cos(0), 6);
        }
    }
}
