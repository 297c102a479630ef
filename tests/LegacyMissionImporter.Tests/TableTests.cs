/*
 * Exercises the string table, the campaign table and the file helpers directly, without the
 * window. LocalizedStrings and Globals are called as usual, while the internal Missions class is
 * reached through reflection on its public static members and its table field. Every test that
 * calls Missions.Load first loads Globals.LabelsEN from the label map. Each test checks how many
 * message boxes appeared, since failures are reported that way.
 */
using System;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace LegacyMissionImporter.Tests
{
    // The tables and helpers show a message box when they fail, so each test counts them.
    public class TableTests : GameFolder
    {
        // Missions is internal to the program, so its static members are reached by reflection.
        static readonly Type Missions = typeof(Form1).Assembly.GetType("LegacyMissionImporter.Missions");

        static object CallMissions(string method, params object[] args)
        {
            // GetMethod without binding flags finds only public members, and Invoke with a null
            // target needs a static one; an exception thrown inside arrives wrapped in
            // TargetInvocationException.
            return Missions.GetMethod(method).Invoke(null, args);
        }

        [Fact]
        public void StringTableSetGetAndSave()
        {
            Assert.Equal(0, CloseBoxes(() =>
            {
                LocalizedStrings strings = new LocalizedStrings();
                strings.Load("Objectives_localized_Strings_EN.xml");
                strings.Set("stl12_OBJ1", "Reach <the> \"outpost\" & wait, café.");
                strings.Set("STL20_obj1", "New");
                // Set stores stl12_OBJ1 under STL12_obj1, with the prefix upper case and the
                // suffix lower case, so Get with the original spelling returns null.
                Assert.Null(strings.Get("stl12_OBJ1"));
                Assert.Equal("New", strings.Get("STL20_obj1"));
                strings.Save();

                // No file with the extra x is left once Save succeeds.
                Assert.False(File.Exists("Objectives_localized_Strings_EN.xmlx"));
                string[] lines = File.ReadAllLines("Objectives_localized_Strings_EN.xml", Encoding.GetEncoding(1252));
                // The file is written as Windows-1252: angle brackets, quotes and ampersand are
                // escaped while é stays a single character.
                Assert.Equal("\t<Entry id=\"STL12_obj1\">Reach &lt;the&gt; &quot;outpost&quot; &amp; wait, café.</Entry>", lines[2]);
                Assert.Equal("\t<Entry id=\"STL20_obj1\">New</Entry>", lines[4]);
                // After reloading, the normalised key returns the text unescaped.
                strings.Load(null);
                Assert.Equal("Reach <the> \"outpost\" & wait, café.", strings.Get("STL12_obj1"));
            }));
        }

        [Fact]
        public void FailedCopyKeepsTheTempFile()
        {
            Globals.LabelsEN = new LocalizedStrings();
            Globals.LabelsEN.Load("LabelMap_EN.xml");
            CallMissions("Load");
            // A folder in place of each file, already holding the temp file's name, makes the copy fail.
            foreach (string file in new[] { "LabelMap_EN.xml", "campaign/Legacy/LegacyMissions.xml" })
            {
                File.Delete(file);
                Directory.CreateDirectory(file);
                File.WriteAllText(file + "/" + Path.GetFileName(file) + "x", "");
            }
            // Each failed Save shows one box and leaves its temp file beside the folder, still
            // holding the data meant for the file.
            Assert.Equal(2, CloseBoxes(() => { Globals.LabelsEN.Save(); CallMissions("Save"); }));

            Assert.Contains("Border Watch", File.ReadAllText("LabelMap_EN.xmlx"));
            Assert.Contains("BorderWatch", File.ReadAllText("campaign/Legacy/LegacyMissions.xmlx"));
        }

        [Fact]
        public void CampaignTableLoadFindAndSave()
        {
            Assert.Equal(0, CloseBoxes(() =>
            {
                Globals.LabelsEN = new LocalizedStrings();
                Globals.LabelsEN.Load("LabelMap_EN.xml");
                // Load returns true; the stub holds two rows, and Mission Name is the spaced label
                // text, not the row's element name.
                Assert.True((bool)CallMissions("Load"));
                DataTable table = (DataTable)Missions.GetField("table").GetValue(null);
                Assert.Equal(2, table.Rows.Count);
                Assert.Equal("First Patrol", table.Rows[0]["Mission Name"]);
                // With true, the match is on the mission file, ignoring case and the extension
                // (stl12 finds STL12.sol); with false, it is on the mission name, also ignoring
                // case.
                Assert.Equal(0, CallMissions("FindMission", "stl12", true));
                Assert.Equal(-1, CallMissions("FindMission", "border watch", true));
                Assert.Equal(1, CallMissions("FindMission", "border watch", false));

                // An emptied Skip Points cell leaves no attribute for it in the saved row, and the
                // date is escaped; the first row keeps its file name's case.
                table.Rows[1]["Skip Points"] = "";
                table.Rows[1]["Date"] = "<2152>";
                CallMissions("Save");
                Assert.Equal(new[] {
                    "<ShellSettings sequence=\"false\" name=\"LegacyMissions\">",
                    "\t<FirstPatrol file=\"STL12.sol\" date=\"2151\" image=\"stl12.tga\" numShips=\"2\" hero=\"Captain\"/>",
                    "\t<BorderWatch file=\"stl13.sol\" date=\"&lt;2152&gt;\" image=\"stl13.tga\" numShips=\"3\" freeCPs=\"500\"/>",
                    "</ShellSettings>" }, File.ReadAllLines("campaign/Legacy/LegacyMissions.xml"));
                Assert.False(File.Exists("campaign/Legacy/LegacyMissions.xmlx"));
            }));
        }

        [Fact]
        public void FileHelpersReplaceAndExport()
        {
            Assert.Equal(0, CloseBoxes(() =>
            {
                // Only spaces are removed; the tab survives.
                Assert.Equal("First\tContact", Globals.RemoveSpaces(" First \tCon tact"));

                File.WriteAllText("a.txt", "stl07 STL07\r\nstl07");
                Globals.SearchReplace("a.txt", "stl07", "stl15");
                // Replacement is case-sensitive, so STL07 stays, and every line is written back
                // with Environment.NewLine, the last one included; no temp.txt remains.
                Assert.Equal("stl15 STL07" + Environment.NewLine + "stl15" + Environment.NewLine, File.ReadAllText("a.txt"));
                Assert.False(File.Exists("temp.txt"));

                File.WriteAllText("sol/temp.bin", new string('x', 100)); // left by an earlier failed run
                File.WriteAllBytes("b.bin", new byte[] { 0, (byte)'S', (byte)'t', (byte)'l', (byte)'7', 1, (byte)'s', (byte)'t', (byte)'l', (byte)'7' });
                Globals.BinarySearchReplace("b.bin", "stl7", "STL15");
                // Binary replacement ignores case, so both Stl7 and stl7 match; the text grows
                // from four to five bytes, the surrounding bytes are kept, and a stale
                // sol/temp.bin is removed.
                Assert.Equal("\0STL15\u0001STL15", Encoding.ASCII.GetString(File.ReadAllBytes("b.bin")));
                Assert.False(File.Exists("sol/temp.bin"));

                MemoryStream package = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(package);
                // Both exports write an Int64 length first, then the characters or raw bytes,
                // which is how the reads below take them apart.
                Globals.ExportString(bw, "Rescue");
                Globals.ExportFile(bw, new BinaryReader(new MemoryStream(new byte[] { 7, 0, 9 })));
                BinaryReader br = new BinaryReader(new MemoryStream(package.ToArray()));
                Assert.Equal("Rescue", new string(br.ReadChars((int)br.ReadInt64())));
                Assert.Equal(new byte[] { 7, 0, 9 }, br.ReadBytes((int)br.ReadInt64()));
            }));
        }
    }
}
