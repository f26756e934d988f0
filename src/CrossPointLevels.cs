/*
 * Keeps an ordered list of level names for one device, alongside a list of LevelNode objects built
 * from the same names. Assigning Levels from comma-separated text or assigning UniqueLevelList
 * rebuilds the name list, and ToString joins the names back with commas. Add skips a name that is
 * already present. HasLevel treats an empty name as a match only when no levels are defined.
 */
using System;
using System.Collections.Generic;

namespace TallyConsoleApplication
{
	public class CrossPointLevels
	{
		public CrossPointLevels()
		{
			_levelList = new List<string>();
			_uniqueLevelList = new List<LevelNode>();
		}
		public List<string> GetLevels()
		{
			return _levelList;
		}
		public int Count
		{
			get { return _levelList.Count; }
		}
		public bool HasLevel(string levelName)
		{
			// A null or empty name means "no level", and it matches only a device with no levels:
			// an empty list gives true, while ["Video"] gives false.
			if (levelName == null || string.IsNullOrEmpty(levelName))
			{
				if (_levelList.Count == 0)
				{
					return true;
				}
				return false;
			}
			return _levelList.Contains(levelName); 
		}
		public void Add(string levelName)
		{
			if (!_levelList.Contains(levelName))
			{
				_levelList.Add(levelName);
			}
		}
		public string Levels
		{
			get { return ToString(); }
			set
			{
				if (value == null || value.Trim() == "")
				{
					_levelList.Clear();
					return;
				}
				// Split keeps empty entries, so "A,,B" stores "A", "" and "B" after trimming, and
				// a LevelNode is built for each of them.
				string[] levels = value.Split(',');
				_levelList.Clear();
				foreach (string s in levels)
				{
					_levelList.Add(s.Trim());
				}
				_uniqueLevelList = new List<LevelNode>();
				foreach (string s in _levelList)
				{
					_uniqueLevelList.Add(new LevelNode(s));
				}
			}
		}
		public override string ToString()
		{
			string levels = "";
			foreach (string s in _levelList)
			{
				if (levels != "")
					levels += ",";
				levels += s;
			}
			return levels;
		}

		/// <summary>
		/// Returns the text between the first '[' and a closing ']' at the very end. For example,
		/// "Router::5[Video]" has '[' at index 9 and length 16, so Substring(10, 5) gives "Video".
		/// A '[' at index 0, or a string of two characters or fewer, gives an empty string.
		/// </summary>
		public static string GetLevelFromString(string s)
		{
			if (s != null)
			{
				if (s.Length > 2)
				{
					int firstIndexOf = s.IndexOf('[');
					if (s[s.Length - 1] == ']' && firstIndexOf > 0)
					{
						return s.Substring(firstIndexOf + 1, s.Length - firstIndexOf - 2);
					}
				}
			}
			return string.Empty;
		}
		public List<LevelNode> UniqueLevelList
		{
			get { return _uniqueLevelList; }
			set
			{
				// Assigning null keeps the existing name list as it is; any other list replaces
				// the names with each node's Name, in order.
				_uniqueLevelList = value;
				if (_uniqueLevelList != null)
				{
					_levelList = new List<string>();
					foreach (LevelNode ln in _uniqueLevelList)
					{
						_levelList.Add(ln.Name);
					}
				}
			}
		}

		public void InitUniqueLevelList()
		{
			if (_uniqueLevelList == null)
				return;

			foreach (LevelNode levelNode in _uniqueLevelList)
			{
				levelNode.InitLevelNode();
			}
		}
		private List<string> _levelList;
		private List<LevelNode> _uniqueLevelList;
	}
}
