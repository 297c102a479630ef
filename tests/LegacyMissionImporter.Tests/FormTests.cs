/*
 * Drives the importer window end to end inside the copied game folder, finding controls by name
 * and closing each message box through CloseBoxes so that modal boxes cannot block a test. The
 * stub campaign already uses slots 12 and 13, so the slot list starts at 14 and moves on to 15
 * after one import. Each import test writes a package with WritePackage, puts its path in tbSource
 * and clicks btnGo. It then reads the game's files back to check the renamed copies and the
 * updated string, label and campaign tables.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace LegacyMissionImporter.Tests
{
    public class FormTests : GameFolder
    {
        [Fact]
        public void StartListsUnusedSlotsAndShowsNext()
        {
            using (Form1 form = StartForm())
            {
                Assert.True(form.Visible);
                string[] slots = Slots(form);
                // Range(14, 85) yields 14 through 98, because 12 and 13 are already taken and stay
                // hidden while cbUnused starts checked.
                Assert.Equal(Enumerable.Range(14, 85).Select(i => "" + i), slots);
                Assert.Equal("Next", Find<ComboBox>(form, "cbMissionNumber").Text);
            }
        }

        [Theory]
        [InlineData("LegacyMissionEditor", 1)]
        [InlineData("LegacyMissionImporter", 2)]
        public void RefusesToStartBesideEditorOrSecondImporter(string processName, int copies)
        {
            // Copies /bin/sleep under the given process name, so each started copy runs under that
            // name for 30 seconds; this needs a Unix host.
            string exe = Path.Combine(Dir, processName);
            File.Copy("/bin/sleep", exe);
            Process[] running = Enumerable.Range(0, copies).Select(i => Process.Start(exe, "30")).ToArray();
            try
            {
                // With an editor running, or with two processes named like the importer, the form
                // is expected to show exactly one message box and stay hidden.
                Assert.False(StartForm(1).Visible);
            }
            finally
            {
                // The sleepers are killed and waited for even when the assertion fails, so none
                // outlives the test.
                foreach (Process p in running) { p.Kill(); p.WaitForExit(); }
            }
        }

        [Fact]
        public void BrowseFillsFileFieldAndCancelEmptiesIt()
        {
            using (Form1 form = StartForm())
            {
                string package = WritePackage("Rescue", "stl07.sol");
                Button browse = Find<Button>(form, "btnBrowse");
                // The dialog keeps its last folder; a deleted one makes it hang under Mono.
                Environment.CurrentDirectory = Path.GetTempPath();
                CloseBoxes(browse.PerformClick, dlg =>
                {
                    Control[] all = dlg.Controls.Cast<Control>().ToArray();
                    // The file dialog's editable box is told apart from other combo boxes by its
                    // exact type and DropDown style; it takes the package path before Open is
                    // clicked.
                    all.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = package;
                    all.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                });
                Assert.Equal(package, Find<TextBox>(form, "tbSource").Text);

                // Cancelling the dialog clears the field rather than keeping the earlier path.
                CloseBoxes(browse.PerformClick, dlg => dlg.Controls.OfType<Button>().First(b => b.Text == "Cancel").PerformClick());
                Assert.Equal("", Find<TextBox>(form, "tbSource").Text);
            }
        }

        [Fact]
        public void UnusedSlotsOnlyTogglesHiddenSlots()
        {
            using (Form1 form = StartForm())
            {
                CheckBox unused = Find<CheckBox>(form, "cbUnused");
                unused.Checked = false;
                // Unchecking brings the used slots 12 and 13 back into the list, giving 12 through
                // 98.
                Assert.Equal(Enumerable.Range(12, 87).Select(i => "" + i), Slots(form));
                unused.Checked = true;
                Assert.Equal("14", Slots(form)[0]);
            }
        }

        [Fact]
        public void ImportIntoNextSlotWritesFilesAndTables()
        {
            using (Form1 form = StartForm())
            {
                Find<TextBox>(form, "tbSource").Text = WritePackage("Deep Space Rescue", "stl07.sol");
                File.WriteAllText("sol/temp.bin", new string('x', 100)); // left by an earlier failed run
                // The whole import shows exactly one message box, even with a stale sol/temp.bin
                // in the way.
                Assert.Equal(1, CloseBoxes(Find<Button>(form, "btnGo").PerformClick));

                // Both spellings in the rule blob, stl07 and STL07, become STL14, as does Stl07 in
                // the script, and each file takes the slot's name.
                Assert.Equal("rule STL14 STL14", File.ReadAllText("missions/stl14R.drl"));
                Assert.Equal("script STL14", File.ReadAllText("missions/stl14S.dsl"));
                Assert.Equal("sol STL14", File.ReadAllText("sol/stl14.sol"));
                Assert.Equal("<o>STL14_obj1</o>", File.ReadAllText("objectives/stl14_objectives.xml"));
                string strings = File.ReadAllText("Objectives_localized_Strings_EN.xml");
                // Only the STL07_obj1 id is renamed; stl07_obj2 keeps its id, and its angle
                // brackets are escaped.
                Assert.Contains("<Entry id=\"STL14_obj1\">Rescue the crew.</Entry>", strings);
                Assert.Contains("<Entry id=\"stl07_obj2\">Return &lt;home&gt;.</Entry>", strings);
                // The label gets a trailing space, the row's element name is the mission name
                // without spaces, and the image keeps its packaged name.
                Assert.Contains("<Entry id=\"mission_selectstl14.sol\">Deep Space Rescue </Entry>", File.ReadAllText("LabelMap_EN.xml"));
                Assert.Contains("\t<DeepSpaceRescue file=\"stl14.sol\" date=\"2153\" image=\"stl07.tga\" numShips=\"4\" hero=\"Pilot\" freeCPs=\"250\"/>",
                    File.ReadAllText("campaign/Legacy/LegacyMissions.xml"));
                Assert.Equal("15", Slots(form)[0]);
            }
        }

        [Fact]
        public void ImportIntoUsedSlotOverwritesItsRow()
        {
            using (Form1 form = StartForm())
            {
                Find<CheckBox>(form, "cbUnused").Checked = false;
                // Slot 13 is in the list only while cbUnused is off.
                Find<ComboBox>(form, "cbMissionNumber").SelectedItem = "13";
                Find<TextBox>(form, "tbSource").Text = WritePackage("Rescue", "stl07.sol");
                CloseBoxes(Find<Button>(form, "btnGo").PerformClick);

                string[] rows = File.ReadAllLines("campaign/Legacy/LegacyMissions.xml");
                // Still four lines (header, two rows, closing tag), so the slot 13 row is replaced
                // in place and no row is added.
                Assert.Equal(4, rows.Length);
                Assert.StartsWith("\t<Rescue file=\"stl13.sol\"", rows[2]);
                Assert.Contains("<Entry id=\"mission_selectstl13.sol\">Rescue </Entry>", File.ReadAllText("LabelMap_EN.xml"));
            }
        }

        [Fact]
        public void ImportErrorsWriteNothing()
        {
            using (Form1 form = StartForm())
            {
                Button go = Find<Button>(form, "btnGo");
                TextBox source = Find<TextBox>(form, "tbSource");

                // With tbSource empty, the click shows one message box.
                Assert.Equal(1, CloseBoxes(go.PerformClick));

                // Cutting at 60 bytes keeps exactly the first four strings, each an Int64 length
                // plus its characters: 14 + 17 + 12 + 17 = 60. Reading the fifth length then hits
                // end of stream, and the exception comes out of PerformClick uncaught.
                source.Text = WritePackage("Rescue", "stl07.sol", 60);
                Assert.Throws<EndOfStreamException>(() => CloseBoxes(go.PerformClick));

                // With the campaign table missing, the click shows one message box.
                File.Delete("campaign/Legacy/LegacyMissions.xml");
                Assert.Equal(1, CloseBoxes(go.PerformClick));

                // None of the three failed clicks left a mission file or a slot 14 label behind.
                Assert.Empty(Directory.GetFiles("missions", "stl*"));
                Assert.DoesNotContain("stl14", File.ReadAllText("LabelMap_EN.xml"));
            }
        }
    }
}
