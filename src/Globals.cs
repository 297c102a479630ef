/*
 * Shared state and file helpers for the importer. The two LocalizedStrings tables are loaded by
 * the form and read by Missions.Load. RemoveSpaces builds XML element names. Two
 * search-and-replace routines rewrite a file through a temporary copy, one by text line and one by
 * raw bytes. ExportFile and ExportString write the length-prefixed layout that the form's
 * ImportFile and ImportString read.
 */
using System;
using System.IO;
using System.Windows.Forms;

public class Globals
{
    /// <summary>
    /// Objective texts keyed by string ID. The form replaces this table with a fresh load before
    /// each import, and LocalizedStrings.Save writes it back.
    /// </summary>
    public static LocalizedStrings StringsEN;
    /// <summary>
    /// Label table. It must be loaded before Missions.Load, because that method looks up the
    /// mission_select entries in it.
    /// </summary>
    public static LocalizedStrings LabelsEN;
    public static string VSBinPath = @"C:\program files\microsoft visual studio 8\VC\bin";

    public static string RemoveSpaces(string s)
    {
        // Only the plain space character is dropped; tabs and other whitespace stay. For example,
        // "First Contact" becomes "FirstContact".
        string s1 = "";
        for(int i=0; i <s.Length;i++)
        {
            if (s[i] != ' ')
                s1 = s1 + s[i];
        }
        return s1;
    }

    public static void SearchReplace(string file, string search, string replace)
    {
        TextReader inFile = null;
        TextWriter outFile = null;
        try
        {
            inFile = new StreamReader(file);
            // The output goes to temp.txt in the working directory and then replaces the original.
            // Every line ends with the writer's default line break, whatever the input used.
            outFile = new StreamWriter("temp.txt");
            string lineRead;
            while ((lineRead = inFile.ReadLine()) != null)
            {
                lineRead = lineRead.Replace(search, replace);
                outFile.WriteLine(lineRead);
            }
            inFile.Close();
            outFile.Close();
            if(File.Exists(file))
                File.Delete(file);
            File.Copy("temp.txt", file);
            File.Delete("temp.txt");

        }
        catch (Exception ex)
        { MessageBox.Show(ex.ToString()); }
        finally
        {
            if (inFile != null)
                inFile.Close();
            if (outFile != null)
                outFile.Close();
        }
    }

    public static void BinarySearchReplace(string file, string search, string replace)
    {
        System.IO.BinaryReader br = null;
        System.IO.BinaryWriter bw = null;
        try
        {
            System.IO.FileInfo fi = new FileInfo(file);
            long length = fi.Length;
            byte[] bytes=new byte[length];
            // The output buffer is twice the input size, so it has room to spare when a
            // replacement is longer than the text it replaces.
            byte[] b2 = new byte[length * 2];
            System.IO.FileStream fs;
            fs = new System.IO.FileStream(file, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            br = new System.IO.BinaryReader(fs);
            br.Read(bytes, 0, (int)length);
            br.Close();
            fs = null;

            int bytes_written = 0;

            for (int j = 0; j < length; j++)
            {
                int i;
                for(i=0;i<search.Length;i++)
                {
                    if (j + i >= length)
                        break;
                    // A byte matches if it equals the search character or that character minus 32,
                    // which is the uppercase form when the character is a to z. So searching for
                    // "stl07" also matches "STL07".
                    if(bytes[j+i] !=(byte)search[i]
                        && (bytes[j+i] != (byte)(search[i]-97+65)))
                        break;
                }
                if (i == search.Length)
                {
                    for (i = 0; i < replace.Length; i++)
                        b2[bytes_written++] = (byte)replace[i];
                    // After a match, the replacement bytes are written and j moves past the
                    // matched bytes. With the loop's own j++, the next test starts right after the
                    // match.
                    j += search.Length - 1;
                }
                else
                    b2[bytes_written++] = bytes[j];
            }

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

    public static void ExportFile(BinaryWriter bw, BinaryReader br)
    {
        Int64 length = br.BaseStream.Length;
        // Writes an Int64 byte count followed by the raw bytes. ImportFile reads this layout back.
        bw.Write(length);
        for (int i = 0; i<br.BaseStream.Length; i++)
            bw.Write(br.ReadByte());
    }

    public static void ExportString(BinaryWriter bw, string s)
    {
        long length = s.Length;
        // Writes an Int64 character count, then each character through the writer's encoding.
        // ImportString reads the count and passes it to ReadChars.
        bw.Write(length);
        for (int i = 0; i < s.Length; i++)
            bw.Write(s[i]);
    }

}
