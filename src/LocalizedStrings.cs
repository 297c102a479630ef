/*
 * Keeps a table of ID and text pairs loaded from a file of Entry elements and writes it back to
 * the same file. Load remembers the path that Save later uses. Set updates an entry by
 * case-insensitive ID or appends a new one, while Get looks up an entry by exact ID. Save writes a
 * temporary file and then replaces the original with it.
 */
using System.IO;
using System.Security;
using System.Xml;
using System;
using System.Data;
using System.Windows.Forms;

public class LocalizedStrings
{
    public DataTable strings;
    /// <summary>
    /// The path from the last Load with a non-null argument; Save writes to it.
    /// </summary>
    public string myfile;

    public LocalizedStrings()
    {
        strings = new DataTable();
    }

    public void Load(string file)
    {
        // Passing null reloads from the path remembered from the previous load.
        if(file !=null)
            myfile = file;
        strings = new System.Data.DataTable();
        strings.Columns.Add("ID");
        strings.Columns.Add("Text");
        // The ID column is the primary key, so a duplicate ID in the file makes Rows.Add throw.
        strings.PrimaryKey = new DataColumn[] { strings.Columns["ID"] };

        XmlTextReader textReader = new XmlTextReader(myfile);
        DataRow row=null;

        while (textReader.Read())
        {
            if (textReader.NodeType == XmlNodeType.Element)
            {
                if (textReader.Name == "Entry")
                {
                    row = strings.NewRow();
                    row["ID"] = textReader.GetAttribute("id");
                    strings.Rows.Add(row);
                }
            }
            // A text node fills the Text column of the most recently added Entry row.
            if (textReader.NodeType == XmlNodeType.Text)
            {
                row["Text"] = textReader.Value;
            }
        }
        textReader.Close();
    }

    public void Save()
    {
        // The temp file is the original path with "x" appended, for example "LabelMap_EN.xmlx".
        string tempFile = myfile + "x";
        TextWriter textWriter = new StreamWriter(tempFile, false, System.Text.Encoding.GetEncoding(1252));

        textWriter.WriteLine("<?xml version=\"1.0\" encoding=\"windows-1252\"?>");
        textWriter.WriteLine("<Root_Element>");
        for (int i = 0; i < strings.Rows.Count; i++)
        {
                // The ID and the text are both XML-escaped; rows are written in table order.
                textWriter.WriteLine("\t<Entry id=\"" + SecurityElement.Escape(strings.Rows[i]["ID"].ToString())
                    + "\">" + SecurityElement.Escape(strings.Rows[i]["Text"].ToString()) + "</Entry>");
        }
        textWriter.WriteLine("</Root_Element>");



        textWriter.Close();
        try
        {
            if (File.Exists(myfile))
                File.Delete(myfile);
        }
        catch (Exception ex)
        { MessageBox.Show(ex.ToString()); }
        try
        {
            File.Copy(tempFile, myfile);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.ToString());
            return;
        }
        try
        {
            File.Delete(tempFile);
        }
        catch (Exception ex)
        {
            MessageBox.Show(ex.ToString());
        }

    }

    public void Set(string id, string text)
    {
        for (int i = 0; i < strings.Rows.Count; i++)
        {
            // Matching ignores case, so "STL15_obj1" and "stl15_OBJ1" name the same entry.
            if (strings.Rows[i]["ID"].ToString().ToUpper() == id.ToUpper())
            {
                strings.Rows[i]["Text"] = text;
                return;
            }
        }

        DataRow newRow = strings.NewRow();
        newRow["ID"] = id;
        newRow["Text"] = text;
        strings.Rows.Add(newRow);
    }
    public string Get(string id)
    {
        // Unlike Set, this lookup is case-sensitive. It returns null when no ID matches, and
        // Missions.Load then keeps the XML node name as the mission name.
        for (int i = 0; i < strings.Rows.Count; i++)
            if (strings.Rows[i]["ID"].ToString() == id)
            {
                return(strings.Rows[i]["Text"].ToString());
            }
        return null;
    }

}
