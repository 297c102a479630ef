/*
 * Imports a packaged mission into a chosen campaign slot numbered 12 to 98. The package holds
 * eight length-prefixed strings, four length-prefixed file blobs and then a counted list of string
 * pairs. btnGo_Click unpacks the blobs to temporary files and rewrites the old stlNN tag to the
 * new number. It then copies the files into the missions, sol and objectives folders, merges the
 * renumbered objective strings, and updates or adds the campaign row and its label before saving
 * all three tables. FillCombo lists the slots whose SOL file is not already in the campaign table.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Diagnostics;

namespace LegacyMissionImporter
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// When true, FillCombo lists only slots that no campaign row uses; it follows the "Unused
        /// slots only" checkbox.
        /// </summary>
        bool bunusedOnly = true;
        public Form1()
        {
            InitializeComponent();
            // Labels are loaded before Missions.Load, because Load reads mission names from
            // LabelsEN.
            Globals.StringsEN = new LocalizedStrings();
            Globals.StringsEN.Load("Objectives_localized_Strings_EN.xml");
            Globals.LabelsEN = new LocalizedStrings();
            Globals.LabelsEN.Load("LabelMap_EN.xml");
            Missions.Load();
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.InitialDirectory = "";
            dlg.Title = "Choose an mission file";
            dlg.Filter = "Mission files (*.mission)|*.mission";
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialog() == DialogResult.OK)
            {
                tbSource.Text = dlg.FileName;
            }
            else
                tbSource.Text = "";
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // The editor's process name is checked so the importer does not run while the editor
            // is open.
            if (Process.GetProcessesByName("LegacyMissionEditor").Length > 0)
            {
                MessageBox.Show("You must close the editor before running the importer.");
                Close();
            }
            // The running importer counts itself, so more than one process means another copy is
            // already running.
            if(Process.GetProcessesByName("LegacyMissionImporter").Length > 1)
            {
                MessageBox.Show("The Legacy Mission Importer is already running.");
                Close();
            }

            FillCombo();

        }
        public void FillCombo()
        {
            cbMissionNumber.Items.Clear();
            string[] vFiles = Directory.GetFiles("missions");

            // Candidate slots run from 12 to 98. They are always two digits, which matches the
            // two-character number that btnGo_Click cuts from the package's file name.
            for (int i = 12; i < 99; i++)
            {
                // FindMission with baseNameOnly compares "stl"+i+".sol" to each row's SOL file,
                // ignoring case. For example, slot 15 is hidden if any row has "STL15.sol".
                if(!bunusedOnly
                    ||(Missions.FindMission("stl"+i,true)==-1))
                    cbMissionNumber.Items.Add("" + i);
            }
            // No item is selected and the box shows "Next". btnGo_Click then takes the first
            // listed slot.
            cbMissionNumber.SelectedIndex = -1;
            cbMissionNumber.Text = "Next";
        }

        /// <summary>
        /// Same byte-level, first-letter-insensitive replace as Globals.BinarySearchReplace. The
        /// difference is that a failed read returns quietly and leaves the file as it was.
        /// </summary>
        public static void BinarySearchReplace(string file, string search, string replace)
        {
            System.IO.BinaryReader br = null;
            System.IO.BinaryWriter bw = null;
            try
            {
                System.IO.FileInfo fi = new FileInfo(file);
                long length = fi.Length;
                byte[] bytes = new byte[length];
                byte[] b2 = new byte[length * 2];
                System.IO.FileStream fs;
                fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                try
                {
                    br = new System.IO.BinaryReader(fs);
                    br.Read(bytes, 0, (int)length);
                    br.Close();
                }
                catch (Exception)
                {
                    return;
                }
                fs = null;

                int bytes_written = 0;
                for (int j = 0; j < length; j++)
                {
                    int i;
                    for (i = 0; i < search.Length; i++)
                    {
                        if (j + i >= length)
                            break;
                        if (bytes[j + i] != (byte)search[i]
                            && (bytes[j + i] != (byte)(search[i] - 97 + 65)))
                            break;
                    }
                    if (i == search.Length)
                    {
                        for (i = 0; i < replace.Length; i++)
                            b2[bytes_written++] = (byte)replace[i];
                        j += search.Length - 1;
                    }
                    else
                        b2[bytes_written++] = bytes[j];
                }
                // The scratch file sol/temp.bin is created, copied over the target and deleted, so
                // the sol folder must exist in the working directory.
                bw = new System.IO.BinaryWriter(new System.IO.FileStream("sol/temp.bin", System.IO.FileMode.Create));
                bw.Write(b2, 0, bytes_written);
                bw.Close();

                if (File.Exists(file))
                   File.Delete(file);
                File.Copy("sol/temp.bin", file);
                File.Delete("sol/temp.bin");
            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }
            finally
            {
                // Cleanup
                if (br != null)
                    br.Close();
                if (bw != null)
                    bw.Close();
            }
        }

        private string ImportString(System.IO.BinaryReader br)
        {
            string s = "";
            Int64 length = br.ReadInt64();
            // A count larger than the bytes left in the stream ends the read with
            // EndOfStreamException rather than allocating from a damaged length.
            if (length > br.BaseStream.Length - br.BaseStream.Position)
                throw new EndOfStreamException();
            if (length > 0)
            {
                // The count is in characters, so ReadChars reads as many bytes as the reader's
                // encoding needs for that many characters.
                char[] vc = br.ReadChars((int)length);
                s = new string(vc);
            }
            return s;
        }

        private void ImportFile(System.IO.BinaryReader br, string name)
        {
            Int64 length = br.ReadInt64();
            if (length > br.BaseStream.Length - br.BaseStream.Position)
                throw new EndOfStreamException();

            if (length > 0)
            {
                // OpenOrCreate does not truncate. This is why btnGo_Click deletes the temp files
                // first, so no old tail survives a shorter blob. A zero length creates no file at
                // all.
                System.IO.FileStream fs = new System.IO.FileStream(name, System.IO.FileMode.OpenOrCreate);
                System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);

                for (int i=0;i<length; i++)
                    bw.Write(br.ReadByte());
                bw.Close();
            }
        }


        private void btnGo_Click(object sender, EventArgs e)
        {
            // All three tables are reloaded from disk, so the import starts from the saved files
            // and not from earlier in-memory changes.
            Globals.StringsEN = new LocalizedStrings();
            Globals.StringsEN.Load("Objectives_localized_Strings_EN.xml");
            Globals.LabelsEN = new LocalizedStrings();
            Globals.LabelsEN.Load("LabelMap_EN.xml");

            int missionNum=0;
            if (!Missions.Load())
            {
                MessageBox.Show("Can't load campaign file.");
                return;
            }

            int i;
            string file = tbSource.Text;
            FileStream fs = null;
            try
            {
                // The read-only attribute is cleared because FileMode.Open with default access
                // asks for read and write.
                File.SetAttributes(file, FileAttributes.Normal);
                fs = new FileStream(file, FileMode.Open);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            if (fs == null)
                return;
            BinaryReader br = new BinaryReader(fs);
            // The eight header strings must be read in this order; each read moves the stream to
            // the next field.
            string missionName = ImportString(br);
            string missionFileName = ImportString(br);
            string date = ImportString(br);
            string image = ImportString(br);
            string numShips  = ImportString(br);
            string hero = ImportString(br);
            string skipPoints  = ImportString(br);
            string freeCPs = ImportString(br);

            // Characters 3 and 4 of the package's file name give the old number. For example,
            // "stl07.sol" gives "07", so every "stl07" is later rewritten to "STL15" when slot 15
            // is chosen.
            string oldN = missionFileName.Substring(3,2);
            missionNum = int.Parse(oldN);
            for(i=0;i<cbMissionNumber.Items.Count; i++)
            {
                // If no slot was picked, the first listed slot is used; the combo must not be
                // empty at this point.
                if(cbMissionNumber.SelectedIndex == -1)
                    cbMissionNumber.SelectedIndex = 0;
            }
            string newMissionFileName = cbMissionNumber.SelectedItem.ToString();

            int newN = int.Parse(newMissionFileName);

            // Leftover temp files are removed because ImportFile opens without truncating.
            if(File.Exists("temp.drl"))
                File.Delete("temp.drl");
            if(File.Exists("temp.dsl"))
                File.Delete("temp.dsl");
            if(File.Exists("temp.sol"))
                File.Delete("temp.sol");
            if (File.Exists("temp_objectives.xml"))
                File.Delete("temp_objectives.xml");


            // The four blobs follow the header in a fixed order: rule, script, SOL, objectives.
            ImportFile(br,"temp.drl");
            ImportFile(br,"temp.dsl");
            ImportFile(br,"temp.sol");
            ImportFile(br,"temp_objectives.xml");


            BinarySearchReplace("temp.drl", "stl"+oldN, "STL" + newMissionFileName);
            BinarySearchReplace("temp.dsl", "stl" + oldN, "STL" + newMissionFileName);
            BinarySearchReplace("temp.sol", "stl" + oldN, "STL" + newMissionFileName);
            BinarySearchReplace("temp_objectives.xml", "stl" + oldN, "STL" + newMissionFileName);

            string fileName = "missions/stl"+ newMissionFileName + "R.drl";
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Copy("temp.drl", fileName );

            fileName = "missions/stl" + newMissionFileName + "S.dsl";
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Copy("temp.dsl",fileName);

            fileName = "sol/stl" + newMissionFileName + ".sol";
            if (File.Exists(fileName))
                File.Delete(fileName);
            // The SOL copy is guarded because ImportFile creates no temp.sol when that blob is
            // empty.
            if (File.Exists("temp.sol"))
                File.Copy("temp.sol",fileName);

            fileName = "objectives/stl" + newMissionFileName + "_objectives.xml";
            if (File.Exists(fileName))
                File.Delete(fileName);
            File.Copy("temp_objectives.xml", fileName);


            File.Delete("temp.drl");
            File.Delete("temp.dsl");
            File.Delete("temp_objectives.xml");




            // After the blobs comes an Int32 count of ID and text pairs. These are the mission's
            // objective strings.
            Int32 count = br.ReadInt32();


            for (i = 0; i < count; i++)
            {
                string id = ImportString(br);
                // Unlike the file rewrite, this match is case-sensitive, so only IDs that contain
                // the uppercase "STL" tag are renumbered.
                string newId = id.Replace("STL" + oldN, "STL" + newMissionFileName);
                string text = ImportString(br);
                Globals.StringsEN.Set(newId, text);
            }

            // If the slot is already in the campaign (possible when unused-only is off), that row
            // is overwritten; otherwise a new row is appended.
            int index = Missions.FindMission("stl"+newMissionFileName,true);
            System.Data.DataRow row;
            if (index > -1)
                row = Missions.table.Rows[index];
            else
            {
                row = Missions.table.NewRow();
                Missions.table.Rows.Add(row);
            }
            row["Mission Name"] = missionName;
            row["SOL File"] = "stl"+newMissionFileName+".sol";
            row["Rule File"] = "stl" + newMissionFileName + "R.drl";
            row["Script File"] = "stl" + newMissionFileName + "S.dsl";
            row["Date"] = date;
            row["Image"] = image;
            row["Num Ships"] = numShips;
            row["Hero"] = hero;
            row["Skip Points"] = skipPoints;
            row["Free CPs"] = freeCPs;

            // The campaign file is written before the label is set. Save only reads the row
            // values, so this order does not affect its output.
            Missions.Save();

            // A trailing space is appended to the label text; Missions.Load strips one trailing
            // space when it reads the name back.
            Globals.LabelsEN.Set("mission_select" + row["SOL File"].ToString(), missionName + " ");
            br.Close();

            Globals.StringsEN.Save();
            Globals.LabelsEN.Save();
            MessageBox.Show("Mission \"" + missionName + "\" has been imported as STL" + newMissionFileName + ".");
            // The list is rebuilt so the slot just filled drops out when unused-only is on.
            FillCombo();

        }

        private void cbUnused_CheckedChanged(object sender, EventArgs e)
        {
            // Each toggle rebuilds the slot list, which clears any selection.
            bunusedOnly = cbUnused.Checked;
            FillCombo();
        }



    }
}
