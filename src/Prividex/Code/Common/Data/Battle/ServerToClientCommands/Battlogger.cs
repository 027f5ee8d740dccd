/*
 * Appends a UTF-8 text line to BattleLog.txt under Unity's persistentDataPath. It creates the file
 * on first use. When no text is given, it writes a default separator header.
 */
using System.IO;
using System.Text;

namespace Prividex.Code.Common.Data.Battle.ServerToClientCommands
{
	internal static class Battlogger
	{
		internal static void LogLine(string text = "\n**** НОВАЯ КОМАНДА ****")
		{
			text = text + "\n";
			var path = Path.Combine(UnityEngine.Application.persistentDataPath, "BattleLog.txt");

			FileStream newFile;
			if (File.Exists(path))
    		{
    			// FileShare.ReadWrite lets the log be opened while another handle still has it
    			// open.
    			newFile = File.Open(path, FileMode.Append,
    				FileAccess.Write, FileShare.ReadWrite);
    		}
    		else
    		{
    			newFile = File.Create(path);
    		}

			var fileInfoBytes = Encoding.UTF8.GetBytes(text);
			newFile.Write(fileInfoBytes, 0, fileInfoBytes.Length);
			newFile.Close();
		}
	}
}
