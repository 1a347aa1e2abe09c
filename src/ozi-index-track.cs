/*
 * Builds an OziExplorer track file that outlines every .map file in a directory. Main takes the
 * directory and output path from the command line or, when no arguments are given, from the
 * appSettings config; with neither it shows a help window and then prints usage. parseMapFile
 * gathers each map's MMPLL coordinate pairs, and writeIndexTrack writes them as one closed segment
 * per map after a fixed header.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using Custom.Configuration;

class HelpForm : Form {
	static TextBox textBox1;
	public HelpForm() {
		Text = "ozi-index-track";
		textBox1 = new TextBox();
		textBox1.Multiline = true;
		// Sized once at construction, so the text box does not follow later window resizing.
		textBox1.Size = ClientSize;
		textBox1.AcceptsReturn = true;
		textBox1.ReadOnly = true;
		textBox1.ScrollBars = ScrollBars.Vertical;
		textBox1.Text = "ozi-index-track 1.1 - Create \"index\" track for OziExplorer CE, http://maptools.example\r\nUsage: \r\nCreate " +
				"ozi-index-track.exe.config in the same directory where " + 
				"ozi-index-track.exe located:\r\n\r\n" +
				"<?xml version=\"1.0\" encoding=\"utf-8\" ?>\r\n" +
				"<configuration>\r\n" +
				"    <appSettings>\r\n" +
				"        <add key=\"mapDir\" value=\"_map_directory_\"></add>\r\n" +
				"        <add key=\"outFileName\" value=\"_outfile_\"></add>\r\n" +
				"    </appSettings>\r\n" +
				"</configuration>" + 
				"\r\n\r\nReplace _map_directory_ with the full path where your *.map files located. " +
				"\r\nReplace _outfile_ with the filename with full path where your resulting PLT file will be put (recommended filename is '!index.plt')." +
				"\r\nOnce done, running " + "ozi-index-track.exe" + " will silently produce index track file from all your maps.\r\n";
		Controls.Add(textBox1);
	}
	public static void Run() {
		// Blocks until the window is closed, so Main prints usage only afterwards.
		Application.Run(new HelpForm());
	}
}

public class OziIndexTrackCreator{
	/// <summary>
	/// Returns the third and fourth comma-separated fields of each line starting with "MMPLL,", in
	/// file order; "MMPLL,1, 30.1, 59.9" yields {" 30.1"," 59.9"}, spaces kept because Split does
	/// not trim.
	/// </summary>
	public static ArrayList parseMapFile(string filename) {
		using (StreamReader sr = new StreamReader(filename)) {
			ArrayList list = new ArrayList();
			string line;
			while((line=sr.ReadLine())!=null){
				if (line.StartsWith("MMPLL,")) {
					string[] tokens = line.Split(new char[]{','});
					list.Add(new string[]{tokens[2],tokens[3]});
				}
			}
			return list;
		}
	}
	public static void writeIndexTrack(TextWriter file, ArrayList regionList) {
		file.Write("OziExplorer Track Point File Version 2.0\r\n" + 
			"WGS 84\r\n"+
			"Altitude is in Feet\r\n"+
			"Reserved 3\r\n"+
			"0,2,16711680,Index Map Track,0\r\n"+
			"1\r\n");
		foreach(ArrayList segment in regionList) {
			// The first point of each segment is flagged 1, every later point 0.
			int type=1;
			foreach(string[] point in segment){
				printPoint(file, point, type);
				type=0;
			}
			// Repeating the first point closes the outline, so four corners produce five lines; a
			// map with no MMPLL lines writes nothing.
			if (segment.Count > 0) printPoint(file,(string[])segment[0],0);
		}
	}
	static void printPoint(TextWriter file, string[] point, int type) {
		// Writes the pair in reverse of its stored order, followed by the type flag and -777.
		file.WriteLine("{0},{1},{2},-777",point[1],point[0],type);
	}
	public static void printHelp() {
		Console.WriteLine("ozi-index-track 1.1 - Create \"index\" track for OziExplorer CE, http://maptools.example");
		Console.WriteLine("Usage: ozi-index-track <map_directory> -o <index_track_file>");
	}

	public static void Main(string[] args) {
		string mapDirectory = null;
		string outFile = null;
		if(args.Length>0) {
			// Any arguments must be exactly three with "-o" in the middle, otherwise usage is
			// printed and nothing is written.
			if (args.Length != 3 || !"-o".Equals(args[1])) {
				printHelp();
				return;
			} else {
				mapDirectory = args[0];
				outFile = args[2];
			}
		}
		if (mapDirectory == null) {
			mapDirectory = (string)ConfigurationSettings.AppSettings["mapDir"];
			outFile = (string)ConfigurationSettings.AppSettings["outFileName"];
		}
		if (mapDirectory == null || outFile == null) {
			HelpForm.Run();
			printHelp();
		}else {
			ArrayList list = new ArrayList();
			// Only the directory's top level is scanned, and the ".map" test ignores case via
			// ToLower.
			string[] files = Directory.GetFiles(mapDirectory);
			foreach (string mapfilename in files) {
				if(mapfilename.ToLower().EndsWith(".map")) {
					ArrayList mapList = parseMapFile(mapfilename);
					list.Add(mapList);
				}
			}
			// An existing output file is overwritten.
			using (StreamWriter sw = new StreamWriter(outFile)) {
				writeIndexTrack(sw, list);
			}
		}
	}
}
