/*
 * Test helpers: each test runs in a fresh copy of stubs/game as working directory, closes every
 * message box it reaches, and writes its packages with Globals.ExportString / ExportFile.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LegacyMissionImporter.Tests
{
    public abstract class GameFolder : IDisposable
    {
        readonly string oldDirectory = Environment.CurrentDirectory;
        protected readonly string Dir = Path.Combine(Path.GetTempPath(), "lmi-" + Guid.NewGuid().ToString("N"));

        protected GameFolder()
        {
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!Directory.Exists(Path.Combine(root, "stubs", "game")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            string stub = Path.Combine(root, "stubs", "game");
            foreach (string d in Directory.GetDirectories(stub, "*", SearchOption.AllDirectories))
                Directory.CreateDirectory(Dir + d.Substring(stub.Length));
            foreach (string f in Directory.GetFiles(stub, "*", SearchOption.AllDirectories))
                File.Copy(f, Dir + f.Substring(stub.Length));
            Environment.CurrentDirectory = Dir;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = oldDirectory;
            Directory.Delete(Dir, true);
        }

        /// <summary>Runs the action while a timer closes each message box and hands each file dialog to <paramref name="dialog"/>; returns how many boxes there were.</summary>
        protected static int CloseBoxes(Action action, Action<Form> dialog = null)
        {
            int boxes = 0;
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().ToArray())
                    if (f.GetType().Name == "MessageBoxForm") { boxes++; f.Close(); }
                    else if (dialog != null && f.GetType().Name == "DialogForm") dialog(f);
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return boxes;
        }

        /// <summary>Opens the window as Program does, checking how many message boxes it showed.</summary>
        protected static Form1 StartForm(int boxes = 0)
        {
            Form1 form = null;
            Assert.Equal(boxes, CloseBoxes(() => { form = new Form1(); form.Show(); }));
            return form;
        }

        protected static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        protected static string[] Slots(Form1 form)
        {
            return Find<ComboBox>(form, "cbMissionNumber").Items.Cast<object>().Select(o => o.ToString()).ToArray();
        }

        /// <summary>Writes a package as the editor does: eight strings, four blobs, then the objective strings.</summary>
        protected static string WritePackage(string name, string solFile, long cutTo = -1)
        {
            string path = Path.GetFullPath(Guid.NewGuid().ToString("N") + ".mission");
            using (BinaryWriter bw = new BinaryWriter(File.Create(path)))
            {
                foreach (string s in new[] { name, solFile, "2153", "stl07.tga", "4", "Pilot", "", "250" })
                    Globals.ExportString(bw, s);
                foreach (string blob in new[] { "rule stl07 STL07", "script Stl07", "sol stl07", "<o>STL07_obj1</o>" })
                    Globals.ExportFile(bw, new BinaryReader(new MemoryStream(Encoding.ASCII.GetBytes(blob))));
                bw.Write(2);
                foreach (string s in new[] { "STL07_obj1", "Rescue the crew.", "stl07_obj2", "Return <home>." })
                    Globals.ExportString(bw, s);
                if (cutTo >= 0)
                    bw.BaseStream.SetLength(cutTo);
            }
            return path;
        }
    }
}
