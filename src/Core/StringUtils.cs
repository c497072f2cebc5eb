/// <summary>
/// Extension methods that normalize path strings: backslashes become forward slashes;
/// removeSlashesSpaces also turns spaces into underscores; getFileName turns ?, : and " into
/// underscores and * into +. CheckASCIIPath encodes to UTF-8 and decodes as ASCII, which turns
/// every non-ASCII byte into '?', so the string comes back equal only when every character is
/// ASCII; it prints the outcome and returns it.
/// </summary>
public static class StringUtils {
	public static string removeSlashes (this string line)
	{
		return line.Replace('\\','/');
	}
	
	public static string removeSlashesSpaces (this string line)
	{
		line = removeSlashes(line);
		return line.Replace(' ', '_');
	}
	
	public static string getFileName (this string line)
	{
		line = removeSlashes(line);
		line = line.Replace('?','_');
		line = line.Replace(':','_');
		line = line.Replace('"','_');
		line = line.Replace('*','+');
		return line;
	}
	
	public static bool CheckASCIIPath (this string path)
	{
		bool result = false;
        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(path);
        string asciiPath = System.Text.Encoding.ASCII.GetString(bytes);
		result = path == asciiPath;
		if (result)
        	UnityEngine.MonoBehaviour.print("Path: "+path+" is UTF8->ASCII approved: "+asciiPath);
		else
        	UnityEngine.MonoBehaviour.print("!!Path: "+path+" is not UTF8->ASCII approved!! "+asciiPath);
		return result;
	}
}
