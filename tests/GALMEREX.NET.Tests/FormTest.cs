using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GALMEREX.NET.Tests
{
    /// <summary>
    /// Starts the program's form on a monitors file of the stand-in (stubs/), and works it as a
    /// user does: clicks, slider releases and answers to message boxes.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        public static readonly string Stubs = FindStubs();

        protected GALMEREXForm Form;

        static string FindStubs()
        {
            DirectoryInfo Dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!Directory.Exists(Path.Combine(Dir.FullName, "stubs")))
                Dir = Dir.Parent;
            return Path.Combine(Dir.FullName, "stubs");
        }

        /// <summary>
        /// Points the stand-in at a fresh copy of the monitors, so each test starts from the
        /// file's values.
        /// </summary>
        public static void UseMonitors(string Monitors = null)
        {
            string FileName = Path.GetTempFileName();
            File.WriteAllText(FileName, Monitors ?? Sample());
            Environment.SetEnvironmentVariable("GALMEREX_MONITORS", FileName);
        }

        public static string Sample(string Name = "monitors.txt")
        {
            return File.ReadAllText(Path.Combine(Stubs, Name));
        }

        protected void Start(string Monitors = null)
        {
            UseMonitors(Monitors);
            Form = new GALMEREXForm();
            Form.Show();
            Application.DoEvents();
        }

        public void Dispose()
        {
            if ((Form != null) && !Form.IsDisposed)
                Form.Close();
        }

        protected WinMonitors.PhysicalMonitor Monitor(int Index)
        {
            return Form.TheData.ListOfPhysicalMonitors[Index];
        }

        protected static T Field<T>(object Owner, string Name)
        {
            for (Type Type = Owner.GetType(); Type != null; Type = Type.BaseType)
            {
                FieldInfo Info = Type.GetField(Name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (Info != null)
                    return (T)Info.GetValue(Owner);
            }
            throw new MissingFieldException(Owner.GetType().Name, Name);
        }

        protected T Part<T>(string Name)
        {
            return Field<T>(Form, Name);
        }

        protected static IEnumerable<Control> All(Control Root)
        {
            foreach (Control Child in Root.Controls)
            {
                yield return Child;
                foreach (Control Grandchild in All(Child))
                    yield return Grandchild;
            }
        }

        /// <summary>
        /// All the text under Root, one control a line.
        /// </summary>
        protected static string Texts(Control Root)
        {
            return string.Join("\n", All(Root).Select(C => C.Text));
        }

        protected static T Find<T>(Control Root, string Text, bool ByName = false) where T : Control
        {
            return All(Root).OfType<T>().First(C => (ByName ? C.Name : C.Text.Replace("&", "")) == Text);
        }

        protected static void Click(Control Target)
        {
            Raise(Target, "OnClick", EventArgs.Empty);
            Application.DoEvents();
        }

        /// <summary>
        /// Moves a slider and lets it go, which is when the panels write.
        /// </summary>
        protected static void Slide(TransparentTrackBar Track, int Value)
        {
            Track.Value = Value;
            Raise(Track, "OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Application.DoEvents();
        }

        static void Raise(Control Target, string Method, EventArgs Args)
        {
            typeof(Control).GetMethod(Method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Target, new object[] { Args });
        }

        /// <summary>
        /// Clicks Button on the next message box with this caption, from a timer that runs in the
        /// message box's own loop.
        /// </summary>
        protected static void Answer(string Caption, string Button)
        {
            Timer Timer = new Timer { Interval = 100 };
            Timer.Tick += delegate
            {
                foreach (System.Windows.Forms.Form Box in Application.OpenForms)
                    if (Box.Text == Caption)
                    {
                        Timer.Dispose();
                        Find<Button>(Box, Button).PerformClick();
                        return;
                    }
            };
            Timer.Start();
        }

        /// <summary>
        /// The value the monitor itself holds for Code.
        /// </summary>
        protected static int Read(WinMonitors.PhysicalMonitor M, GALMEREXData.VCPCodes Code)
        {
            int Type = 0, Value = -1, Max = -1;
            WinMonitors.GetVCPFeatureAndVCPFeatureReply(M.hPhysicalMonitor, (byte)Code, ref Type, ref Value, ref Max);
            return Value;
        }

        protected static void WaitFor(Func<bool> Condition, int Seconds)
        {
            DateTime End = DateTime.Now.AddSeconds(Seconds);
            while (!Condition() && DateTime.Now < End)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(50);
            }
            Assert.True(Condition());
        }
    }
}
