using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace StarDefender.Tests
{
    /// <summary>
    /// Drives the game as a player does: the form is built and shown as Program.Main shows it, its
    /// dialogs are closed as they open, and taps reach OnMouseDown/OnMouseUp.
    /// </summary>
    static class Game
    {
        public static List<Form> Closed = new List<Form>();
        public static Action<Form> OnDialog;
        static Timer closer;

        public static T Get<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Shows a new game form at a phone's maximized size and runs frames until the demo's About
        /// dialog has come and gone; the frame timer is then stopped, so a test advances frames itself.
        /// </summary>
        public static DefenderForm Start(int width = 240, int height = 320)
        {
            Closed.Clear();
            OnDialog = null;
            if (closer != null) closer.Dispose();
            closer = new Timer { Interval = 30 };
            closer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !(f is DefenderForm)).ToList())
                {
                    Closed.Add(f);
                    if (OnDialog != null) OnDialog(f);
                    f.Close();
                }
            };
            closer.Start();
            var form = new DefenderForm();
            form.Show();
            form.Size = new Size(width, height);
            var until = DateTime.Now.AddSeconds(10);
            while (!Closed.Any(f => f is AboutForm) && DateTime.Now < until)
                Application.DoEvents();
            Get<Timer>(form, "frameTimer").Enabled = false;
            return form;
        }

        public static DefenderForm StartEasy(int width = 240, int height = 320)
        {
            var form = Start(width, height);
            form.easyModeBtnClick(null, EventArgs.Empty);
            Map.GetInstance().SetVP(0, 0);
            return form;
        }

        public static void Tap(DefenderForm form, int x, int y)
        {
            Call(form, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            Call(form, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
        }

        /// <summary>
        /// Taps the named build button, then the map at x, y (the view is at 0, 0).
        /// </summary>
        public static void Build(DefenderForm form, string button, int x, int y)
        {
            Point p = Get<ButtonControl>(form, button).GetPos();
            Tap(form, p.X + 2, p.Y + 2);
            Tap(form, x, y);
        }

        /// <summary>
        /// Moves every asteroid to the far corner of the map, and the first to x, y if given.
        /// </summary>
        public static void ClearField(int x = -1, int y = -1)
        {
            var list = Map.GetInstance().GetAsteroidList();
            foreach (var a in list)
                a.SetLocation(Map.GetInstance().GetWidth() - 50, Map.GetInstance().GetHeight() - 50);
            if (x >= 0)
                list[0].SetLocation(x, y);
        }

        public static List<GameObject> Buildings(DefenderForm form)
        {
            return Get<List<GameObject>>(form, "gameObjects");
        }

        public static void Frames(DefenderForm form, int n)
        {
            for (int i = 0; i < n; i++)
                form.AdvanceFrame();
        }
    }
}
