/*
 * Holds the campaign mission list as a DataTable, read from and written to
 * campaign/Legacy/LegacyMissions.xml. Load turns each named XML node except the ShellSettings root
 * into a row, taking the display name from the label table when one exists. FindMission looks up a
 * row by SOL file name, and optionally by mission name. Save writes the table back as one element
 * per mission through a temporary file.
 */
using System;
using System.Xml;
using System.IO;
using System.Data;
using System.Security;
using System.Windows.Forms;

namespace LegacyMissionImporter
{
    class Missions
    {
        public const int DEFAULT_MISSION_COUNT = 0;
        /// <summary>
        /// Column values are strings; row order follows the XML file and is kept on save.
        /// </summary>
        public static DataTable table;

        public static bool Load()
        {
            table = new DataTable();
            table.TableName = "table";
            DataColumn c = new DataColumn("MissionIndex", typeof(Int32));
            c.AutoIncrement = true;
            c.AutoIncrementSeed = 1;
            c.AutoIncrementStep=1;
            table.Columns.Add("Mission Name");
            table.Columns.Add("SOL File");
            table.Columns.Add("Rule File");
            table.Columns.Add("Script File");
            table.Columns.Add("Date");
            table.Columns.Add("Image");
            table.Columns.Add("Num Ships");
            table.Columns.Add("Hero");
            table.Columns.Add("Skip Points");
            table.Columns.Add("Free CPs");

            DataRow row;
            // Paths are relative to the working directory. A missing file makes Load return false,
            // and btnGo_Click then stops the import.
            String fileName = "campaign/Legacy/LegacyMissions.xml";
            if(!File.Exists(fileName))
                return false;

            XmlTextReader textReader = new XmlTextReader(fileName);
            if (textReader == null)
            {
                MessageBox.Show("Could not open missions XML file.");
                return false;
            }

            while (textReader.Read())
            {
                // Any node with a nonempty name other than ShellSettings becomes a row. Mission
                // elements are self-closing, so each mission yields one row.
                if (textReader.Name.Length > 0 && textReader.Name != "ShellSettings")
                {
                    row = table.NewRow();
                    row["Mission Name"] = textReader.Name;
                    table.Rows.Add(row);
                    row["SOL File"] = textReader.GetAttribute("file");
                    // The label key is "mission_select" plus the SOL file name, for example
                    // "mission_selectstl15.sol". This is the same key btnGo_Click writes.
                    string ls = Globals.LabelsEN.Get("mission_select" + row["SOL File"]);
                    if (ls!= null)
                    {
                        // Strips the single trailing space that btnGo_Click adds when it stores a
                        // label.
                        if (ls[ls.Length - 1] == ' ')
                            ls=ls.Substring(0,ls.Length-1);
                        row["Mission Name"] = ls;
                    }

                    // Drops the last four characters (".sol") and appends a suffix. For example,
                    // "stl15.sol" becomes "stl15R.rul", and the next line gives "stl15S.scp".
                    row["Rule File"] = (textReader.GetAttribute("file").Substring(0, textReader.GetAttribute("file").Length - 4) + "R.rul");
                    row["Script File"] = (textReader.GetAttribute("file").Substring(0, textReader.GetAttribute("file").Length - 4) + "S.scp");
                    row["Date"] = textReader.GetAttribute("date");
                    row["Image"] = textReader.GetAttribute("image");
                    row["Num Ships"] = textReader.GetAttribute("numShips");
                    row["Hero"] = textReader.GetAttribute("hero");
                    row["Skip Points"] = textReader.GetAttribute("skipPoints");
                    row["Free CPs"] = textReader.GetAttribute("freeCPs");
                }
            }
            textReader.Close();
            return true;
        }

        public static int FindMission(string name, bool baseNameOnly)
        {
            // Returns the index of the first matching row, or -1 when nothing matches.
            for (int i = 0; i < table.Rows.Count; i++)
            {
                string name2 = table.Rows[i]["Mission Name"].ToString();
                name2 = name2.ToLower();
                string fileName = table.Rows[i]["SOL File"].ToString();
                fileName = fileName.ToLower();
                // When baseNameOnly is false, a case-insensitive match on the mission name is
                // tried first.
                if(!baseNameOnly)
                    if (name2 == name.ToLower())
                        return i;
                // The name is given without an extension, so ".sol" is appended before comparing.
                // For example, "stl15" matches "STL15.sol".
                if (fileName == (name + ".sol").ToLower())
                    return i;
            }
            return -1;
        }

        public static void Save()
        {
            // The XML is written to a .xmlx temp file and only then copied over the real file. A
            // failure while writing leaves the old campaign file untouched.
            string tempFile = "campaign/Legacy/LegacyMissions.xmlx";

            String realFile = "campaign/Legacy/LegacyMissions.xml";
            TextWriter textWriter = new StreamWriter(tempFile);
            textWriter.WriteLine("<ShellSettings sequence=\"false\" name=\"LegacyMissions\">");

            for (int i = 0; i < table.Rows.Count; i++)
            {
                bool bHero, bSkipPoints, bFreeCPs;
                // Hero, skipPoints and freeCPs are written only when their column is nonempty. The
                // four other attributes are always written.
                bHero = table.Rows[i]["Hero"].ToString() != "";
                bSkipPoints = table.Rows[i]["Skip Points"].ToString() != "";
                bFreeCPs = table.Rows[i]["Free CPs"].ToString() != "";

                // The extra text starts with the quote that closes the numShips value, so the
                // optional attributes follow it directly.
                string extra="\"";
                if (bHero)
                    extra = extra + " hero=\"" + AttributeText(table.Rows[i], "Hero") + "\"";
                if (bSkipPoints)
                    extra = extra + " skipPoints=\"" + AttributeText(table.Rows[i], "Skip Points") + "\"";
                if (bFreeCPs)
                    extra = extra + " freeCPs=\"" + AttributeText(table.Rows[i], "Free CPs") + "\"";


                string missionName = table.Rows[i]["Mission Name"].ToString();
                // The element name is the mission name with spaces removed and then made XML-safe.
                // For example, "First Contact" becomes "FirstContact".
                missionName = XmlConvert.EncodeLocalName(Globals.RemoveSpaces(missionName));
                textWriter.WriteLine("\t<" + missionName
                    + " file=\"" + AttributeText(table.Rows[i], "SOL File")
                    + "\" date=\"" + AttributeText(table.Rows[i], "Date")
                    + "\" image=\"" + AttributeText(table.Rows[i], "Image")
                    + "\" numShips=\"" + AttributeText(table.Rows[i], "Num Ships")
                    + extra
                    + "/>");
            }
            textWriter.WriteLine("</ShellSettings>");

            textWriter.Close();
            try
            {
                // Each replace step shows its own error. A failed copy keeps the temp file, so the
                // new campaign data is not lost.
                if (File.Exists(realFile))
                    File.Delete(realFile);
            }
            catch (Exception ex)
            { MessageBox.Show(ex.ToString()); }

            try
            {
                File.Copy(tempFile, realFile);
            }
            catch (Exception ex)
            {  MessageBox.Show(ex.ToString()); return; }
            try
            {
                File.Delete(tempFile);
            }
            catch (Exception ex)
            {  MessageBox.Show(ex.ToString());  }
        }

        private static string AttributeText(DataRow row, string column)
        {
            // Escapes the characters that are special in XML text and attribute values (ampersand,
            // angle brackets and quotes).
            return SecurityElement.Escape(row[column].ToString());
        }

    }
}
