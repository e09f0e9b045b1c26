// Stand-in for ToLua's LuaFileUtils: finds a Lua file by module or file name in the search paths
// that LuaState.AddSearchPath adds, and reads it; the project subclasses it to decrypt.
using System.Collections.Generic;
using System.IO;

namespace LuaInterface
{
	public class LuaFileUtils
	{
		static LuaFileUtils instance;
		readonly List<string> searchPaths = new List<string>();

		public static LuaFileUtils Instance
		{
			get { return instance ??= new LuaFileUtils(); }
			set { instance = value; }
		}

		internal void AddSearchPath(string path)
		{
			if (!searchPaths.Contains(path))
				searchPaths.Add(path);
		}

		// "Logic.Main", "Logic/Main" and "Logic/Main.lua" all name <search path>/Logic/Main.lua.
		public string FindFile(string fileName)
		{
			if (string.IsNullOrEmpty(fileName))
				return null;
			if (Path.IsPathRooted(fileName) && File.Exists(fileName))
				return fileName;
			string name = fileName.EndsWith(".lua") ? fileName.Substring(0, fileName.Length - 4) : fileName;
			name = name.Replace('.', '/') + ".lua";
			foreach (string dir in searchPaths)
			{
				string path = Path.Combine(dir, name);
				if (File.Exists(path))
					return path;
			}
			return File.Exists(name) ? name : null;
		}

		public virtual byte[] ReadFile(string fileName)
		{
			string path = FindFile(fileName);
			return path == null ? null : File.ReadAllBytes(path);
		}
	}
}
